/*
 * Stand-in for mscoree.dll (the .NET Framework's runtime library), of which the product calls the
 * strong-name functions StrongNameTokenFromPublicKey and StrongNameFreeBuffer: the public key
 * token of a public key blob is the last 8 bytes of its SHA-1, in reverse order. glib gives the
 * SHA-1. Mono maps mscoree.dll to this library (ObroVik.IE.Wizard.dll.config).
 */
#include <glib.h>

#define TOKEN_SIZE 8

int StrongNameTokenFromPublicKey(const guint8 *blob, guint32 size, guint8 **token, guint32 *tokenSize)
{
	guint8 digest[20];
	gsize length = sizeof(digest);
	GChecksum *sha1 = g_checksum_new(G_CHECKSUM_SHA1);
	g_checksum_update(sha1, blob, size);
	g_checksum_get_digest(sha1, digest, &length);
	g_checksum_free(sha1);
	*token = g_malloc(TOKEN_SIZE);
	for (int i = 0; i < TOKEN_SIZE; i++)
		(*token)[i] = digest[length - 1 - i];
	*tokenSize = TOKEN_SIZE;
	return 1;
}

int StrongNameFreeBuffer(guint8 *buffer)
{
	g_free(buffer);
	return 1;
}

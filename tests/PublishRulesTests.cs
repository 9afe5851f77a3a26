/*
 * Two publishing rules are tested without the UI. First, a password round-trips through Crypto
 * with Rijndael, using the key stored as the HashedKey resource of the wizard assembly. Second,
 * Certificate accepts a code-signing certificate but not a server-authentication one, and sees the
 * signer's private key.
 */
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using ObroVik.IE.Wizard;
using Xunit;

namespace Security.Tests
{
	public class PublishRulesTests : Sandbox
	{
		[Fact]
		public void ThePasswordSavedThroughCryptoReadsBackEqual()
		{
			string key = new ResourceManager("ObroVik.IE.Wizard.Resources", typeof(PublishForm).Assembly).GetString("HashedKey");
			// The password contains a quote, a space, a non-ASCII letter and a backslash. The
			// saved text must not contain its first letters in plain form.
			string saved = new Crypto(SymmProvEnum.Rijndael).Encrypting("pa\"ss wörd\\", key);

			Assert.DoesNotContain("pa", saved);
			Assert.Equal("pa\"ss wörd\\", new Crypto(SymmProvEnum.Rijndael).Decrypting(saved, key));
		}

		[Fact]
		public void OnlyACodeSigningCertificateMaySign()
		{
			X509Certificate2 server = new X509Certificate2(Certificates.MakePfx(Root, "server", "serverAuth", "secret"), "secret");
			X509Certificate2 signer = new X509Certificate2(Certificates.MakePfx(Root, "signer", "codeSigning", "secret"), "secret");

			Assert.False(Certificate.CanSignWith(server));
			Assert.True(Certificate.CanSignWith(signer));
			Assert.True(Certificate.HasPrivateKey(signer));
		}
	}
}

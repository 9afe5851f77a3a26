using System;
using System.Security.Cryptography.X509Certificates;

namespace ObroVik.IE.Wizard
{
	internal static class Certificate
	{
		private const string CodeSigningOid = "1.3.6.1.5.5.7.3.3";
		private const string AnyUsageOid = "2.5.29.37.0";

		/// <summary>
		/// True when the certificate may sign code: its key usage, where it has one, allows
		/// digital signatures, and its enhanced key usage, where it has one, names code signing.
		/// </summary>
		public static bool CanSignWith(X509Certificate2 cert)
		{
			foreach (X509Extension extension in cert.Extensions)
			{
				X509KeyUsageExtension keyUsage = extension as X509KeyUsageExtension;
				if (keyUsage != null && (keyUsage.KeyUsages & X509KeyUsageFlags.DigitalSignature) == 0)
					return false;
				X509EnhancedKeyUsageExtension enhancedUsage = extension as X509EnhancedKeyUsageExtension;
				if (enhancedUsage != null && enhancedUsage.EnhancedKeyUsages[CodeSigningOid] == null && enhancedUsage.EnhancedKeyUsages[AnyUsageOid] == null)
					return false;
			}
			return true;
		}

		public static bool HasPrivateKey(X509Certificate2 cert)
		{
			return cert.HasPrivateKey;
		}
	}
}

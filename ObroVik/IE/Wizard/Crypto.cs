using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ObroVik.IE.Wizard
{
	internal enum SymmProvEnum
	{
		Rijndael
	}

	/// <summary>
	/// Protects a text saved in a settings file, such as the certificate password in the
	/// .publish file: the key string gives the algorithm's key and IV, and the result is Base64.
	/// </summary>
	internal class Crypto
	{
		private static readonly byte[] salt = Encoding.ASCII.GetBytes("ObroVik.IE.Wizard.Crypto");
		private SymmetricAlgorithm algorithm;

		public Crypto(SymmProvEnum provider)
		{
			switch (provider)
			{
				case SymmProvEnum.Rijndael:
					this.algorithm = new RijndaelManaged();
					break;
			}
		}

		public string Encrypting(string source, string key)
		{
			byte[] input = Encoding.UTF8.GetBytes(source);
			return Convert.ToBase64String(Transform(input, key, true));
		}

		public string Decrypting(string source, string key)
		{
			byte[] input = Convert.FromBase64String(source);
			return Encoding.UTF8.GetString(Transform(input, key, false));
		}

		private byte[] Transform(byte[] input, string key, bool encrypt)
		{
			using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(key, salt, 1000))
			{
				this.algorithm.Key = derived.GetBytes(this.algorithm.KeySize / 8);
				this.algorithm.IV = derived.GetBytes(this.algorithm.BlockSize / 8);
			}
			using (ICryptoTransform transform = encrypt ? this.algorithm.CreateEncryptor() : this.algorithm.CreateDecryptor())
			using (MemoryStream output = new MemoryStream())
			{
				using (CryptoStream stream = new CryptoStream(output, transform, CryptoStreamMode.Write))
					stream.Write(input, 0, input.Length);
				return output.ToArray();
			}
		}
	}
}

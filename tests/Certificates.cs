using System.Diagnostics;
using System.IO;
using Xunit;

namespace Security.Tests
{
	/// <summary>
	/// Makes self-signed certificates with openssl, as a publisher would.
	/// </summary>
	public static class Certificates
	{
		/// <summary>
		/// A PFX in folder with a private key and the given extended key usage.
		/// </summary>
		public static string MakePfx(string folder, string name, string extendedKeyUsage, string password)
		{
			string key = Path.Combine(folder, name + ".key");
			string cer = Path.Combine(folder, name + ".cer");
			string pfx = Path.Combine(folder, name + ".pfx");
			OpenSsl("req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=" + name + " -keyout \"" + key + "\" -out \"" + cer + "\""
				+ " -addext keyUsage=digitalSignature -addext extendedKeyUsage=" + extendedKeyUsage);
			OpenSsl("pkcs12 -export -inkey \"" + key + "\" -in \"" + cer + "\" -out \"" + pfx + "\" -passout env:PFX_PASSWORD"
				+ " -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1", password);
			return pfx;
		}

		static void OpenSsl(string arguments, string password = null)
		{
			ProcessStartInfo info = new ProcessStartInfo("openssl", arguments);
			info.UseShellExecute = false;
			info.EnvironmentVariables["PFX_PASSWORD"] = password;
			info.RedirectStandardError = true;
			using (Process process = Process.Start(info))
			{
				string errors = process.StandardError.ReadToEnd();
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, errors);
			}
		}
	}
}

using System.CodeDom.Compiler;
using System.IO;
using System.Security.Cryptography;
using Microsoft.CSharp;
using Xunit;

namespace Security.Tests
{
	/// <summary>
	/// Builds the assemblies a user's project would put out.
	/// </summary>
	public static class Assemblies
	{
		/// <summary>
		/// A class library at path, version 1.2.3.4, strong-named when signed (with the .snk beside
		/// it, made when there is none), referencing the given assemblies.
		/// </summary>
		public static string Build(string path, bool signed, params string[] references)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			CompilerParameters options = new CompilerParameters(references, path);
			if (signed)
			{
				string key = Path.ChangeExtension(path, ".snk");
				if (!File.Exists(key))
					using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
						File.WriteAllBytes(key, rsa.ExportCspBlob(true));
				options.CompilerOptions = "/keyfile:\"" + key + "\"";
			}
			string uses = string.Empty;
			for (int i = 0; i < references.Length; i++)
				uses += "public " + Path.GetFileNameWithoutExtension(references[i]).Replace(".", "") + " Field" + i + "; ";
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options,
				"using System.Reflection;\n[assembly: AssemblyVersion(\"1.2.3.4\")]\n[assembly: AssemblyTitle(\"Title of " + Path.GetFileNameWithoutExtension(path) + "\")]\n"
				+ "[assembly: AssemblyDescription(\"What it does\")]\n[assembly: AssemblyProduct(\"The Product\")]\n[assembly: AssemblyCompany(\"The Company\")]\n"
				+ "public class " + Path.GetFileNameWithoutExtension(path).Replace(".", "").Replace(" ", "") + " { " + uses + " }\n");
			Assert.True(results.Errors.Count == 0, results.Errors.Count > 0 ? results.Errors[0].ToString() : null);
			return path;
		}

		/// <summary>
		/// The public key token as the registrator writes it: lower-case hex.
		/// </summary>
		public static string Token(string path)
		{
			string token = string.Empty;
			foreach (byte b in System.Reflection.AssemblyName.GetAssemblyName(path).GetPublicKeyToken())
				token += b.ToString("x2");
			return token;
		}
	}
}

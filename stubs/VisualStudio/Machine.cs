// Stand-in for Visual Studio: sets up what a Windows machine with Visual Studio and the .NET
// Framework holds in its registry and on disk, for one Visual Studio version.
using System;
using System.IO;
using Microsoft.Win32;

namespace VisualStudio
{
	public static class Machine
	{
		public const string CSharp = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		public const string VB = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		public const string VC = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		public const string JSharp = "{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}";
		public const string Oxygene = "{656346D9-4656-40DA-A068-22D5425D4639}";
		public const string Deployment = "{54435603-DBB4-11D2-8724-00A0C9A8B90C}";
		public const string FSharp = "{F2A71F9B-5D33-465A-A702-920D77279786}";

		private static readonly string[,] languages = {
			{CSharp, "CSharp"}, {VB, "VisualBasic"}, {VC, "VC"}, {JSharp, "JSharp"}, {Oxygene, "Oxygene"}};

		public static string RegistryRoot(string version)
		{
			return @"Software\Microsoft\VisualStudio\" + version;
		}

		/// <summary>
		/// Installs Visual Studio <paramref name="version"/> into folder: its InstallDir with the
		/// Extensibility Projects folder, each language's project and item template folders, the
		/// public assemblies folder, and the .NET Framework and Windows SDK keys beside it, the SDK
		/// with its bootstrapper packages and sn.exe (the tools stand-in, which hands on to Mono's sn).
		/// </summary>
		public static void Setup(string version, string folder)
		{
			folder = Path.GetFullPath(folder);
			string installDir = Path.Combine(Path.Combine(folder, "Common7"), "IDE");
			Directory.CreateDirectory(Path.Combine(installDir, "Extensibility Projects"));
			using (RegistryKey vs = Registry.LocalMachine.CreateSubKey(RegistryRoot(version)))
			{
				vs.SetValue("InstallDir", installDir + Path.DirectorySeparatorChar);
				for (int i = 0; i < languages.GetLength(0); i++)
				{
					using (RegistryKey language = vs.CreateSubKey(@"Projects\" + languages[i, 0]))
					{
						language.SetValue("ProjectTemplatesDir", MakeFolder(folder, languages[i, 1], "ProjectTemplates"));
						language.SetValue("ItemTemplatesDir", MakeFolder(folder, languages[i, 1], "ItemTemplates"));
						if (languages[i, 0] == Oxygene)
							language.SetValue("Package", "{5133A728-E83E-4C0D-BCB9-AB02B9C172C0}");
					}
				}
				using (RegistryKey deployment = vs.CreateSubKey(@"Projects\" + Deployment))
					deployment.SetValue("Package", "{A5E9D3A2-1F0C-4E6B-9C3B-2B8E7C7D0A11}");
				using (RegistryKey publicAssemblies = vs.CreateSubKey(@"AssemblyFolders\PublicAssemblies"))
					publicAssemblies.SetValue(string.Empty, MakeFolder(installDir, "PublicAssemblies", string.Empty));
			}
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\.NETFramework\v2.0.50727\AssemblyFoldersEx").Close();
			string sdk = MakeFolder(folder, "SDK", string.Empty);
			using (RegistryKey windowsSdk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Microsoft SDKs\Windows"))
				windowsSdk.SetValue("CurrentInstallFolder", sdk);
			using (RegistryKey framework = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\.NETFramework"))
				framework.SetValue("sdkInstallRootv2.0", sdk);
			Package(sdk, "DotNetFX35", "Microsoft.Net.Framework.3.5", ".NET Framework 3.5");
			Package(sdk, "WindowsInstaller3_1", "Microsoft.Windows.Installer.3.1", "Windows Installer 3.1");
			File.Copy(Path.Combine(Path.GetDirectoryName(typeof(Machine).Assembly.Location), "tools.exe"), Path.Combine(MakeFolder(sdk, "Bin", string.Empty), "sn.exe"), true);
		}

		/// <summary>
		/// A bootstrapper package of the SDK: its product.xml and English package.xml.
		/// </summary>
		private static void Package(string sdk, string folder, string productCode, string displayName)
		{
			string package = MakeFolder(Path.Combine(sdk, "BootStrapper"), "Packages", folder);
			File.WriteAllText(Path.Combine(package, "product.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n"
				+ "<Product xmlns=\"http://schemas.microsoft.com/developer/2004/01/bootstrapper\" ProductCode=\"" + productCode + "\" />\n");
			File.WriteAllText(Path.Combine(MakeFolder(package, "en", string.Empty), "package.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n"
				+ "<Package xmlns=\"http://schemas.microsoft.com/developer/2004/01/bootstrapper\" Name=\"DisplayName\" Culture=\"Culture\">\n"
				+ "  <Strings>\n    <String Name=\"DisplayName\">" + displayName + "</String>\n    <String Name=\"Culture\">en</String>\n  </Strings>\n</Package>\n");
		}

		private static string MakeFolder(string root, string part1, string part2)
		{
			string path = Path.Combine(Path.Combine(root, part1), part2);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// The project kind that Visual Studio gives a project file by its extension.
		/// </summary>
		public static string KindOf(string projectFile)
		{
			switch (Path.GetExtension(projectFile).ToLowerInvariant())
			{
				case ".csproj": return CSharp;
				case ".vbproj": return VB;
				case ".vcproj":
				case ".vcxproj": return VC;
				case ".vjsproj": return JSharp;
				case ".oxygene": return Oxygene;
				case ".fsproj": return FSharp;
				case ".vdproj": return Deployment;
			}
			throw new NotSupportedException("Visual Studio cannot open the project " + projectFile + ".");
		}
	}
}

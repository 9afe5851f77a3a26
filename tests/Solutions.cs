/*
 * Writes small C# projects and Visual Studio solutions to disk, so tests can set up a user's
 * workspace without the wizard.
 */
using System.IO;
using System.Text;

namespace Security.Tests
{
	/// <summary>
	/// Solutions and projects as a user's disk holds them.
	/// </summary>
	public static class Solutions
	{
		public static string CSharpProject(string root, string name, string references)
		{
			// The project goes to root/name/name.csproj, and its folder is created first.
			string file = Path.Combine(Path.Combine(root, name), name + ".csproj");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			// Only the Debug|AnyCPU configuration sets an output path, bin\Debug\. The references
			// are raw item XML placed inside one ItemGroup.
			File.WriteAllText(file, "<Project ToolsVersion=\"3.5\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n"
				+ "  <PropertyGroup><AssemblyName>" + name + "</AssemblyName><OutputType>Library</OutputType><RootNamespace>" + name + "</RootNamespace></PropertyGroup>\n"
				+ "  <PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' \"><OutputPath>bin\\Debug\\</OutputPath></PropertyGroup>\n"
				+ "  <ItemGroup>" + references + "</ItemGroup>\n</Project>\n");
			return file;
		}

		public static string Write(string root, string name, params string[] projects)
		{
			StringBuilder text = new StringBuilder("Microsoft Visual Studio Solution File, Format Version 10.00\n");
			// Each project path must lie under root, because the part after root and its separator
			// becomes the relative path. Slashes are written as backslashes, and the project name
			// is the file name without its extension.
			foreach (string project in projects)
				text.Append("Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"" + Path.GetFileNameWithoutExtension(project) + "\", \""
					+ project.Substring(root.Length + 1).Replace('/', '\\') + "\", \"{00000000-0000-0000-0000-000000000000}\"\nEndProject\n");
			string file = Path.Combine(root, name + ".sln");
			File.WriteAllText(file, text.ToString());
			return file;
		}
	}
}

/*
 * Tests cover Registrator. Menu commands 1536 and 1541 register and unregister a bar project, and
 * the tests check what each leaves in the project file and output folder. They also check the
 * primary output for each project language, what ExamineAssembly reads from a built assembly, and
 * when RegisterAssembly rewrites the loader manifests. Another test checks how RegisterAssembly
 * updates the OPEN values in the Office 12.0 Excel Options key. The constructor generates MyBar
 * and fixes its output and solution paths. Pick opens the solution, picks a command, answers boxes
 * OK into messages, and returns the progress label seen when the build finishes.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using ObroVik.Projects.Common;
using Xunit;

namespace Security.Tests
{
	public class RegistrationTests : Sandbox
	{
		readonly string folder, output, solution;

		public RegistrationTests()
		{
			folder = NewBarProject();
			output = Path.Combine(folder, "bin/Debug/MyBar.dll");
			solution = Path.Combine(Root, "MyBar.sln");
		}

		/// <summary>
		/// The user picks the command on the project; the message boxes are answered OK and the
		/// progress window seen during the build is returned.
		/// </summary>
		string Pick(uint command, List<string> messages)
		{
			string progress = null;
			// The build-done handler scans all open forms for a visible ProgressForm and keeps its
			// label text. If none is visible, Pick returns null.
			Wizards.Pick(solution, "MyBar", command, shell => shell.Dte.Events.BuildEvents.OnBuildDone += delegate
				{
					foreach (Form form in Application.OpenForms)
						if (form is ProgressForm && form.Visible)
							progress = ((ProgressForm)form).ProgressLabel.Text;
				}, Wizards.AnswerOK(messages));
			return progress;
		}

		string Manifest(string directory)
		{
			return File.ReadAllText(Path.Combine(directory, "adxloader.dll.manifest"));
		}

		[Fact]
		public void RegisterSetsTheFlagBringsTheLoaderAndWritesTheManifests()
		{
			// The identity written into both the bin and Loader manifests must include the token
			// that Assemblies.Token reads from this build.
			Assemblies.Build(output, true);
			List<string> messages = new List<string>();

			Assert.Equal("The 'MyBar' project is being registered...", Pick(1536, messages));

			Assert.Equal(new[] {"The OBDELIX project registration succeeded."}, messages);
			// Registering sets RegisterForComInterop to true in MyBar.csproj and copies both the
			// 32-bit and 64-bit loaders into bin.
			Assert.Contains("<RegisterForComInterop>true</RegisterForComInterop>", File.ReadAllText(Path.Combine(folder, "MyBar.csproj")));
			string bin = Path.GetDirectoryName(output);
			Assert.True(File.Exists(Path.Combine(bin, "adxloader.dll")));
			Assert.True(File.Exists(Path.Combine(bin, "adxloader64.dll")));
			string identity = "name=\"MyBar, PublicKeyToken=" + Assemblies.Token(output) + "\"";
			Assert.Contains(identity, Manifest(bin));
			Assert.Contains(identity, Manifest(Path.Combine(folder, "Loader")));
		}

		[Fact]
		public void UnregisterClearsTheFlag()
		{
			Assemblies.Build(output, false);
			List<string> messages = new List<string>();

			// Unregistering writes false into the project file, and a manifest still exists in bin
			// afterwards.
			Assert.Equal("The 'MyBar' project is being unregistered...", Pick(1541, messages));

			Assert.Equal(new[] {"The OBDELIX project unregistration succeeded."}, messages);
			Assert.Contains("<RegisterForComInterop>false</RegisterForComInterop>", File.ReadAllText(Path.Combine(folder, "MyBar.csproj")));
			Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(output), "adxloader.dll.manifest")));
		}

		[Fact]
		public void AFailedBuildRegistersNothingAndAnUnknownProjectIsRefused()
		{
			List<string> messages = new List<string>();
			// No output is built, so the build fails. Registering must show no message and leave
			// the Loader manifest byte-for-byte the same as it was captured here.
			string manifest = Manifest(Path.Combine(folder, "Loader"));
			Pick(1536, messages);

			Assert.Empty(messages);
			Assert.Equal(manifest, Manifest(Path.Combine(folder, "Loader")));

			// The C# project file is copied under an .fsproj name, and GetPrimaryOutput throws a
			// plain Exception saying "Unsupported project type.".
			string fsharp = Path.Combine(Root, "Other/Other.fsproj");
			Directory.CreateDirectory(Path.GetDirectoryName(fsharp));
			File.Copy(Path.Combine(folder, "MyBar.csproj"), fsharp);
			using (VisualStudio.Shell shell = new VisualStudio.Shell("9.0"))
			{
				EnvDTE.Project project = shell.Dte.Solution.AddFromFile(fsharp, true);
				Assert.Equal("Unsupported project type.", Assert.Throws<Exception>(() => Registrator.GetPrimaryOutput(project)).Message);
			}
		}

		[Fact]
		public void ThePrimaryOutputOfEachLanguagesProject()
		{
			using (VisualStudio.Shell shell = new VisualStudio.Shell("9.0"))
			{
				// VB, CPP and Chrome module projects are generated. VB and Chrome outputs land in
				// bin/Debug, while the C++ output lands directly in Debug.
				foreach (string language in new[] {"VB", "CPP", "Chrome"})
					Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, Wizards.NewProject(shell, Root, "ADXIEModule", language + "Module", language, "Finish"));
				shell.OpenSolution(solution);
				// DTE collections are 1-based, so Item(1) is the MyBar project of the opened
				// solution.
				Assert.Equal(output, Registrator.GetPrimaryOutput(shell.Dte.Solution.Projects.Item(1)));
				string[,] projects = {{"VBModule.vbproj", "VBModule/bin/Debug/VBModule.dll"}, {"CPPModule.vcproj", "CPPModule/Debug/CPPModule.dll"}, {"ChromeModule.oxygene", "ChromeModule/bin/Debug/ChromeModule.dll"}};
				for (int i = 0; i < projects.GetLength(0); i++)
				{
					EnvDTE.Project project = shell.Dte.Solution.AddFromFile(Path.Combine(Path.Combine(Root, Path.GetFileNameWithoutExtension(projects[i, 0])), projects[i, 0]), false);
					Assert.Equal(Path.Combine(Root, projects[i, 1]), Registrator.GetPrimaryOutput(project));
				}
			}
		}

		[Fact]
		public void ExamineAssemblyReadsTheBuiltAssembly()
		{
			string helper = Assemblies.Build(Path.Combine(Root, "out/Helper.dll"), true);
			string built = Assemblies.Build(Path.Combine(Root, "out/Built.dll"), true, helper);
			string processor = "", version = "", token = "", culture = "", dependencies = "", product = "", company = "", runtime = "";
			int apps = 0;

			// ExamineAssembly returns its results through the ref arguments. dependencies is a
			// semicolon-separated list that must contain the helper's path.
			Registrator.ExamineAssembly(true, built, 0, ref processor, ref version, ref token, ref culture, ref dependencies, ref product, ref company, ref apps, ref runtime);

			Assert.Equal("MSIL", processor);
			Assert.Equal("1.2.3.4", version);
			Assert.Equal(Assemblies.Token(built), token);
			Assert.Equal("neutral", culture);
			Assert.Equal("The Product", product);
			Assert.Equal("The Company", company);
			Assert.StartsWith("v4.0", runtime);
			Assert.Contains(helper, dependencies.Split(';'));
		}

		[Fact]
		public void TheManifestsAreRewrittenOnlyWhenTheAssemblyChanged()
		{
			Assemblies.Build(output, false);
			string bin = Path.GetDirectoryName(output);
			// The bin manifest is a copy of the Loader one, and its write time is recorded.
			File.Copy(Path.Combine(folder, "Loader/adxloader.dll.manifest"), Path.Combine(bin, "adxloader.dll.manifest"));
			DateTime written = File.GetLastWriteTimeUtc(Path.Combine(bin, "adxloader.dll.manifest"));
			Registrator registrator = new Registrator();

			// With an empty recorded token and the same name, MyBar, RegisterAssembly returns null
			// and leaves the bin manifest's write time unchanged.
			Assert.Null(registrator.RegisterAssembly((int)OBDELIXRuntimeType.InternetExplorer, 1, folder, "Debug", output, Registrator.CSharpProjectKind,
				Path.Combine(folder, "MyBar.csproj"), string.Empty, string.Empty, "MyBar", false, false));
			Assert.Equal(written, File.GetLastWriteTimeUtc(Path.Combine(bin, "adxloader.dll.manifest")));

			// Passing a different recorded token, 0123456789abcdef, and the old name "Old" makes
			// RegisterAssembly rewrite both manifests with name="MyBar".
			Assert.Null(registrator.RegisterAssembly((int)OBDELIXRuntimeType.InternetExplorer, 1, folder, "Debug", output, Registrator.CSharpProjectKind,
				Path.Combine(folder, "MyBar.csproj"), string.Empty, "0123456789abcdef", "Old", false, false));
			Assert.Contains("name=\"MyBar\"", Manifest(bin));
			Assert.Contains("name=\"MyBar\"", Manifest(Path.Combine(folder, "Loader")));
		}

		[Fact]
		public void RegisteringAnXllUnderANewNameReplacesTheExcelEntryOfItsOldName()
		{
			// A type library key, version 1.6, is registered whose win32 path points to a small
			// text file.
			string typeLibrary = Path.Combine(Root, "EXCEL.EXE");
			File.WriteAllText(typeLibrary, "Excel");
			using (RegistryKey library = Registry.ClassesRoot.CreateSubKey(@"TypeLib\{00020813-0000-0000-C000-000000000046}\1.6"))
			{
				library.SetValue(string.Empty, "Microsoft Excel 12.0 Object Library");
				library.CreateSubKey(@"0\win32").SetValue(string.Empty, typeLibrary);
			}
			string bin = Path.GetDirectoryName(output);
			string xll = Path.Combine(bin, "NewXll.dll");
			Directory.CreateDirectory(bin);
			// NewXll is compiled from source, deriving from an ADXXLLModule class whose
			// LoadAtStartup returns true.
			CompilerResults results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters(new string[0], xll),
				"namespace ObroVik.MSO { public class ADXXLLModule { public bool LoadAtStartup { get { return true; } } public void Dispose() { } } }\n"
				+ "public class NewXll : ObroVik.MSO.ADXXLLModule { }\n");
			Assert.Empty(results.Errors);
			File.Copy(Path.Combine(folder, "Loader/adxloader.dll.manifest"), Path.Combine(bin, "adxloader.dll.manifest"));
			string options = @"Software\Microsoft\Office\12.0\Excel\Options";
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(options))
			{
				// OPEN points at the old loader adxloader.OldXll.dll, and OPEN1 holds another
				// add-in. Registering NewXll with the old name OldXll removes the old entry, moves
				// other.xll up to OPEN, writes adxloader.NewXll.dll as OPEN1, and leaves no OPEN2.
				key.SetValue("OPEN", "/R \"" + Path.Combine(bin, "adxloader.OldXll.dll") + "\"");
				key.SetValue("OPEN1", "/R \"other.xll\"");
			}

			Assert.Null(new Registrator().RegisterAssembly((int)OBDELIXRuntimeType.InternetExplorer, 1, folder, "Debug", xll, Registrator.CSharpProjectKind,
				Path.Combine(folder, "MyBar.csproj"), string.Empty, string.Empty, "OldXll", false, false));

			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(options))
			{
				Assert.Equal("/R \"other.xll\"", key.GetValue("OPEN"));
				Assert.Equal("/R \"" + Path.Combine(bin, "adxloader.NewXll.dll") + "\"", key.GetValue("OPEN1"));
				Assert.Null(key.GetValue("OPEN2"));
			}
		}
	}
}

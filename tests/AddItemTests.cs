/*
 * Tests the item wizards (module, toolbar, bar, shared memory) against a project of every
 * language. The constructor installs the product for Visual Studio 9.0 and 10.0 and has the module
 * wizard make one project per Language.All entry in Root. Each item test reopens that solution,
 * adds the item through Wizards.AddItem, and checks the written file, the project item and the
 * last opened document. The last test shows that a plain C# project refuses an item until it holds
 * a loader manifest, and that it then gains the item and its references.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Security.Tests
{
	public class AddItemTests : Sandbox
	{
		/// <summary>
		/// Upper-case hex only; a keyed item is expected to carry such a GUID in its source.
		/// </summary>
		static readonly Regex guid = new Regex("[0-9A-F]{8}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{12}");
		/// <summary>
		/// For C++ the header is the file checked, and the .cpp beside it is checked separately for
		/// the include.
		/// </summary>
		static readonly Dictionary<string, string> itemExtension = new Dictionary<string, string> {
			{".csproj", ".cs"}, {".vbproj", ".vb"}, {".vcproj", ".h"}, {".vcxproj", ".h"}, {".vjsproj", ".jsl"}, {".oxygene", ".pas"}};

		public AddItemTests()
		{
			InstallFor("9.0", "10.0");
			foreach (Language language in Language.All)
				using (VisualStudio.Shell shell = new VisualStudio.Shell(language.Version))
					Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, Wizards.NewProject(shell, Root, "ADXIEModule", Name(language), language.Choice, "Finish"));
		}

		static string Name(Language language)
		{
			// CPP with 10.0 gives "CPP100" and CPP with 9.0 gives "CPP90", so the two C++ entries
			// get separate projects.
			return language.Choice + language.Version.Replace(".", "");
		}

		void AddsTheItemToEachLanguagesProject(string wizard, string item, string baseClass, bool keyed)
		{
			foreach (Language language in Language.All)
				using (VisualStudio.Shell shell = new VisualStudio.Shell(language.Version))
				{
					string name = Name(language);
					string file = Path.Combine(Path.Combine(Root, name), item + itemExtension[language.ProjectFile]);
					shell.OpenSolution(Path.Combine(Root, name + ".sln"));
					List<string> messages = new List<string>();

					Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, Wizards.AddItem(shell, name, wizard, Path.GetFileName(file), messages));

					Assert.Empty(messages);
					string text = File.ReadAllText(file);
					Assert.Contains(item, text);
					// Turns C++ "::" qualifiers into dots so that one dotted base-class name fits
					// every language.
					Assert.Contains(baseClass, text.Replace("::", "."));
					Assert.False(NewProjectTests.placeholder.IsMatch(text), file);
					// VB sources are expected to hold a GUID for every item, other languages only
					// for keyed items.
					Assert.Equal(keyed || language.Choice == "VB", guid.IsMatch(text));
					if (language.Choice != "VB")
						Assert.Contains("namespace " + name, text.Replace("package " + name, "namespace " + name));
					Assert.Equal(Path.GetFileName(file), shell.Dte.Solution.Projects.Item(name).ProjectItems.Item(Path.GetFileName(file)).Name);
					// The added item must be the most recently opened document.
					Assert.Equal(file, shell.Dte.OpenedDocuments[shell.Dte.OpenedDocuments.Count - 1]);
					if (language.Choice == "CPP")
						Assert.Contains("#include \"" + item + ".h\"", File.ReadAllText(Path.ChangeExtension(file, ".cpp")));
				}
		}

		[Fact]
		public void AddsAModule()
		{
			AddsTheItemToEachLanguagesProject("ADXIEModule", "MyModule", "ObroVik.IE.ADXIEModule", true);
		}

		[Fact]
		public void AddsAToolbar()
		{
			AddsTheItemToEachLanguagesProject("ADXIEToolbar", "MyToolbar", "ObroVik.IE.ADXIEToolBar", true);
		}

		[Fact]
		public void AddsABar()
		{
			AddsTheItemToEachLanguagesProject("ADXIEBar", "MyBar", "ObroVik.IE.ADXIEBar", true);
		}

		[Fact]
		public void AddsSharedMemory()
		{
			AddsTheItemToEachLanguagesProject("ADXIESharedMemory", "MyData", "ObroVik.IE.ADXIESharedMemory", false);
		}

		[Fact]
		public void AnItemNeedsAProductProjectAndBringsItsReferences()
		{
			string plain = Solutions.CSharpProject(Root, "Plain", "<Reference Include=\"System\" />");
			string solution = Solutions.Write(Root, "Plain", plain);
			using (VisualStudio.Shell shell = new VisualStudio.Shell("9.0"))
			{
				shell.OpenSolution(solution);
				List<string> messages = new List<string>();

				Assert.Equal(EnvDTE.wizardResult.wizardResultFailure, Wizards.AddItem(shell, "Plain", "ADXIEModule", "MyModule.cs", messages));
				Assert.Equal("It is not allowable to add this item to a non Add-in Express based project.", Assert.Single(messages));
				Assert.False(File.Exists(Path.Combine(Root, "Plain/MyModule.cs")));

				// The loader manifest's presence is what turns the same request from failure into
				// success.
				Directory.CreateDirectory(Path.Combine(Root, "Plain/Loader"));
				File.WriteAllText(Path.Combine(Root, "Plain/Loader/adxloader.dll.manifest"), "<configuration />");
				messages.Clear();
				Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, Wizards.AddItem(shell, "Plain", "ADXIEModule", "MyModule.cs", messages));
				Assert.Empty(messages);
			}
			// Read after the shell is disposed, by which point the project file on disk is
			// expected to hold the item and its references.
			string project = File.ReadAllText(plain);
			Assert.Contains("Include=\"MyModule.cs\"", project);
			Assert.Contains("Include=\"ObroVik.IE\"", project);
			Assert.Contains("Microsoft.MSHTML.dll", project);
			Assert.Contains("Interop.SHDocVw.dll", project);
		}
	}
}

/*
 * Tests the new-project wizards for each language and Visual Studio version. Language lists the
 * choices the dialog offers and where each project keeps its files. NewProjectTests runs each
 * wizard for every Language and checks the files, the absence of template placeholders, the loader
 * manifest's privileges and key token, the solution entry and the opened document. Further tests
 * cover cancelling, backing out, an empty key path, a taken folder, and project formats per
 * version. Wizards acts as the user: User.Answering runs the action, while a callback drives the
 * wizard dialog through reflection and answers message boxes with OK.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ObroVik.IE.Wizard;
using Xunit;

namespace Security.Tests
{
	/// <summary>
	/// A language as the new-project dialog offers it, and the files its project holds.
	/// </summary>
	public class Language
	{
		/// <summary>
		/// Choice must also be the name of the wizard dialog's radio-button field, since
		/// Wizards.NewProject looks it up by that name.
		/// </summary>
		public readonly string Choice, Version, ProjectFile, ModuleFile, AssemblyInfo;

		public Language(string choice, string version, string projectFile, string moduleFile, string assemblyInfo)
		{
			Choice = choice;
			Version = version;
			ProjectFile = projectFile;
			ModuleFile = moduleFile;
			AssemblyInfo = assemblyInfo;
		}

		/// <summary>
		/// C++ appears twice, as a .vcproj for 9.0 and a .vcxproj for 10.0; each other language has
		/// only 9.0. AssemblyInfo paths are relative to the project folder.
		/// </summary>
		public static readonly Language[] All = {
			new Language("CSharp", "9.0", ".csproj", ".cs", "Properties/AssemblyInfo.cs"),
			new Language("VB", "9.0", ".vbproj", ".vb", "My Project/AssemblyInfo.vb"),
			new Language("CPP", "9.0", ".vcproj", ".h", "AssemblyInfo.cpp"),
			new Language("CPP", "10.0", ".vcxproj", ".h", "AssemblyInfo.cpp"),
			new Language("JSharp", "9.0", ".vjsproj", ".jsl", "Properties/AssemblyInfo.jsl"),
			new Language("Chrome", "9.0", ".oxygene", ".pas", "Properties/AssemblyInfo.pas")};
	}

	public class NewProjectTests : Sandbox
	{
		/// <summary>
		/// Matches any $word$ left unfilled from a template; AddItemTests uses it as well.
		/// </summary>
		internal static readonly Regex placeholder = new Regex(@"\$[A-Za-z_]+\$");

		public NewProjectTests()
		{
			InstallFor("9.0", "10.0");
		}

		/// <summary>
		/// The wizard makes each language's project, with a new key or, given one, the user's key
		/// (Company.snk), whose token the loader manifest carries.
		/// </summary>
		void MakesEachLanguagesProject(string wizard, string module, string privileges, bool existingKey)
		{
			string userKey = existingKey ? Path.Combine(Root, "keys/Company.snk") : null;
			// Build writes a signed keys/Company.dll and, finding no keys/Company.snk, creates
			// that key; the key is then handed to the wizard and the token is taken from the dll.
			string userToken = existingKey ? Assemblies.Token(Assemblies.Build(Path.ChangeExtension(userKey, ".dll"), true)) : null;
			foreach (Language language in Language.All)
			{
				// For example, "MyCPP100" for the C++ 10.0 entry.
				string name = "My" + language.Choice + language.Version.Replace(".", "");
				using (VisualStudio.Shell shell = new VisualStudio.Shell(language.Version))
				{
					Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, Wizards.NewProject(shell, Root, wizard, name, language.Choice, "Finish", userKey));

					string folder = Path.Combine(Root, name);
					// A user key is expected under its own file name; otherwise the wizard writes
					// a key named after the project.
					string key = existingKey ? "Company.snk" : name + ".snk";
					foreach (string file in new[] {name + language.ProjectFile, module + language.ModuleFile, language.AssemblyInfo, "Icons.resx", key,
						"Resources/SampleIcon1.ico", "Interops/Interop.SHDocVw.dll", "Interops/Microsoft.mshtml.dll",
						"Loader/adxloader.dll", "Loader/adxloader64.dll", "Loader/adxloader.dll.manifest"})
						Assert.True(File.Exists(Path.Combine(folder, file)), name + ": " + file);
					// Binaries are skipped; every other file the wizard left must be free of
					// placeholders.
					foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
						if (!file.EndsWith(".dll") && !file.EndsWith(".ico"))
							Assert.False(placeholder.IsMatch(File.ReadAllText(file)), file + " keeps a placeholder");
					string manifest = File.ReadAllText(Path.Combine(folder, "Loader/adxloader.dll.manifest"));
					Assert.Contains("privileges=\"" + privileges + "\"", manifest);
					// Build finds the project's own .snk beside folder/name.dll and signs with it
					// instead of making a new one, so this token is the token of the wizard's key.
					string token = existingKey ? userToken : Assemblies.Token(Assemblies.Build(Path.Combine(folder, name + ".dll"), true));
					Assert.Contains("name=\"" + name + ", PublicKeyToken=" + token + "\"", manifest);
					// The solution refers to the project as name\name plus the project extension,
					// with a backslash.
					Assert.Contains(name + "\\" + name + language.ProjectFile, File.ReadAllText(Path.Combine(Root, name + ".sln")));
					// The wizard leaves exactly one document open: the module file.
					Assert.Equal(Path.Combine(folder, module + language.ModuleFile), Assert.Single(shell.Dte.OpenedDocuments));
				}
			}
		}

		[Fact]
		public void TheBarWizardMakesEachLanguagesProject()
		{
			MakesEachLanguagesProject("ADXIEBar", "IEBarModule", "user", false);
		}

		[Fact]
		public void TheToolbarWizardMakesEachLanguagesProject()
		{
			MakesEachLanguagesProject("ADXIEToolbar", "IEToolbarModule", "administrator", true);
		}

		[Fact]
		public void TheModuleWizardMakesEachLanguagesProject()
		{
			MakesEachLanguagesProject("ADXIEModule", "IEModule", "administrator", false);
		}

		[Fact]
		public void CancelLeavesNothingBackBacksOutAndAnEmptyKeyPathOrATakenFolderIsRefused()
		{
			using (VisualStudio.Shell shell = new VisualStudio.Shell("9.0"))
			{
				// A cancelled or backed-out wizard must leave no project folder behind.
				Assert.Equal(EnvDTE.wizardResult.wizardResultCancel, Wizards.NewProject(shell, Root, "ADXIEBar", "Cancelled", "CSharp", "Cancel"));
				Assert.False(Directory.Exists(Path.Combine(Root, "Cancelled")));
				Assert.Equal(EnvDTE.wizardResult.wizardResultBackOut, Wizards.NewProject(shell, Root, "ADXIEBar", "Back", "VB", "< Back"));
				Assert.False(Directory.Exists(Path.Combine(Root, "Back")));
				// An empty key path throws rather than returning a result, and the shell's
				// SuppressUI must be false after the three runs.
				Assert.Equal("The '' file doesn't exist.", Assert.Throws<FileNotFoundException>(() => Wizards.NewProject(shell, Root, "ADXIEBar", "NoKey", "CSharp", "Finish", "")).Message);
				Assert.False(Directory.Exists(Path.Combine(Root, "NoKey")));
				Assert.False(shell.Dte.SuppressUI);

				// A file of the project's name in Root stands in the way of the project folder;
				// the wizard must refuse with one message and leave the file unchanged.
				File.WriteAllText(Path.Combine(Root, "Taken"), "a file of the user's");
				List<string> messages = new List<string>();
				Assert.Equal(EnvDTE.wizardResult.wizardResultFailure, Wizards.NewProject(shell, Root, "ADXIEBar", "Taken", "CSharp", "Finish", null, messages));
				Assert.Contains("already exists", Assert.Single(messages));
				Assert.Equal("a file of the user's", File.ReadAllText(Path.Combine(Root, "Taken")));
			}
		}

		[Fact]
		public void TheProjectFilesFitTheVisualStudioVersion()
		{
			// Sets up Visual Studio 8.0 under Root and a VS2005 registry value before registering
			// the package, so the wizard can run in the 8.0 shell.
			VisualStudio.Machine.Setup("8.0", Path.Combine(Root, "VS8.0"));
			Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Add-in Express\InstalledProducts\Add-in Express 2010 for Internet Explorer").SetValue("VS2005", 1);
			ADXIEPackage.PackageRegister(typeof(ADXIEPackage));
			string[,] expected = {
				{"8.0", "CSharp", "CS8.csproj", "<Project DefaultTargets=\"Build\"  xmlns"},
				{"10.0", "CSharp", "CS10.csproj", "ToolsVersion=\"4.0\""},
				{"10.0", "CSharp", "CS10.csproj", "<TargetFrameworkVersion>v4.0</TargetFrameworkVersion>"},
				{"8.0", "CPP", "CPP8.vcproj", "Version=\"8.00\""},
				{"9.0", "CPP", "CPP9.vcproj", "TargetFrameworkVersion=\"196613\""},
				{"9.0", "CPP", "CPP9.vcproj", "<AssemblyReference\r\n\t\t\tRelativePath=\".\\Interops\\Microsoft.mshtml.dll\""}};
			// The CS10 and CPP9 rows name the same project, so the Directory.Exists check runs the
			// wizard only for the first of them.
			for (int i = 0; i < expected.GetLength(0); i++)
			{
				string name = Path.GetFileNameWithoutExtension(expected[i, 2]);
				if (!Directory.Exists(Path.Combine(Root, name)))
					using (VisualStudio.Shell shell = new VisualStudio.Shell(expected[i, 0]))
						Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, Wizards.NewProject(shell, Root, "ADXIEModule", name, expected[i, 1], "Finish"));
				Assert.Contains(expected[i, 3], File.ReadAllText(Path.Combine(Path.Combine(Root, name), expected[i, 2])));
			}
		}
	}
}

namespace Security.Tests
{
	/// <summary>
	/// The user in Visual Studio's wizards.
	/// </summary>
	static class Wizards
	{
		/// <summary>
		/// File, New Project with the wizard; the user picks the language and presses the button.
		/// Given a key file, the user chooses to use that existing key. Message boxes are answered
		/// OK and kept in messages; without it they fail the run.
		/// </summary>
		internal static EnvDTE.wizardResult NewProject(VisualStudio.Shell shell, string root, string wizard, string name, string language, string button, string existingKey = null, List<string> messages = null)
		{
			// Stays failure unless the shell's call returns and assigns it.
			EnvDTE.wizardResult result = EnvDTE.wizardResult.wizardResultFailure;
			// With no list given, any message box is recorded and then fails the run through the
			// Assert.Empty check.
			bool expectNone = messages == null;
			messages = messages ?? new List<string>();
			User.Answering(() => result = shell.NewProject(wizard, name, root), form =>
			{
				OBDELIXWizUI dialog = form as OBDELIXWizUI;
				if (dialog != null)
				{
					((RadioButton)typeof(OBDELIXWizUI).GetField(language).GetValue(dialog)).PerformClick();
					if (existingKey != null)
					{
						// Choosing the existing-key option comes first; the path is then typed
						// into the key box.
						dialog.RBChooseSNK.PerformClick();
						dialog.tbExistingSNKFile.Text = existingKey;
					}
					User.Click(dialog, button);
				}
				else if (form.Modal)
				{
					// Any other modal form counts as a message box: its text is kept and it is
					// closed with OK.
					messages.Add(User.MessageOf(form));
					User.Click(form, "OK");
				}
			});
			if (expectNone)
				Assert.Empty(messages);
			return result;
		}

		/// <summary>
		/// Message boxes are answered OK and their texts kept.
		/// </summary>
		internal static Action<Form> AnswerOK(List<string> messages)
		{
			// Non-modal forms are ignored; only modal ones are treated as message boxes.
			return form =>
			{
				if (form.Modal)
				{
					messages.Add(User.MessageOf(form));
					User.Click(form, "OK");
				}
			};
		}

		/// <summary>
		/// The user opens the solution, selects the project and picks the package's command;
		/// the dialogs that open are answered.
		/// </summary>
		internal static void Pick(string solution, string project, uint command, Action<VisualStudio.Shell> prepare, Action<Form> answer)
		{
			using (VisualStudio.Shell shell = new VisualStudio.Shell("9.0"))
			{
				shell.OpenSolution(solution);
				shell.Select(project);
				// The first package that has a menu is the one whose command is picked.
				Microsoft.VisualStudio.Shell.Interop.IVsPackage package = shell.MenuPackages()[0];
				// Runs after the solution is open and the project selected, and before the command
				// is picked.
				prepare(shell);
				User.Answering(() => Assert.True(shell.Pick(package, command)), answer);
			}
		}

		/// <summary>
		/// Project, Add New Item; the messages the wizard shows are answered OK and returned.
		/// </summary>
		internal static EnvDTE.wizardResult AddItem(VisualStudio.Shell shell, string project, string wizard, string item, List<string> messages)
		{
			EnvDTE.wizardResult result = EnvDTE.wizardResult.wizardResultFailure;
			// Failure stays the result unless the shell's AddItem returns.
			User.Answering(() => result = shell.AddItem(project, wizard, item), AnswerOK(messages));
			return result;
		}
	}
}

/*
 * Tests the Create Setup wizard on a bar project made by the product's own wizard. Each test gets
 * a fresh sandbox, a new MyBar project and a solution, and usually builds the project first. It
 * then opens the wizard through CreateSetup, which lets the test drive the wizard form and
 * collects every other message box. Finally it checks the wizard's fields, the messages, or the
 * .vdproj file written under MyBarSetup/<culture>.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Security.Tests
{
	public class SetupTests : Sandbox
	{
		readonly string folder, output, solution, setupFolder;

		public SetupTests()
		{
			// NewBarProject installs the product for Visual Studio 2008 and runs its wizard, so
			// every test starts with MyBar.csproj and MyBar.sln in Root.
			folder = NewBarProject();
			output = Path.Combine(folder, "bin/Debug/MyBar.dll");
			solution = Path.Combine(Root, "MyBar.sln");
			// "0" is the culture folder the wizard proposes when no culture is chosen; Setup()
			// reads only from here.
			setupFolder = Path.Combine(folder, "MyBarSetup/0");
		}

		void Build()
		{
			// MyBar.dll is built after the two assemblies under Root/reference, and the results of
			// building those are passed in; the test for an unbuilt project skips this step.
			Assemblies.Build(output, false,
				Assemblies.Build(Path.Combine(Root, "reference/Interop.SHDocVw.dll"), false),
				Assemblies.Build(Path.Combine(Root, "reference/Microsoft.mshtml.dll"), false));
		}

		static string Field(Form form, string name)
		{
			// Takes the first match; a missing control throws here rather than failing an assert.
			return form.Controls.Find(name, true)[0].Text;
		}

		/// <summary>
		/// Create Setup, answered by the user: on the wizard, what answer does; message boxes OK.
		/// </summary>
		List<string> CreateSetup(Action<Form> answer)
		{
			List<string> messages = new List<string>();
			// The wizard form goes to the test's own answer. Every other form is answered OK
			// through Wizards.AnswerOK, which gathers the texts that the tests then compare.
			Wizards.Pick(solution, "MyBar", 1539, shell => { }, form =>
			{
				if (form is ObroVik.SetupWizard.SetupWizardForm)
					answer(form);
				else
					Wizards.AnswerOK(messages)(form);
			});
			return messages;
		}

		string Setup()
		{
			return File.ReadAllText(Path.Combine(setupFolder, "MyBarSetup(0).vdproj"));
		}

		[Fact]
		public void TheWizardOpensWithTheAssemblysDataAndTheCulturesPostfixes()
		{
			Build();
			Dictionary<string, string> seen = new Dictionary<string, string>();
			List<string> messages = CreateSetup(form =>
			{
				foreach (string field in new[] {"tbTitle", "tbDescription", "tbCompany", "tbProductName", "tbFileName", "tbOutputDir"})
					seen[field] = Field(form, field);
				((ComboBox)form.Controls.Find("cmbCultures", true)[0]).SelectedIndex = 3;
				seen["fileForEnglish"] = Field(form, "tbFileName");
				seen["folderForEnglish"] = Field(form, "tbOutputDir");
				User.Click(form, "Cancel");
			});

			Assert.Empty(messages);
			Assert.Equal("Title of MyBar", seen["tbTitle"]);
			Assert.Equal("What it does", seen["tbDescription"]);
			Assert.Equal("The Company", seen["tbCompany"]);
			Assert.Equal("The Product", seen["tbProductName"]);
			Assert.Equal("MyBarSetup(0)", seen["tbFileName"]);
			Assert.Equal(setupFolder, seen["tbOutputDir"]);
			Assert.Equal("MyBarSetup(1033)", seen["fileForEnglish"]);
			Assert.Equal(Path.Combine(folder, "MyBarSetup/1033"), seen["folderForEnglish"]);
			// Cancel must leave no .vdproj anywhere under MyBarSetup.
			Assert.Empty(Directory.GetFiles(Path.Combine(folder, "MyBarSetup"), "*.vdproj", SearchOption.AllDirectories));
		}

		[Fact]
		public void FinishWritesTheSetupProjectAndSetsItUp()
		{
			Build();
			string guid = System.Text.RegularExpressions.Regex.Match(File.ReadAllText(Path.Combine(folder, "MyBar.csproj")), "<ProjectGuid>(.*)</ProjectGuid>").Groups[1].Value;

			List<string> messages = CreateSetup(form => { User.Click(form, "Next >"); User.Click(form, "Finish"); });

			Assert.Empty(messages);
			string setup = Setup();
			Assert.False(NewProjectTests.placeholder.IsMatch(setup));
			Assert.Contains("MyBarSetup/0/MyBarSetup(0).vdproj".Replace('/', '\\'), File.ReadAllText(solution));
			foreach (string line in new[] {"\"Author\" = \"8:The Company\"", "\"Manufacturer\" = \"8:The Company\"", "\"Title\" = \"8:Title of MyBar\"",
				"\"Description\" = \"8:What it does\"", "\"ProductCode\" = \"8:" + guid + "\"", "\"InstallAllUsers\" = \"11:FALSE\"",
				"\"DefaultLocation\" = \"8:[AppDataFolder][Manufacturer]\\\\[ProductName]\"", "/UAC=Off"})
				Assert.Contains(line, setup);
			Assert.Contains("adxpatch.exe", setup);
			// The UpgradeCode keeps the project GUID except for its last digit, so it shares the
			// prefix but is never equal to the GUID.
			Assert.Contains("\"UpgradeCode\" = \"8:" + guid.Substring(0, guid.Length - 2), setup);
			Assert.DoesNotContain("\"UpgradeCode\" = \"8:" + guid + "\"", setup);
			// The .vdproj escapes backslashes as double backslashes, so forward slashes are turned
			// into that form before matching.
			Assert.Contains("Interops\\\\Interop.SHDocVw.dll", setup.Replace("/", "\\\\"));
			Assert.Contains("\"AssemblyAsmDisplayName\" = \"8:Microsoft.mshtml\"", setup);
			// Splitting on a marker gives one more piece than the marker has matches, so Length -
			// 1 counts the matches.
			Assert.Equal(2, setup.Split(new[] {"\"IsDependency\" = \"11:TRUE\""}, StringSplitOptions.None).Length - 1);
			Assert.Equal(2, setup.Split(new[] {"\"Exclude\" = \"11:TRUE\""}, StringSplitOptions.None).Length - 1);
			Assert.DoesNotContain("\"Register\" = \"3:4\"", setup);
		}

		[Fact]
		public void AFolderOfTheUsersGetsTheSetupBesideItsFilesAndItsProjectStays()
		{
			Build();

			// Pointing the output folder at the project folder must put the .vdproj beside
			// MyBar.csproj without removing the project from the solution.
			List<string> messages = CreateSetup(form => { form.Controls.Find("tbOutputDir", true)[0].Text = folder; User.Click(form, "Next >"); User.Click(form, "Finish"); });

			Assert.Empty(messages);
			Assert.True(File.Exists(Path.Combine(folder, "MyBar.csproj")));
			Assert.True(File.Exists(Path.Combine(folder, "MyBarSetup(0).vdproj")));
			Assert.Contains("MyBar\\MyBar.csproj", File.ReadAllText(solution));
		}

		[Fact]
		public void AProjectThatIsNotBuiltHasNoSetup()
		{
			// Without Build the wizard must never show; only the message box may appear.
			List<string> messages = CreateSetup(form => Assert.True(false, "no wizard for a project that is not built"));

			Assert.Equal(new[] {"The project is not built."}, messages);
		}

		[Fact]
		public void TheUpgradeCodeFollowsTheProjectGuidWithItsLastDigitIncremented()
		{
			string project = Path.Combine(folder, "MyBar.csproj");
			// The GUID is rewritten before Build so the setup reads this one. Its last digit F
			// becomes 0, as the assert below expects.
			File.WriteAllText(project, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(project), "<ProjectGuid>.*</ProjectGuid>", "<ProjectGuid>{12345678-ABCD-4EF0-9876-0123456789AF}</ProjectGuid>"));
			Build();

			CreateSetup(form => { User.Click(form, "Next >"); User.Click(form, "Finish"); });

			Assert.Contains("\"UpgradeCode\" = \"8:{12345678-ABCD-4EF0-9876-0123456789A0}\"", Setup());
		}
	}
}

/*
 * UI tests drive the Publish dialog, opened through menu command 1538 on a generated bar project.
 * The constructor builds MyBar.dll, an MSI at version 1.2.3 for language 1033, and a code-signing
 * PFX. Publish routes each form as it appears: the Publish dialog runs the test's action and is
 * then closed, and the Open dialog is given the installer path. The preferences and prerequisites
 * dialogs go to the test's handlers, and any other form is answered OK with its text collected in
 * messages. The tests then inspect Publish/version_info.xml, the MyBar.publish options file, and
 * the signed files under Publish/1033/1.2.3.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using ObroVik.IE.Wizard;
using Xunit;

namespace Security.Tests
{
	public class PublishTests : Sandbox
	{
		readonly string signer;
		/// <summary>
		/// installer is read each time the Open dialog appears, so a test may reassign it between
		/// Choose calls. folder, solution and project may be replaced before Publish is called.
		/// </summary>
		string folder, solution, installer, project = "MyBar";
		readonly List<string> messages = new List<string>();

		public PublishTests()
		{
			folder = NewBarProject();
			solution = Path.Combine(Root, "MyBar.sln");
			Assemblies.Build(Path.Combine(folder, "bin/Debug/MyBar.dll"), false);
			installer = Installers.Build(Path.Combine(Root, "setup"), "MyBarSetup", "1.2.3", "1033");
			signer = Certificates.MakePfx(Root, "signer", "codeSigning", "p\"ss");
		}

		/// <summary>
		/// Publish from the package's menu; on the Publish dialog the user does what act does, then
		/// closes it. Open dialogs get the installer; message boxes are answered OK; the
		/// preferences and prerequisites dialogs are answered by the given actions.
		/// </summary>
		void Publish(Action<Form> act, Action<PreferencesForm> preferences = null, Action<PrerequisitesForm> prerequisites = null)
		{
			// The shell setup action does nothing here. Each form goes to the branch matching its
			// type, or to the Open dialog branch by its title, before falling back to OK.
			Wizards.Pick(solution, project, 1538, shell => { }, form =>
			{
				if (form is PublishForm)
				{
					act(form);
					// Closing the dialog after the action is what writes MyBar.publish, which lets
					// the last tests read saved options even when nothing was published.
					User.Click(form, "Close");
				}
				else if (form is PreferencesForm)
					preferences((PreferencesForm)form);
				else if (form is PrerequisitesForm)
					prerequisites((PrerequisitesForm)form);
				else if (form.Text == "Open")
					User.ChooseFile(form, installer, "Open");
				else
					Wizards.AnswerOK(messages)(form);
			});
		}

		/// <summary>
		/// Clicking pathBtn opens the Open dialog, which Publish answers with the current installer
		/// path.
		/// </summary>
		static void Choose(Form form)
		{
			((Button)User.Named(form, "pathBtn")).PerformClick();
		}

		void Sign(Form form, string certificate, string password)
		{
			User.Named(form, "tbCertificate").Text = certificate;
			User.Named(form, "tbPassword").Text = password;
		}

		string Published(string file)
		{
			// Outputs go under Publish/<language>/<version>. For language 1033 and version 1.2.3,
			// MyBarSetup.msi resolves to folder/Publish/1033/1.2.3/MyBarSetup.msi.
			return Path.Combine(Path.Combine(folder, "Publish/1033/1.2.3"), file);
		}

		[Fact]
		public void ChoosingTheInstallerShowsItsProductAndRestoresItsSavedOptions()
		{
			Dictionary<string, string> seen = new Dictionary<string, string>();
			Publish(form =>
			{
				Choose(form);
				foreach (string field in new[] {"productNameTbx", "productCodeTbx", "versionTbx", "langTbx", "urlTbx", "tbCertificate"})
					seen[field] = User.Named(form, field).Text;
				seen["publish"] = User.Named(form, "publishBtn").Enabled.ToString();
				Directory.CreateDirectory(Path.Combine(folder, "Publish"));
				File.WriteAllText(Path.Combine(folder, "Publish/version_info.xml"), "<application name=\"mybar\">\n  <product language=\"1033\">\n"
					+ "    <version name=\"1.2.3\" installationUrl=\"http://example.test/bar/\" />\n  </product>\n</application>\n");
				File.WriteAllText(Path.Combine(folder, "MyBar.publish"), "<publishConfiguration version=\"1.0\"><application version=\"1.2.3\" language=\"1033\">"
					+ "<signingOptions><certificatePath>" + signer + "</certificatePath></signingOptions></application></publishConfiguration>");
				Choose(form);
				seen["savedUrl"] = User.Named(form, "urlTbx").Text;
				seen["savedCertificate"] = User.Named(form, "tbCertificate").Text;
				seen["publishNow"] = User.Named(form, "publishBtn").Enabled.ToString();
			});

			// No message box may appear while choosing or restoring.
			Assert.Equal(new string[0], messages);
			Assert.Equal("My Bar", seen["productNameTbx"]);
			Assert.Equal(Installers.ProductCode, seen["productCodeTbx"]);
			Assert.Equal("1.2.3", seen["versionTbx"]);
			Assert.StartsWith("1033 - English", seen["langTbx"]);
			Assert.Equal("http://localhost/mybar/", seen["urlTbx"]);
			Assert.Equal("False", seen["publish"]);
			Assert.Equal("http://example.test/bar/", seen["savedUrl"]);
			Assert.Equal(signer, seen["savedCertificate"]);
			Assert.Equal("True", seen["publishNow"]);
		}

		[Fact]
		public void PublishPutsTheSignedInstallerAndLauncherInTheVersionsFolder()
		{
			Publish(form => { Choose(form); Sign(form, signer, "p\"ss"); ((Button)User.Named(form, "publishBtn")).PerformClick(); });

			Assert.Equal(new[] {"The project has just been published successfuly."}, messages);
			// Both the MSI and the launcher, which is named after the lowercased project name,
			// must carry a signature.
			Assert.True(Installers.Signed(Published("MyBarSetup.msi")));
			Assert.True(Installers.Signed(Published("mybar.exe")));
			string versions = File.ReadAllText(Path.Combine(folder, "Publish/version_info.xml"));
			Assert.Contains("installationUrl=\"http://localhost/mybar/\"", versions);
			Assert.Contains("updateType=\"directLink\"", versions);
			Assert.Contains("<file>mybarsetup.msi</file>", versions);
			// Running the launcher prints its settings, and each expected line is checked,
			// including the user privileges and the installer's component ID.
			string launcher = Launch(Published("mybar.exe"));
			foreach (string line in new[] {"Title: My Bar", "CancelButton: Stop Setup", "InstallationUrl: http://localhost/mybar/", "ProjectName: MyBar",
				"ProductCode: " + Installers.ProductCode, "Privileges: user", "Language: 1033", "Version: 1.2.3", "ComponentId: " + Installers.ComponentId})
				Assert.Contains(line, launcher);
		}

		[Fact]
		public void AnotherInstallerAnHttpsUrlAndANameWithASpaceArePublishedAsGiven()
		{
			// A new project named "My Bar" is created through the ADXIEBar wizard, and the fields
			// are pointed at it, to check names that contain a space.
			using (VisualStudio.Shell shell = new VisualStudio.Shell("9.0"))
				Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, Wizards.NewProject(shell, Root, "ADXIEBar", "My Bar", "CSharp", "Finish"));
			folder = Path.Combine(Root, "My Bar");
			solution = Path.Combine(Root, "My Bar.sln");
			project = "My Bar";
			Assemblies.Build(Path.Combine(folder, "bin/Debug/My Bar.dll"), false);
			// Two installers share version and language. The first contains My Bar.dll, and the
			// second contains only readme.txt and is built with an extra false argument. Choosing
			// the second after the first must make its data win, so the launcher shows neither
			// "Stop Setup" nor the component ID.
			string first = Installers.Build(Path.Combine(Root, "first"), "First", "1.2.3", "1033", "My Bar.dll");
			string second = Installers.Build(Path.Combine(Root, "second"), "Second", "1.2.3", "1033", "readme.txt", false);
			// A user file in the Personal folder's "my bar" directory must be unchanged after
			// publishing.
			string users = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "my bar");
			Directory.CreateDirectory(users);
			File.WriteAllText(Path.Combine(users, "mine.txt"), "the user's");

			Publish(form =>
			{
				installer = first;
				Choose(form);
				installer = second;
				Choose(form);
				// The URL is typed without a trailing slash, and it is written to version_info.xml
				// and the launcher with one.
				User.Named(form, "urlTbx").Text = "https://example.test/bar";
				Sign(form, signer, "p\"ss");
				((Button)User.Named(form, "publishBtn")).PerformClick();
			});

			Assert.Equal(new[] {"The project has just been published successfuly."}, messages);
			Assert.Contains("installationUrl=\"https://example.test/bar/\"", File.ReadAllText(Path.Combine(folder, "Publish/version_info.xml")));
			Assert.True(Installers.Signed(Published("my bar.exe")));
			string launcher = Launch(Published("my bar.exe"));
			Assert.Contains("InstallationUrl: https://example.test/bar/", launcher);
			Assert.DoesNotContain("Stop Setup", launcher);
			Assert.DoesNotContain(Installers.ComponentId, launcher);
			Assert.Equal("the user's", File.ReadAllText(Path.Combine(users, "mine.txt")));
		}

		/// <summary>
		/// Runs the exe under mono with standard output redirected. The output is read to the end
		/// before WaitForExit, so a full pipe cannot block the child.
		/// </summary>
		static string Launch(string exe)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\"");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			using (Process process = Process.Start(info))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		[Fact]
		public void ThePreferencesAndPrerequisitesChangeWhatIsWritten()
		{
			Publish(form =>
			{
				Choose(form);
				Sign(form, signer, "p\"ss");
				((Button)User.Named(form, "preferencesBtn")).PerformClick();
				((Button)User.Named(form, "prerequisitesBtn")).PerformClick();
				((Button)User.Named(form, "publishBtn")).PerformClick();
			}, preferences =>
			{
				// Silent install is expected to write false into both showInstallUI and
				// showUninstallUI.
				preferences.ChkSilentInstall.Checked = true;
				User.Click(preferences, "OK");
			}, prerequisites =>
			{
				// Turning on the setup program, checking the first package and choosing the vendor
				// download switches updateType to bootstrapper. The choices are saved in the
				// prerequisites element of MyBar.publish, whose first child has the code
				// Microsoft.Net.Framework.3.5.
				User.Find<CheckBox>(prerequisites, "Create setup program to install prerequisite components").Checked = true;
				// The package list is found by its position among the dialog's controls.
				CheckedListBox packages = (CheckedListBox)prerequisites.Controls[2];
				packages.SetItemChecked(packages.Items.IndexOf(packages.Items[0]), true);
				User.Find<RadioButton>(prerequisites, "Download prerequisites from the component vendor's web site").PerformClick();
				User.Click(prerequisites, "OK");
			});

			Assert.Contains("The project has just been published successfuly.", messages);
			XmlDocument versions = new XmlDocument();
			versions.Load(Path.Combine(folder, "Publish/version_info.xml"));
			Assert.Equal("bootstrapper", ((XmlElement)versions.GetElementsByTagName("version")[0]).GetAttribute("updateType"));
			Assert.Equal("false", versions.GetElementsByTagName("showInstallUI")[0].InnerText);
			Assert.Equal("false", versions.GetElementsByTagName("showUninstallUI")[0].InnerText);
			XmlDocument options = new XmlDocument();
			options.Load(Path.Combine(folder, "MyBar.publish"));
			XmlElement chosen = (XmlElement)options.GetElementsByTagName("prerequisites")[0];
			Assert.Equal("true", chosen.GetAttribute("createSetupProgram"));
			Assert.Equal("true", chosen.GetAttribute("installFromVendor"));
			Assert.Equal("Microsoft.Net.Framework.3.5", ((XmlElement)chosen.FirstChild).GetAttribute("code"));
		}

		[Fact]
		public void ClosingSavesTheOptionsWithThePasswordEncryptedAndReopeningRestoresThem()
		{
			// Only choosing and signing, then closing, still saves the options. The saved password
			// must differ from the typed one and decrypt back to it with the HashedKey resource. A
			// second Publish then restores both fields.
			Publish(form => { Choose(form); Sign(form, signer, "p\"ss"); });

			XmlDocument options = new XmlDocument();
			options.Load(Path.Combine(folder, "MyBar.publish"));
			string saved = options.GetElementsByTagName("certificatePassword")[0].InnerText;
			Assert.NotEqual("p\"ss", saved);
			Assert.Equal("p\"ss", new Crypto(SymmProvEnum.Rijndael).Decrypting(saved,
				new ResourceManager("ObroVik.IE.Wizard.Resources", typeof(PublishForm).Assembly).GetString("HashedKey")));

			string password = null, certificate = null;
			Publish(form => { Choose(form); password = User.Named(form, "tbPassword").Text; certificate = User.Named(form, "tbCertificate").Text; });

			Assert.Equal("p\"ss", password);
			Assert.Equal(signer, certificate);
		}

		[Fact]
		public void ACertificateThatMayNotSignCodeIsRefused()
		{
			// A server-authentication certificate is refused with a message that names its path,
			// and the MSI in the versions folder stays unsigned.
			string server = Certificates.MakePfx(Root, "server", "serverAuth", "secret");

			Publish(form => { Choose(form); Sign(form, server, "secret"); ((Button)User.Named(form, "publishBtn")).PerformClick(); });

			Assert.Equal(new[] {"This certificate cannot be used for signing - '" + server + "'"}, messages);
			Assert.False(Installers.Signed(Published("MyBarSetup.msi")));
		}

		[Fact]
		public void PublishingAgainReplacesTheVersionsEntryAndKeepsTheOthers()
		{
			// The seeded file has the old application name and a 1033 product holding 1.2.3, with
			// an old updateType and preferences, followed by 1.0.0. It also has a 1031 product.
			Directory.CreateDirectory(Path.Combine(folder, "Publish"));
			File.WriteAllText(Path.Combine(folder, "Publish/version_info.xml"), "<application name=\"old\">\n"
				+ "  <product language=\"1033\">\n    <version name=\"1.2.3\" installationUrl=\"http://localhost/mybar/\" updateType=\"old\">\n"
				+ "      <preferences>\n        <showInstallUI>true</showInstallUI>\n        <webPage />\n      </preferences>\n    </version>\n    <version name=\"1.0.0\" />\n  </product>\n"
				+ "  <product language=\"1031\">\n    <version name=\"1.2.3\" />\n  </product>\n</application>\n");

			Publish(form => { Choose(form); Sign(form, signer, "p\"ss"); ((Button)User.Named(form, "publishBtn")).PerformClick(); });

			Assert.Equal(new[] {"The project has just been published successfuly."}, messages);
			XmlDocument versions = new XmlDocument();
			versions.Load(Path.Combine(folder, "Publish/version_info.xml"));
			XmlElement application = versions.DocumentElement;
			// Republishing renames the application to mybar. The 1033 product keeps two entries:
			// 1.0.0 first, then the rewritten 1.2.3 with directLink. The 1031 product stays as the
			// second product.
			Assert.Equal("mybar", application.GetAttribute("name"));
			XmlNodeList english = application.FirstChild.ChildNodes;
			Assert.Equal(2, english.Count);
			Assert.Equal("1.0.0", ((XmlElement)english[0]).GetAttribute("name"));
			Assert.Equal("1.2.3", ((XmlElement)english[1]).GetAttribute("name"));
			Assert.Equal("directLink", ((XmlElement)english[1]).GetAttribute("updateType"));
			Assert.Equal("1031", ((XmlElement)application.ChildNodes[1]).GetAttribute("language"));
		}
	}
}

/*
 * A dialog for choosing bootstrapper packages, meant to be filled before it is shown and read
 * after it closes. The caller sets DTEVersion, the chosen packages and the two option states, then
 * shows the form. Load reads the package folders of the bootstrapper folder picked for that
 * version, adds any chosen packages not found there, and checks the chosen ones. Afterwards
 * UpdatePrerequisitesList and the getters return what the user left checked. The create-setup
 * check box turns the package list and both download choices on or off.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ObroVik.Projects.Common;

namespace ObroVik.IE.Wizard
{
	/// <summary>
	/// The bootstrapper packages that a setup program installs before the product. The packages
	/// offered are those of the bootstrapper folder that the Visual Studio version (DTEVersion)
	/// builds with, each a folder holding product.xml and package.xml; chosen packages are kept as
	/// product code and display name.
	/// </summary>
	internal class PrerequisitesForm : Form
	{
		/// <summary>
		/// An entry of the checked list box; the list shows its Name through ToString.
		/// </summary>
		private class Package
		{
			public string Code;
			public string Name;
			public override string ToString() {return this.Name;}
		}

		private CheckBox createSetupChk;
		private Label packagesLbl;
		private CheckedListBox packagesList;
		private RadioButton vendorRb;
		private RadioButton sameLocationRb;
		private Button okBtn;
		private Button cancelBtn;
		/// <summary>
		/// Product code mapped to display name; Load reads it to decide which entries are checked,
		/// so it must be set before the form is shown.
		/// </summary>
		private SortedList chosen = new SortedList();
		private string dteVersion = string.Empty;

		public PrerequisitesForm()
		{
			InitializeComponent();
		}

		public string DTEVersion
		{
			get {return this.dteVersion;}
			set {this.dteVersion = value;}
		}

		public void SetPrerequisitesList(SortedList list)
		{
			// The list is copied, so the caller's list changes only through
			// UpdatePrerequisitesList.
			this.chosen = new SortedList(list);
		}

		/// <summary>
		/// Replaces the list's entries with the packages checked here.
		/// </summary>
		public void UpdatePrerequisitesList(SortedList list)
		{
			// Cleared first, so unchecked packages drop out; a code checked twice keeps the last
			// name.
			list.Clear();
			foreach (Package package in this.packagesList.CheckedItems)
				list[package.Code] = package.Name;
		}

		public void SetInstallFromVendorButton(bool fromVendor)
		{
			this.vendorRb.Checked = fromVendor;
			// Sets both buttons, so exactly one download choice is on.
			this.sameLocationRb.Checked = !fromVendor;
		}

		public bool GetInstallFromVendorButton()
		{
			return this.vendorRb.Checked;
		}

		public void SetCreateSetupCheckBox(bool create)
		{
			this.createSetupChk.Checked = create;
		}

		public bool GetCreateSetupCheckBox()
		{
			return this.createSetupChk.Checked;
		}

		/// <summary>
		/// Lists the bootstrapper's packages, then the chosen ones it does not hold, and checks
		/// the chosen ones.
		/// </summary>
		private void PrerequisitesForm_Load(object sender, EventArgs e)
		{
			ArrayList packages = new ArrayList();
			// A missing Packages folder lists no bootstrapper packages, but the chosen ones are
			// still added below.
			string path = Path.Combine(GetBootstrapperPath(), "Packages");
			if (Directory.Exists(path))
			{
				foreach (string folder in Directory.GetDirectories(path))
				{
					Package package = ReadPackage(folder);
					if (package != null)
						packages.Add(package);
				}
			}
			// Chosen packages that the bootstrapper folder lacks are added with their saved name,
			// so a choice is not lost.
			for (int i = 0; i < this.chosen.Count; i++)
			{
				Package package = new Package();
				package.Code = (string)this.chosen.GetKey(i);
				package.Name = (string)this.chosen.GetByIndex(i);
				bool listed = false;
				foreach (Package known in packages)
					listed = listed || Utilities.CompareOBDELIXStrings(known.Code, package.Code);
				if (!listed)
					packages.Add(package);
			}
			foreach (Package package in packages)
				this.packagesList.Items.Add(package, this.chosen.ContainsKey(package.Code));
			// Applies the check box's state, which setters may have changed before Load.
			CheckState();
		}

		/// <summary>
		/// A bootstrapper package: the product code of its product.xml, and the display name of
		/// its package.xml (English, else the first culture's).
		/// </summary>
		private static Package ReadPackage(string folder)
		{
			string product = Path.Combine(folder, "product.xml");
			if (!File.Exists(product))
				return null;
			XmlDocument document = new XmlDocument();
			document.Load(product);
			Package package = new Package();
			package.Code = document.DocumentElement.GetAttribute("ProductCode");
			package.Name = package.Code;
			// Searches every subfolder; if none holds package.xml, the name stays the product
			// code.
			string[] cultures = Directory.GetFiles(folder, "package.xml", SearchOption.AllDirectories);
			string english = Path.Combine(Path.Combine(folder, "en"), "package.xml");
			if (cultures.Length > 0)
			{
				// The English file is used when it exists, else the first file found.
				document.Load(File.Exists(english) ? english : cultures[0]);
				foreach (XmlElement text in document.GetElementsByTagName("String"))
					if (text.GetAttribute("Name") == "DisplayName")
						package.Name = text.InnerText;
			}
			return package;
		}

		/// <summary>
		/// The folder GeneratePrerequisites builds from: for 9.0 and 10.0 the Windows SDK's
		/// BootStrapper when it holds packages, else the generic bootstrapper's; for 8.0 the .NET
		/// 2.0 SDK's.
		/// </summary>
		private string GetBootstrapperPath()
		{
			string path;
			// Only the last path segment counts, so "9.0" stays "9.0".
			string version = Path.GetFileName(this.dteVersion);
			if (Utilities.CompareOBDELIXStrings(version, "9.0") || Utilities.CompareOBDELIXStrings(version, "10.0"))
			{
				path = ReadMachineValue(@"SOFTWARE\Microsoft\Microsoft SDKs\Windows", "CurrentInstallFolder");
				if (!string.IsNullOrEmpty(path))
					path = Path.Combine(path, "BootStrapper");
				// Falls back when the SDK value is empty, its BootStrapper folder is missing, or
				// that folder has no subfolders.
				if (string.IsNullOrEmpty(path) || !Directory.Exists(path) || Directory.GetDirectories(path).Length == 0)
				{
					path = ReadMachineValue(@"SOFTWARE\Microsoft\GenericBootstrapper\3.5", "Path");
					if (!string.IsNullOrEmpty(path))
						path = Path.GetFullPath(Path.Combine(path, @"..\"));
				}
			}
			else
				path = Path.Combine(ReadMachineValue(@"SOFTWARE\Microsoft\.NETFramework", "sdkInstallRootv2.0"), "BootStrapper");
			return path;
		}

		private static string ReadMachineValue(string keyName, string valueName)
		{
			// Opened read-only; disposing closes the opened key.
			using (OBDELIXRegistry regKey = OBDELIXRegistry.LocalMachine.OpenKey(keyName, false))
			{
				if (regKey.CurrentKey != null)
					return (string)regKey.CurrentKey.GetValue(valueName, string.Empty);
			}
			// An empty string when the key is missing; a missing value also gives an empty string.
			return string.Empty;
		}

		private void CheckState()
		{
			// All three controls follow the check box, so packages and download choices can only
			// be changed when a setup program will be created.
			this.packagesList.Enabled = this.createSetupChk.Checked;
			this.vendorRb.Enabled = this.createSetupChk.Checked;
			this.sameLocationRb.Enabled = this.createSetupChk.Checked;
		}

		private void InitializeComponent()
		{
			this.createSetupChk = new CheckBox();
			this.packagesLbl = new Label();
			this.packagesList = new CheckedListBox();
			this.vendorRb = new RadioButton();
			this.sameLocationRb = new RadioButton();
			this.okBtn = new Button();
			this.cancelBtn = new Button();
			this.SuspendLayout();
			this.createSetupChk.Location = new Point(12, 12);
			this.createSetupChk.Size = new Size(396, 20);
			this.createSetupChk.Text = "Create setup program to install prerequisite components";
			this.createSetupChk.CheckedChanged += delegate {CheckState();};
			this.packagesLbl.Location = new Point(12, 40);
			this.packagesLbl.Size = new Size(396, 16);
			this.packagesLbl.Text = "Choose which prerequisites to install:";
			this.packagesList.Location = new Point(12, 58);
			this.packagesList.Size = new Size(396, 140);
			this.packagesList.CheckOnClick = true;
			this.vendorRb.Location = new Point(12, 206);
			this.vendorRb.Size = new Size(396, 20);
			this.vendorRb.Text = "Download prerequisites from the component vendor's web site";
			this.sameLocationRb.Location = new Point(12, 230);
			this.sameLocationRb.Size = new Size(396, 20);
			this.sameLocationRb.Text = "Download prerequisites from the same location as my application";
			this.sameLocationRb.Checked = true;
			this.okBtn.Location = new Point(252, 262);
			this.okBtn.Size = new Size(75, 23);
			this.okBtn.Text = "OK";
			this.okBtn.DialogResult = DialogResult.OK;
			this.cancelBtn.Location = new Point(333, 262);
			this.cancelBtn.Size = new Size(75, 23);
			this.cancelBtn.Text = "Cancel";
			this.cancelBtn.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.okBtn;
			this.CancelButton = this.cancelBtn;
			this.ClientSize = new Size(420, 297);
			this.Controls.AddRange(new Control[] {this.createSetupChk, this.packagesLbl, this.packagesList, this.vendorRb, this.sameLocationRb, this.okBtn, this.cancelBtn});
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Prerequisites";
			this.Load += new EventHandler(this.PrerequisitesForm_Load);
			this.ResumeLayout(false);
		}
	}
}

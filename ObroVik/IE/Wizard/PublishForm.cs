/*
 * Publishes an MSI installer for a Visual Studio project into a per-language, per-version folder
 * under the project's Publish directory. Choosing the installer reads product name, code, version,
 * language, Cancel button text and the primary output's component id from the MSI database, then
 * restores the URL and preferences from Publish\version_info.xml and the signing and prerequisite
 * options from the project's .publish file. Publishing copies the MSI, can generate a
 * prerequisites setup.exe, rebuilds a bootstrapper executable whose resources carry those values,
 * and signs the outputs with a PFX certificate. The publish step depends on the fields filled
 * while reading the installer, and closing the form saves the options back.
 */
#region Using Directives

using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Resources;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;
using System.Security;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Build.Tasks;
using Microsoft.Build.Utilities;
using EnvDTE;
using ObroVik.Projects.Common;

#endregion //Using Directives


namespace ObroVik.IE.Wizard
{
	/// <summary>
	/// All session state lives in the fields below. It is filled by pathBtn_Click, changed by the
	/// Prerequisites and Preferences dialogs, consumed by publishBtn_Click, and written out by
	/// PublishForm_FormClosing.
	/// </summary>
	public class PublishForm : Form
	{
		#region Private data

		/// <summary>
		/// Owner window for the installer open dialog and for the error boxes shown by the load and
		/// publish handlers.
		/// </summary>
		private IWin32Window window = null;
		private Project project = null;
		/// <summary>
		/// LCID from the installer's ProductLanguage property, or the installed UI culture's LCID
		/// when that property is 0. It names the Publish subfolder and selects the matching product
		/// and application entries in both XML files.
		/// </summary>
		private ushort language = 0;
		/// <summary>
		/// ProductVersion text. It stays empty until an installer has been read, and
		/// PublishForm_FormClosing uses that empty value to skip saving options.
		/// </summary>
		private string version = string.Empty;
		/// <summary>
		/// Codepage from the summary information stream, cut down to an unsigned 16-bit value.
		/// </summary>
		private ushort codepage = 0;
		/// <summary>
		/// Set only after MsiOpenDatabase succeeds. publishBtn_Click copies this file, and its file
		/// name becomes the installer entry in version_info.xml.
		/// </summary>
		private string databasePath = string.Empty;
		/// <summary>
		/// Text of the installer's Cancel push button, with ampersands and a leading {...} prefix
		/// removed. When it is empty, the bootstrapper's CancelButton resource is left out.
		/// </summary>
		private string cancelText = string.Empty;
		/// <summary>
		/// Stays true unless the loader manifest sets privileges to "user". It becomes the
		/// bootstrapper's Privileges resource.
		/// </summary>
		private bool elevation = true;
		/// <summary>
		/// Created in PublishForm_Load. It supplies the HashedKey string that Crypto uses to
		/// encrypt and decrypt the certificate password in the .publish file.
		/// </summary>
		private ResourceManager resources = null;
		/// <summary>
		/// Maps prerequisite product code to display name. Because the list is sorted,
		/// GetKeyList()[i] and GetValueList()[i] always refer to the same entry.
		/// </summary>
		private SortedList prerequisitesList = new SortedList();
		/// <summary>
		/// When true, prerequisites are downloaded from the vendor's site (HomeSite) and not copied
		/// next to setup.exe.
		/// </summary>
		private bool installFromVendor = false;
		/// <summary>
		/// Set from the .publish file or the Prerequisites dialog. When false, both
		/// GeneratePrerequisites and IsPrerequisitesNeeded skip the setup program.
		/// </summary>
		private bool createPrerequisites = false;
		/// <summary>
		/// A value type held in a field. Assignments like preferences.showInstallUI change the
		/// field in place, and no copy is involved.
		/// </summary>
		private struct PreferencesData
		{
			public bool showInstallUI;
			public bool showUninstallUI;
			public string webPage;
		}
		private PreferencesData preferences = new PreferencesData();
		/// <summary>
		/// Path of the project's primary output. Only its file name is used, to find the matching
		/// row in the installer's File table.
		/// </summary>
		private string primaryOutput = string.Empty;
		/// <summary>
		/// ComponentId of the component whose Component key equals the File key of the primary
		/// output. It stays empty when no row matches.
		/// </summary>
		private string componentId = string.Empty;
		/// <summary>
		/// Attribute on the &lt;files&gt; element that holds the installer's file name without its
		/// extension.
		/// </summary>
		private const string installerAttributeName = "msi";

		#endregion //Private data

		#region Controls

		private TextBox pathTbx;
		private GroupBox groupBox;
		private Button publishBtn;
		private Button closeBtn;
		private Button pathBtn;
		private Label pathLbl;
		private Label versionLbl;
		private Label langLbl;
		private TextBox productNameTbx;
		private Label productNameLbl;
		private TextBox versionTbx;
		private TextBox langTbx;
		private OpenFileDialog openFileDialog;
		private TextBox urlTbx;
		private Label urlLbl;
		private MaskedTextBox tbPassword;
		private Label label12;
		private Button btnNewPfx;
		private TextBox tbCertificate;
		private Button btnOpenPfx;
		private Label label11;
		private OpenFileDialog openPfxDialog;
		private SaveFileDialog savePfxDialog;
		private StatusStrip statusStrip;
		private ToolStripStatusLabel toolStripStatusLabel;
		private ToolStripProgressBar toolStripProgressBar;
		private Button prerequisitesBtn;
		private Button preferencesBtn;
		private Label projectCodeLbl;
		private TextBox productCodeTbx;
        private Button button1;
        private Label label1;
        private TextBox tbIcon;
        private OpenFileDialog openIconDialog;

		/// <summary>
		/// Designer container. Dispose releases it together with the form.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#endregion //Controls


		/// <summary>
		/// The project must be non-null and must have a FullName. Its folder becomes the start
		/// folder of all three open dialogs, and its name goes into the title.
		/// </summary>
		public PublishForm(Project project, IWin32Window window, string primaryOutput)
		{
			#region Required for Windows Form Designer support
			InitializeComponent();
			#endregion //Required for Windows Form Designer support

			#region Init data
			this.window = window;
			this.project = project;
			this.primaryOutput = primaryOutput;
            openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(this.project.FullName);
            openPfxDialog.InitialDirectory = System.IO.Path.GetDirectoryName(this.project.FullName);
            openIconDialog.InitialDirectory = System.IO.Path.GetDirectoryName(this.project.FullName);

			// Example: for a project named MyAddin the title becomes "Publish - MyAddin".
			this.Text = this.Text + " - " + this.project.Name;
			#endregion //Init GUI
		}

		#region Event handlers

		#region Main buttons

		private void closeBtn_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Does nothing unless the dialog returns OK. Every derived field is reset first, so
		/// nothing from a previously chosen installer is carried over if reading the new one fails
		/// partway.
		/// </summary>
		private void pathBtn_Click(object sender, EventArgs e)
		{
			if (openFileDialog.ShowDialog(window) == DialogResult.OK)
			{
				urlTbx.Text = string.Empty;
				langTbx.Text = string.Empty;
				versionTbx.Text = string.Empty;
				productNameTbx.Text = string.Empty;
				tbCertificate.Text = string.Empty;
				tbPassword.Text = string.Empty;
				toolStripStatusLabel.Text = String.Empty;
				version = string.Empty;
				// Defaults for a version with no saved entry: install UI shown, uninstall UI
				// hidden, no web page. ReadVersionInfo overwrites them when it finds a matching
				// entry.
				preferences.showInstallUI = true;
				preferences.showUninstallUI = false;
				preferences.webPage = string.Empty;
				cancelText = string.Empty;
				componentId = string.Empty;
                productCodeTbx.Text = string.Empty;
                tbIcon.Text = string.Empty;

				// This assignment raises TextChanged and so CheckState. The final button state is
				// settled by the later urlTbx and tbCertificate assignments, which also call
				// CheckState.
				pathTbx.Text = openFileDialog.FileName.Trim();
                if (File.Exists(pathTbx.Text))
                {
                    // Every handle starts at zero, and the outer finally closes only non-zero
                    // ones. A failure at any step therefore releases exactly what had been opened.
                    IntPtr database = IntPtr.Zero;
                    MsiError result = MsiError.NoError;
                    IntPtr propertyView = IntPtr.Zero;
                    IntPtr fileView = IntPtr.Zero;
					IntPtr record = IntPtr.Zero;
					IntPtr controlView = IntPtr.Zero;
					IntPtr summaryInformation = IntPtr.Zero;
					IntPtr componentView = IntPtr.Zero;

					StringBuilder buffer = null;
					string tmp = string.Empty;
					try
                    {
						int valueInt = 0;
						int bufferLegth = 0;
						uint recordLength = 0;
						VariantType variantType = VariantType.Empty;
						System.Runtime.InteropServices.ComTypes.FILETIME lastModifed = new System.Runtime.InteropServices.ComTypes.FILETIME();

						// The database is opened read-only. Every non-NoError result below is
						// turned into a Win32Exception carrying that code, which the catch shows
						// in a message box.
						result = MsiInterop.MsiOpenDatabase(pathTbx.Text, MsiDbPersistMode.ReadOnly, out database);
						if (result != MsiError.NoError)
							throw new Win32Exception((int)result);

						// Recorded only once the database has opened, so a file that fails to open
						// never becomes the publish source.
						databasePath = pathTbx.Text;

						result = MsiInterop.MsiGetSummaryInformation(database, null, 0, out summaryInformation);
						if (result != MsiError.NoError)
							throw new Win32Exception((int)result);

						valueInt = 0;
						variantType = VariantType.LPStr;
						// One 256-character buffer is reused for every string read. Before each
						// read its Length is reset to 0 and recordLength is set to its capacity as
						// the in/out size.
						buffer = new StringBuilder(256);
						buffer.Length = 0;
						bufferLegth = buffer.Capacity;
						result = MsiInterop.MsiSummaryInfoGetProperty(summaryInformation, 9, out variantType, out valueInt, out lastModifed, buffer, ref bufferLegth);
						if (result != MsiError.NoError)
							throw new Win32Exception((int)result);
						// The manifest is looked up in the project's Loader folder. A missing or
						// unreadable manifest leaves elevation true, because IsAdminPrivileges
						// returns true on any error.
						tmp = Path.Combine(Path.GetDirectoryName(project.FullName), "Loader");
						tmp = Path.Combine(tmp, "adxloader.dll.manifest");
						elevation = IsAdminPrivileges(tmp);

						valueInt = 0;
						variantType = VariantType.I2;
						// No string buffer is passed, since the codepage comes back as an integer
						// in valueInt.
						result = MsiInterop.MsiSummaryInfoGetProperty(summaryInformation, (uint)MsiCodePage.Codepage, out variantType, out valueInt, out lastModifed, null, ref bufferLegth);
						if (result != MsiError.NoError)
							throw new Win32Exception((int)result);
						codepage = (ushort)valueInt;
						
						// Each Property row's Name column decides which of the four product
						// properties, if any, it supplies. Other rows are skipped.
						result = MsiInterop.MsiDatabaseOpenView(database, "SELECT * FROM Property", out propertyView);
						if (result != MsiError.NoError)
							throw new Win32Exception((int)result);

						result = MsiInterop.MsiViewExecute(propertyView, IntPtr.Zero);
						if (result != MsiError.NoError)
							throw new Win32Exception((int)result);

						try
						{
							// The loop stops on the first fetch result other than NoError, which
							// includes the end of the rows.
							while (MsiInterop.MsiViewFetch(propertyView, ref record) == MsiError.NoError)
							{
								buffer.Length = 0;
								recordLength = (uint)buffer.Capacity;
								result =  MsiInterop.MsiRecordGetString(record, (uint)MsiPropertyType.Name, buffer, ref recordLength);
								if (result != MsiError.NoError)
									throw new Win32Exception((int)result);
								if (Utilities.CompareOBDELIXStrings( buffer.ToString(), "ProductName"))
								{
									buffer.Length = 0;
									recordLength = (uint)buffer.Capacity;
									result = MsiInterop.MsiRecordGetString(record, (uint)MsiPropertyType.Value, buffer, ref recordLength);
									if (result != MsiError.NoError)
										throw new Win32Exception((int)result);
									productNameTbx.Text = buffer.ToString();
								}
								else if (Utilities.CompareOBDELIXStrings( buffer.ToString(), "ProductCode"))
								{
									buffer.Length = 0;
									recordLength = (uint)buffer.Capacity;
									result = MsiInterop.MsiRecordGetString(record, (uint)MsiPropertyType.Value, buffer, ref recordLength);
									if (result != MsiError.NoError)
										throw new Win32Exception((int)result);
									productCodeTbx.Text = buffer.ToString();
								}
								else if (Utilities.CompareOBDELIXStrings(buffer.ToString(), "ProductVersion"))
								{
									buffer.Length = 0;
									recordLength = (uint)buffer.Capacity;
									result = MsiInterop.MsiRecordGetString(record, (uint)MsiPropertyType.Value, buffer, ref recordLength);
									if (result != MsiError.NoError)
										throw new Win32Exception((int)result);
									versionTbx.Text = buffer.ToString();
									version = versionTbx.Text;
								}
								else if (Utilities.CompareOBDELIXStrings(buffer.ToString(), "ProductLanguage"))
								{
									// Read as an integer, not a string. Example: 1033 gives "1033
									// - English (United States)". A value of 0 falls back to the
									// installed UI culture.
									language = (ushort)MsiInterop.MsiRecordGetInteger(record, (uint)MsiPropertyType.Value);
									if (language > 0)
									{
										langTbx.Text = language.ToString() + " - " + CultureInfo.GetCultureInfo(language).EnglishName;
									}
									else
									{
										language = (ushort)CultureInfo.InstalledUICulture.LCID;
										langTbx.Text = language.ToString() + " - " + CultureInfo.InstalledUICulture.EnglishName;
									}
								}
								// The record is closed and zeroed after each row, so the finally
								// below only closes a record left open by an exception or a break.
								MsiInterop.MsiCloseHandle(record);
								record = IntPtr.Zero;
							}
						}
						finally
						{
							if (record != IntPtr.Zero)	MsiInterop.MsiCloseHandle(record);
						}

						// Only push-button controls are scanned. The first one whose column 2 has
						// "Cancel" at position 0 and a non-empty text supplies cancelText.
						result = MsiInterop.MsiDatabaseOpenView(database, "SELECT * FROM Control WHERE Type='PushButton'", out controlView);
						if (result != MsiError.NoError)
							throw new Win32Exception((int)result);

						result = MsiInterop.MsiViewExecute(controlView, IntPtr.Zero);
						if (result != MsiError.NoError)
							throw new Win32Exception((int)result);

						try
						{
							while (MsiInterop.MsiViewFetch(controlView, ref record) == MsiError.NoError)
							{
								buffer.Length = 0;
								recordLength = (uint)buffer.Capacity;
								result = MsiInterop.MsiRecordGetString(record, 2, buffer, ref recordLength);
								if (result != MsiError.NoError)
									throw new Win32Exception((int)result);
								if (Utilities.IndexOfOBDELIXString(buffer.ToString(), "Cancel")==0)
								{
									buffer.Length = 0;
									recordLength = (uint)buffer.Capacity;
									result = MsiInterop.MsiRecordGetString(record, (uint)MsiControlType.Text, buffer, ref recordLength);
									if (result != MsiError.NoError)
										throw new Win32Exception((int)result);
									tmp = buffer.ToString();
									if (!string.IsNullOrEmpty(tmp))
									{
										// Example: "{\Font}&Cancel" loses the ampersand to become
										// "{\Font}Cancel". The last '}' is at index 6, so
										// Remove(0, 7) leaves "Cancel".
										tmp = tmp.Replace("&", string.Empty);
										if (tmp.StartsWith("{", true, CultureInfo.InvariantCulture))
										{
											int idx = tmp.LastIndexOf('}');
											tmp = tmp.Remove(0, idx + 1);
										}
										cancelText = tmp;
										// break leaves the current record open. The finally closes
										// it.
										break;
									}
								}
								MsiInterop.MsiCloseHandle(record);
								record = IntPtr.Zero;
							}
						}
						finally
						{
							if (record != IntPtr.Zero)	MsiInterop.MsiCloseHandle(record);
						}

						// If no File row matches the primary output, fileId stays empty and the
						// component search compares against an empty string.
						string fileId = string.Empty;
						result = MsiInterop.MsiDatabaseOpenView(database, "SELECT * FROM File", out fileView);
						if (result != MsiError.NoError)
							throw new Win32Exception((int)result);

						result = MsiInterop.MsiViewExecute(fileView, IntPtr.Zero);
						if (result != MsiError.NoError)
							throw new Win32Exception((int)result);

						try
						{
							string primaryFileName = Path.GetFileName(this.primaryOutput);
							while (MsiInterop.MsiViewFetch(fileView, ref record) == MsiError.NoError)
							{
								buffer.Length = 0;
								recordLength = (uint)buffer.Capacity;
								result = MsiInterop.MsiRecordGetString(record, 3, buffer, ref recordLength);
								if (result != MsiError.NoError)
									throw new Win32Exception((int)result);
								// Column 3 is matched by its ending, ignoring case under the
								// installed UI culture. With no break, the last matching row's
								// column 2 wins.
								if (buffer.ToString().EndsWith(primaryFileName, true, CultureInfo.InstalledUICulture))
								{
									buffer.Length = 0;
									recordLength = (uint)buffer.Capacity;
									result = MsiInterop.MsiRecordGetString(record, 2, buffer, ref recordLength);
									if (result != MsiError.NoError)
										throw new Win32Exception((int)result);
									fileId = buffer.ToString();
								}
								MsiInterop.MsiCloseHandle(record);
								record = IntPtr.Zero;
							}
						}
						finally
						{
							if (record != IntPtr.Zero)	MsiInterop.MsiCloseHandle(record);
						}

						// The component is found by comparing each row's Component column with
						// fileId. The first match does not stop the loop, so a later match would
						// replace it.
						result = MsiInterop.MsiDatabaseOpenView(database, "SELECT * FROM Component", out componentView);
						if (result != MsiError.NoError)
							throw new Win32Exception((int)result);
						result = MsiInterop.MsiViewExecute(componentView, IntPtr.Zero);
						if (result != MsiError.NoError)
							throw new Win32Exception((int)result);
						try
						{
							while (MsiInterop.MsiViewFetch(componentView, ref record) == MsiError.NoError)
							{
								buffer.Length = 0;
								recordLength = (uint)buffer.Capacity;
								result = MsiInterop.MsiRecordGetString(record, (uint)MsiComponentInfo.Component, buffer, ref recordLength);
								if (result != MsiError.NoError)
									throw new Win32Exception((int)result);
								if (Utilities.CompareOBDELIXStrings(buffer.ToString(), fileId))
								{
									buffer.Length = 0;
									recordLength = (uint)buffer.Capacity;
									result = MsiInterop.MsiRecordGetString(record, (uint)MsiComponentInfo.ComponentId, buffer, ref recordLength);
									if (result != MsiError.NoError)
										throw new Win32Exception((int)result);
									componentId = buffer.ToString();
								}
								MsiInterop.MsiCloseHandle(record);
								record = IntPtr.Zero;
							}
						}
						finally
						{
							if (record != IntPtr.Zero)	MsiInterop.MsiCloseHandle(record);
						}

						string url = "http://localhost/" + project.Name.ToLowerInvariant() + "/";
						string publishDir = Path.Combine(Path.GetDirectoryName(project.FullName), "Publish");
						string versionInfoPath = Path.Combine(publishDir, "version_info.xml");
						// ReadVersionInfo sets the URL only for a stored entry with the same
						// language and version. Otherwise the URL box stays empty, as cleared
						// above.
						if (File.Exists(versionInfoPath))
						{
							ReadVersionInfo(versionInfoPath);
						}
						else
						{
							urlTbx.Text = url;	
						}

						string projectPath = System.IO.Path.GetDirectoryName(project.FileName);
						// Options come from <project name>.publish beside the project file, and
						// they can fill the certificate, password, icon and prerequisite settings.
						LoadPublishOptions(Path.Combine(projectPath, project.Name + ".publish"));
						// Example: language 1033 and version 1.0.0 show ".\Publish\1033\1.0.0",
						// the folder publishBtn_Click will write.
						toolStripStatusLabel.Text = "Publish Directory: .\\Publish\\" + language.ToString() + "\\" + version;
					}
                    catch (Exception ex)
                    {
						// Fields read before the failure keep their values. databasePath may still
						// name the file if the failure came after the open.
						MessageBox.Show(window, ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
                    finally
                    {
						// Views are closed before their handles. Summary information and the
						// database go last, after everything opened from them.
						if (componentView != IntPtr.Zero) 
						{
							MsiInterop.MsiViewClose(componentView);
							MsiInterop.MsiCloseHandle(componentView);
						}
						if (fileView != IntPtr.Zero)
						{
							MsiInterop.MsiViewClose(fileView);
							MsiInterop.MsiCloseHandle(fileView);
						}
						if (controlView != IntPtr.Zero)
						{
							MsiInterop.MsiViewClose(controlView);
							MsiInterop.MsiCloseHandle(controlView);
						}
						if (propertyView != IntPtr.Zero)
						{
							MsiInterop.MsiViewClose(propertyView);
							MsiInterop.MsiCloseHandle(propertyView);
						}
						if (summaryInformation != IntPtr.Zero) MsiInterop.MsiCloseHandle(summaryInformation);
						if (database != IntPtr.Zero) MsiInterop.MsiCloseHandle(database);						
					}
                }
                else
                    MessageBox.Show(this, "The file doesn't exist.", "Add-in Express", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
		}

		/// <summary>
		/// Relies on language, version, databasePath, cancelText and componentId having been filled
		/// by pathBtn_Click. Each of the four progress steps adds 1, against a maximum of 4 set in
		/// the designer.
		/// </summary>
		private void publishBtn_Click(object sender, EventArgs e)
		{
			try
			{
				toolStripProgressBar.Value = 0;
				toolStripProgressBar.Visible = true;
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				ArrayList exceptionalFiles;
				string url = urlTbx.Text.Trim();
				url = url.Replace("\\", "/");
				if (!url.EndsWith("/", true, CultureInfo.InvariantCulture))
					url += "/";
				if (!url.StartsWith("http://", true, CultureInfo.InvariantCulture) && !url.StartsWith("https://", true, CultureInfo.InvariantCulture))
					url = "http://" + url;
				this.urlTbx.Text = url;

				// version_info.xml is updated in place when it exists and created otherwise. Both
				// paths also create the Publish folder if needed.
				string publishDir = Path.Combine(Path.GetDirectoryName(project.FullName), "Publish");
				string versionInfoPath = Path.Combine(publishDir, "version_info.xml");
				if (File.Exists(versionInfoPath))
				{
					exceptionalFiles = UpdateVersionInfo(versionInfoPath);
				}
				else
				{
					exceptionalFiles = CreateVersionInfo(versionInfoPath);
				}
				toolStripProgressBar.Value += 1;

				// The language folder is kept, but an existing version folder is deleted whole.
				// Republishing the same version therefore starts from an empty folder while other
				// versions remain.
				string langDir = Path.Combine(publishDir, language.ToString());
				string verDir = Path.Combine(langDir, version);
				if (!Directory.Exists(langDir))
					Directory.CreateDirectory(langDir);
				if (Directory.Exists(verDir))
					Directory.Delete(verDir, true);
				if (!Directory.Exists(verDir))
					Directory.CreateDirectory(verDir);
				// Example: Publish\1033\1.0.0\Setup.msi. The MSI copy overwrites any file of that
				// name.
				string toPath = Path.GetFullPath(Path.Combine(verDir, Path.GetFileName(this.databasePath)));
				string path = Path.GetDirectoryName(toPath);
				if (!Directory.Exists(path))
					Directory.CreateDirectory(path);
				File.Copy(this.databasePath, toPath, true);

				// Lowercased project name plus ".exe", for example "myaddin.exe". It is the
				// rebuilt bootstrapper's file name and the application file named to the
				// prerequisites generator.
				string exeFileName = this.project.Name.ToLowerInvariant() + ".exe";
				string prerequisitesPath = Path.Combine(verDir, "prerequisites");

				// Only when the setup program is enabled: the prerequisites folder is recreated
				// empty and the URLs are built for the generator.
				if (IsPrerequisitesNeeded())
				{
					if (Directory.Exists(prerequisitesPath))
						Directory.Delete(prerequisitesPath, true);
					Directory.CreateDirectory(prerequisitesPath);
					string applicationUrl = urlTbx.Text.Trim();
					if (applicationUrl.EndsWith("/", true, CultureInfo.InvariantCulture))
						applicationUrl = applicationUrl.Remove(applicationUrl.Length - 1, 1);
					applicationUrl = applicationUrl + "/" + language.ToString() + "/" + version;
					string componentsUrl = applicationUrl + "/prerequisites";
					// The culture name comes from the LCID, for example 1033 gives "en-US".
					// GeneratePrerequisites shows its own errors and returns, so publishing
					// carries on after a failed generation.
					GeneratePrerequisites(prerequisitesPath, exeFileName, applicationUrl, componentsUrl, CultureInfo.GetCultureInfo(language).Name);
				}
				toolStripProgressBar.Value += 1;

				// The generated setup.exe is moved up beside the installer. If there is no
				// setup.exe, nothing moves and the signing steps skip it.
				path = Path.Combine(prerequisitesPath, "setup.exe");
				if (File.Exists(path))
					File.Move(path, Path.Combine(verDir, "setup.exe"));
				
				// Scratch folder for the extracted tools, a new subfolder of the user's Documents
				// named after the project, so that no folder of the user's is taken. It is removed
				// again in the finally below, even when a step fails.
				string scratchDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				// The Documents folder itself is only created if it is missing. It is never
				// deleted, only the random subfolder below it.
				if (!Directory.Exists(scratchDir))
					Directory.CreateDirectory(scratchDir);
				// Example: "myaddin." followed by a random name such as "k3j2x1qa.e4w". A clash
				// with an existing folder is unlikely, but one would be removed just below.
				scratchDir = Path.Combine(scratchDir, project.Name.ToLowerInvariant() + "." + Path.GetRandomFileName());
				if (Directory.Exists(scratchDir))
					Directory.Delete(scratchDir, true);
				if (!Directory.Exists(scratchDir))
					Directory.CreateDirectory(scratchDir);
				try
				{
					// Each tool is written from a resource set embedded in this assembly: the
					// first argument names the set and the second names the byte-array entry.
					path = Path.Combine(scratchDir, "bootstrapper.exe");
					ExtractResource("ObroVik.IE.Wizard.Publish.bootstrapperexe", "bootstrapper", path);
					path = Path.Combine(scratchDir, "ilasm.exe");
					ExtractResource("ObroVik.IE.Wizard.Publish.ilasmexe", "ilasm", path);
					path = Path.Combine(scratchDir, "ilasm.exe.config");
					ExtractResource("ObroVik.IE.Wizard.Publish.ilasmexeconfig", "ilasmconfig", path);
					path = Path.Combine(scratchDir, "fusion.dll");
					ExtractResource("ObroVik.IE.Wizard.Publish.fusiondll", "fusion", path);
					path = Path.Combine(scratchDir, "ildasm.exe");
					ExtractResource("ObroVik.IE.Wizard.Publish.ildasmexe", "ildasm", path);
					path = Path.Combine(scratchDir, "ildasm.exe.config");
					ExtractResource("ObroVik.IE.Wizard.Publish.ildasmexeconfig", "ildasmconfig", path);
					path = Path.Combine(scratchDir, "signtool.exe");
					ExtractResource("ObroVik.IE.Wizard.Publish.signtool", "signtool", path);

					// Order matters here. ildasm writes bootstrapper.il and the resources file
					// that UpdateBootstraperResources edits, and ilasm then rebuilds the launcher
					// from both. The bare file names resolve in scratchDir because ProcessFile uses
					// the tool's own folder as working directory.
					path = Path.Combine(scratchDir, "ildasm.exe");
					ProcessFile(path, "bootstrapper.exe /all /unicode /output:bootstrapper.il /nobar");

					UpdateBootstraperResources(scratchDir);

					path = Path.Combine(scratchDir, "ilasm.exe");
					ProcessFile(path, "bootstrapper.il /exe /nologo /quiet /output:\"" + exeFileName + "\"");

					// ilasm wrote the rebuilt executable into the scratch folder. It is copied
					// into the version folder before signing, so a signing failure still leaves an
					// unsigned copy there.
					path = Path.Combine(scratchDir, exeFileName);
					string destPath = Path.Combine(verDir, exeFileName);
					File.Copy(path, destPath, true);
					// With an empty password the PFX is loaded without one. A wrong password or
					// unreadable file throws into the outer catch.
					X509Certificate2 cert = null;
					string password = tbPassword.Text.Trim();
					string certPath = tbCertificate.Text.Trim();
					if (string.IsNullOrEmpty(password))
						cert = new X509Certificate2(certPath);
					else
						cert = new X509Certificate2(certPath, password);
					toolStripProgressBar.Value += 1;
					// ValidateCertificate throws instead of returning false. A certificate that
					// cannot sign, or has no private key, aborts before any file is signed.
					if (ValidateCertificate(cert, certPath))
					{
						path = Path.Combine(scratchDir, "signtool.exe");
						
						// The executable is always signed. setup.exe and the MSI copy are signed
						// only if they exist in the version folder, and any signtool failure
						// throws through ProcessFile.
						if (string.IsNullOrEmpty(password))
						{
							ProcessFile(path, "sign /f \"" + certPath + "\" \"" + destPath + "\"");
							destPath = Path.Combine(verDir, "setup.exe");
							if (File.Exists(destPath))
								ProcessFile(path, "sign /f \"" + certPath + "\" \"" + destPath + "\"");
							destPath = Path.Combine(verDir, Path.GetFileName(databasePath));
							if (File.Exists(destPath))
								ProcessFile(path, "sign /f \"" + certPath + "\" \"" + destPath + "\"");
						}
						else
						{
							// The password is passed through QuoteArgument, so spaces, quotes and
							// backslashes in it reach signtool as one argument.
							ProcessFile(path, "sign /f \"" + certPath + "\" /p " + QuoteArgument(password) + " \"" + destPath + "\"");
							destPath = Path.Combine(verDir, "setup.exe");
							if (File.Exists(destPath))
								ProcessFile(path, "sign /f \"" + certPath + "\" /p " + QuoteArgument(password) + " \"" + destPath + "\"");
							destPath = Path.Combine(verDir, Path.GetFileName(databasePath));
							if (File.Exists(destPath))
								ProcessFile(path, "sign /f \"" + certPath + "\" /p " + QuoteArgument(password) + " \"" + destPath + "\"");
						}
					}
					toolStripProgressBar.Value += 1;
					this.Cursor = System.Windows.Forms.Cursors.Default;
					// The success message appears before the finally deletes the scratch folder.
					MessageBox.Show(this, "The project has just been published successfuly.", "Add-in Express", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				finally
				{
					if (Directory.Exists(scratchDir)) Directory.Delete(scratchDir, true);
				}
			}
			catch (Exception ex)
			{
				// Files already written to the Publish folder stay where they are when a later
				// step fails.
				MessageBox.Show(window, ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Runs on success and failure alike, so the progress bar is hidden and the cursor
				// restored either way.
				toolStripProgressBar.Visible = false;
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// Wraps a value in quotes so the Windows command-line parser gives back the same text.
		/// Backslashes count as literal except when they come before a quote. Example: a"b\ becomes
		/// "a\"b\\".
		/// </summary>
		private static string QuoteArgument(string value)
		{
			StringBuilder quoted = new StringBuilder("\"");
			// Counts the run of backslashes not yet written. How many get written depends on the
			// character that follows the run.
			int backslashes = 0;
			foreach (char c in value)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				// Before a quote the run is doubled, plus one more backslash that escapes the
				// quote itself.
				if (c == '"')
					quoted.Append('\\', backslashes * 2 + 1);
				else
					quoted.Append('\\', backslashes);
				backslashes = 0;
				quoted.Append(c);
			}
			// A run at the end is doubled, so the closing quote added next is not read as escaped.
			quoted.Append('\\', backslashes * 2);
			quoted.Append('"');
			return quoted.ToString();
		}

		#endregion //Main buttons

		#region Xml

		/// <summary>
		/// Writes a new version_info.xml holding one application, product and version entry. It
		/// returns a list holding the lowercased installer file name.
		/// </summary>
		private ArrayList CreateVersionInfo(string versionInfoPath)
		{
			XmlTextWriter xmlTextWriter = null;
			ArrayList exceptionalFiles = new ArrayList();
			try
			{
				string path = Path.GetDirectoryName(versionInfoPath);
				// Creates the Publish folder when missing. This happens before publishBtn_Click
				// creates the language folder inside it.
				if(!Directory.Exists(path))
					Directory.CreateDirectory(path);
				xmlTextWriter = new XmlTextWriter(versionInfoPath, System.Text.Encoding.UTF8);
				xmlTextWriter.Formatting = Formatting.Indented;
				xmlTextWriter.WriteStartDocument();
				xmlTextWriter.WriteStartElement("application");
				xmlTextWriter.WriteAttributeString("name", project.Name.ToLowerInvariant());
				xmlTextWriter.WriteStartElement("product");
				xmlTextWriter.WriteAttributeString("language", language.ToString());
				xmlTextWriter.WriteStartElement("version");
				xmlTextWriter.WriteAttributeString("name", version) ;
				xmlTextWriter.WriteAttributeString("installationUrl", urlTbx.Text.Trim());
				xmlTextWriter.WriteAttributeString("productCode", productCodeTbx.Text);
				// The update type goes by precedence: a web page wins, then a generated setup
				// program, then a direct link to the installer.
				if (!string.IsNullOrEmpty(preferences.webPage))
					xmlTextWriter.WriteAttributeString("updateType", "webPage");
				else if (IsPrerequisitesNeeded())
					xmlTextWriter.WriteAttributeString("updateType", "bootstrapper");
				else 
					xmlTextWriter.WriteAttributeString("updateType", "directLink");
				xmlTextWriter.WriteStartElement("files");
				// Example: for C:\out\Setup.MSI the attribute is "Setup" and the file element
				// holds "setup.msi".
				xmlTextWriter.WriteAttributeString(installerAttributeName, Path.GetFileNameWithoutExtension(databasePath));
				
				string fileName = Path.GetFileName(databasePath).ToLowerInvariant();
				exceptionalFiles.Add(fileName);
				xmlTextWriter.WriteElementString("file", fileName);

				xmlTextWriter.WriteEndElement();
				xmlTextWriter.WriteStartElement("preferences");
				xmlTextWriter.WriteElementString("showInstallUI", (preferences.showInstallUI ? "true" : "false"));
				xmlTextWriter.WriteElementString("showUninstallUI", (preferences.showUninstallUI ? "true" : "false"));
				xmlTextWriter.WriteElementString("webPage", preferences.webPage.Trim());
				xmlTextWriter.WriteEndElement();
				xmlTextWriter.WriteEndElement();
				xmlTextWriter.WriteEndElement();
				xmlTextWriter.WriteEndElement();
			}
			finally
			{
				// The writer is flushed and closed even after an exception, so a failure leaves a
				// partly written file behind.
				if (xmlTextWriter != null) 
				{
					xmlTextWriter.Flush();
					xmlTextWriter.Close();
				}
			}
			return exceptionalFiles;
		}

		/// <summary>
		/// Forward-only read of version_info.xml. The first product with the current language is
		/// searched for a version with the current name, which supplies the URL and preferences.
		/// </summary>
		private void ReadVersionInfo(string versionInfoPath)
		{
			int lang;
			string attrValue;
			XmlReader xmlReader = null;
			XmlTextReader xmlTextReader = null;

			try
			{
				xmlTextReader = new XmlTextReader(versionInfoPath);
				// With no resolver, no external DTDs or entities are fetched while reading.
				xmlTextReader.XmlResolver = null;
				xmlTextReader.MoveToContent(); 
				// Throws if the root element is not <application>. pathBtn_Click's catch then
				// reports the error.
				xmlTextReader.ReadStartElement("application");
				while (xmlTextReader.ReadToFollowing("product"))
				{
					attrValue = xmlTextReader.GetAttribute("language");
					if (!string.IsNullOrEmpty(attrValue))
					{
						// A language attribute that is not numeric throws a FormatException here.
						lang = Convert.ToInt32(attrValue);
						if(lang == language)
						{
							// Reads the product's first version child, then each later sibling
							// version, until one's name matches.
							if (xmlTextReader.ReadToDescendant("version"))
							{
								do 
								{
									attrValue = xmlTextReader.GetAttribute("name");
									if(Utilities.CompareOBDELIXStrings(attrValue, version))
									{
										attrValue = xmlTextReader.GetAttribute("installationUrl");
										if(string.IsNullOrEmpty(attrValue))
											urlTbx.Text = string.Empty;
										else
											urlTbx.Text = attrValue;

										// Searches only inside the matched version. The subtree
										// reader keeps the loop from running past the closing
										// preferences tag.
										if (xmlTextReader.ReadToDescendant("preferences"))
										{
											try
											{
												xmlReader = xmlTextReader.ReadSubtree();
												do
												{
													if (xmlReader.NodeType == XmlNodeType.Element)
													{
														if (Utilities.CompareOBDELIXStrings(xmlReader.Name, "showInstallUI"))
														{
															if (xmlReader.Read())
															{
																// Only a text value that CompareOBDELIXStrings
																// matches with "true" gives true. Any other value,
																// including an empty element, gives false.
																preferences.showInstallUI = (Utilities.CompareOBDELIXStrings(xmlReader.Value, "true")) ? true : false;
															}
														}
														else if (Utilities.CompareOBDELIXStrings(xmlReader.Name, "showUninstallUI"))
														{
															if (xmlReader.Read())
															{
																preferences.showUninstallUI = (Utilities.CompareOBDELIXStrings(xmlReader.Value, "true")) ? true : false;
															}
														}
														else if (Utilities.CompareOBDELIXStrings(xmlReader.Name, "webPage"))
														{
															if (xmlReader.Read())
															{
																// An empty element is followed by whitespace, which
																// is no page.
																preferences.webPage = (xmlReader.Value == null) ? string.Empty : xmlReader.Value.Trim();
															}
														}
													}
												}
												while(xmlReader.Read());
											}
											finally
											{
												if(xmlReader != null)
												xmlReader.Close();
											}
										}
										// The first matching version ends the version loop.
										break;
									}
								}
								while(xmlTextReader.ReadToNextSibling("version"));
							}
							// The first product with a matching language ends the search, even
							// when it has no matching version.
							break;
						}
					}
				}				
			}
			finally
			{
				if (xmlTextReader != null)
					xmlTextReader.Close();
			}
		}

		/// <summary>
		/// Rewrites version_info.xml with the current version's entry. Any entry with the same
		/// language and version is removed, and a fresh one is appended at the end of its product.
		/// </summary>
		private ArrayList UpdateVersionInfo(string versionInfoPath)
		{
			XmlTextReader xmlTextReader = null;
			XmlTextWriter xmlTextWriter = null;
			ArrayList exceptionalFiles = new ArrayList();

			try
			{
				XmlDocument doc = new XmlDocument();
				try
				{
					xmlTextReader = new XmlTextReader(versionInfoPath);
					xmlTextReader.XmlResolver = null;
					doc.Load(xmlTextReader);
				}
				finally
				{
					if (xmlTextReader != null)
						xmlTextReader.Close();
				}

				// Changes are made and saved only when exactly one application element exists.
				// Otherwise the file is left untouched and the returned list is empty.
				XmlNodeList nodes = doc.GetElementsByTagName("application");
				if (nodes != null)
				{
					if (nodes.Count == 1)
					{
						int lang;
						string attrValue;
						XmlAttribute attr;
						XmlNode node;
						XmlNode appNode = null;
						XmlNode foundProductNode = null;

						XmlNode rootNode = nodes[0];

						attr = rootNode.Attributes["name"];
						if (attr != null)
							attr.Value = project.Name.ToLowerInvariant();

						if (rootNode.HasChildNodes)
						{
							node = rootNode.FirstChild;
							while (node != null)
							{
								try
								{
									attr = node.Attributes["language"];
									if (attr != null)
									{
										attrValue = attr.Value;
										if (!string.IsNullOrEmpty(attrValue))
										{
											lang = Convert.ToInt32(attrValue);
											if (lang == language)
											{
												foundProductNode = node;
												break;
											}
										}
									}
								}
								finally
								{
									// The advance in finally also runs on break. That does no
									// harm, because the match is already held in foundProductNode.
									node = node.NextSibling;
								}
							}
						}

						if (foundProductNode != null)
						{
							if (foundProductNode.HasChildNodes)
							{
								node = foundProductNode.FirstChild;
								while (node != null)
								{
									try
									{
										attr = node.Attributes["name"];
										if (attr != null)
										{
											if (Utilities.CompareOBDELIXStrings(attr.Value, version))
											{
												appNode = node;
												break;
											}
										}
									}
									finally
									{
										node = node.NextSibling;
									}
								}

								if (appNode != null)
								{
									// Removing the old entry means republishing a version replaces
									// its record rather than adding a second one.
									foundProductNode.RemoveChild(appNode);
									appNode = null;
								}
							}
						}
						else
						{
							// The first publish for a language adds a new product element for that
							// LCID under the root.
							foundProductNode = doc.CreateElement("product");
							attr = doc.CreateAttribute("language");
							attr.Value = language.ToString();
							foundProductNode.Attributes.Append(attr);
							rootNode.AppendChild(foundProductNode);
						}

						if (foundProductNode != null)
						{
							appNode = doc.CreateElement("version");
							attr = doc.CreateAttribute("name");
							attr.Value = version;
							appNode.Attributes.Append(attr);
							attr = doc.CreateAttribute("installationUrl");
							attr.Value = urlTbx.Text.Trim();
							appNode.Attributes.Append(attr);
							attr = doc.CreateAttribute("productCode");
							attr.Value = productCodeTbx.Text.Trim();
							appNode.Attributes.Append(attr);
							attr = doc.CreateAttribute("updateType");
							if (!string.IsNullOrEmpty(preferences.webPage))
								attr.Value = "webPage";
							else if (IsPrerequisitesNeeded())
								attr.Value = "bootstrapper";
							else 
								attr.Value = "directLink";
							appNode.Attributes.Append(attr);													
							foundProductNode.AppendChild(appNode);

							// The new version element gets the same files and preferences children
							// that CreateVersionInfo writes, built here as DOM nodes.
							XmlElement filesNode = doc.CreateElement("files");
							attr = doc.CreateAttribute(installerAttributeName);
							attr.Value = Path.GetFileNameWithoutExtension(databasePath);
							filesNode.Attributes.Append(attr);
							appNode.AppendChild(filesNode);

							XmlElement innNode;

							string fileName = Path.GetFileName(databasePath).ToLowerInvariant();
							innNode = doc.CreateElement("file");
							innNode.AppendChild(doc.CreateTextNode(fileName));
							filesNode.AppendChild(innNode);
							exceptionalFiles.Add(fileName);

							XmlElement preferencesNode = doc.CreateElement("preferences");
							appNode.AppendChild(preferencesNode);	
						
							innNode = doc.CreateElement("showInstallUI");
							innNode.AppendChild(doc.CreateTextNode((preferences.showInstallUI ? "true" : "false")));
							preferencesNode.AppendChild(innNode);

							innNode = doc.CreateElement("showUninstallUI");
							innNode.AppendChild(doc.CreateTextNode((preferences.showUninstallUI ? "true" : "false")));
							preferencesNode.AppendChild(innNode);
						
							innNode = doc.CreateElement("webPage");
							innNode.AppendChild(doc.CreateTextNode(preferences.webPage.Trim()));
							preferencesNode.AppendChild(innNode);																	
						}

						// The whole document is written back over the file it was loaded from.
						try
						{
							xmlTextWriter = new XmlTextWriter(versionInfoPath, System.Text.Encoding.UTF8);
							xmlTextWriter.Formatting = Formatting.Indented;
							doc.WriteTo(xmlTextWriter);
							xmlTextWriter.Flush();
						}
						finally
						{
							if (xmlTextWriter != null)
								xmlTextWriter.Close();
						}
					}
				}
			}
			finally
			{
				if (xmlTextReader != null)
					xmlTextReader.Close();
			}
			return exceptionalFiles;
		}

		#endregion Xml

		private void pathTbx_TextChanged(object sender, EventArgs e)
		{
			CheckState();
		}

		private void urlTbx_TextChanged(object sender, EventArgs e)
		{
			CheckState();
		}

		/// <summary>
		/// Publish, Prerequisites and Preferences are enabled together, and only when all six boxes
		/// are non-empty. Only the installer path, URL and certificate TextChanged handlers call
		/// this.
		/// </summary>
		private void CheckState()
		{
			if(!string.IsNullOrEmpty(pathTbx.Text) &&
				!string.IsNullOrEmpty(urlTbx.Text) &&
				!string.IsNullOrEmpty(langTbx.Text) &&
				!string.IsNullOrEmpty(versionTbx.Text) &&
				!string.IsNullOrEmpty(productNameTbx.Text) &&
				!string.IsNullOrEmpty(tbCertificate.Text)
                )
			{
				publishBtn.Enabled = true;
				prerequisitesBtn.Enabled = true;
				preferencesBtn.Enabled = true;
			}
			else
			{
				publishBtn.Enabled = false;
				prerequisitesBtn.Enabled = false;
				preferencesBtn.Enabled = false;
			}
		}

		/// <summary>
		/// Writes one byte-array resource to a file, replacing any existing file of that name.
		/// </summary>
		private void ExtractResource(string resource, string name, string fileName)
		{
			FileStream stream = null;
			ResourceManager resourceManager = new ResourceManager(resource, this.GetType().Assembly);
			byte[] array  = (byte[])resourceManager.GetObject(name);
			try
			{
				stream = new FileStream(fileName, FileMode.Create); 
				stream.Write(array, 0, array.Length);
			}
			finally
			{
				if(stream != null) 
					stream.Close();
			}
		}

		/// <summary>
		/// Runs a tool hidden with its own folder as working directory, so bare file names in the
		/// arguments resolve there. A non-zero exit code throws the tool's error text.
		/// </summary>
		private void ProcessFile(string exeFile, string commandLine)
		{
			System.Diagnostics.Process processInfo = null;
			try
			{
				processInfo = new System.Diagnostics.Process();
				processInfo.StartInfo.FileName = exeFile;
				processInfo.StartInfo.UseShellExecute = false;
				processInfo.StartInfo.WorkingDirectory = Path.GetDirectoryName(exeFile);
				processInfo.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				processInfo.StartInfo.Arguments = commandLine;
				processInfo.StartInfo.CreateNoWindow = true;
				// Only standard error is redirected. Standard output is not captured.
				processInfo.StartInfo.RedirectStandardError = true;
				processInfo.Start();
				// The error text is read before waiting, so a tool that writes much of it does not
				// block on a full pipe.
				string error = processInfo.StandardError.ReadToEnd();
				processInfo.WaitForExit();
				if (processInfo.ExitCode != 0)
					throw new InvalidOperationException(error);
			}
			finally
			{
				if (processInfo != null)
				{
					processInfo.Close();
					processInfo.Dispose();
				}
			}
		}

		/// <summary>
		/// Never returns false. Either the certificate can sign and holds a private key, or an
		/// exception names the offending certificate path.
		/// </summary>
		private bool ValidateCertificate(X509Certificate2 cert, string hashOrPath)
		{
			if (!Certificate.CanSignWith(cert))
				throw new ApplicationException(string.Format("This certificate cannot be used for signing - '{0}'", hashOrPath));

			if (!Certificate.HasPrivateKey(cert))
				throw new ApplicationException(string.Format("This certificate does not contain a private key - '{0}'", hashOrPath));

			return true;
		}

		private void btnOpenPfx_Click(object sender, EventArgs e)
		{
			if(openPfxDialog.ShowDialog(this) == DialogResult.OK)
			{
				tbCertificate.Text = openPfxDialog.FileName;
			}
		}

		/// <summary>
		/// Creates a new self-signed code-signing certificate, saves it as a PFX at the chosen path
		/// and selects it. Errors are shown and leave the certificate box unchanged.
		/// </summary>
		private void btnNewPfx_Click(object sender, EventArgs e)
		{
			if(savePfxDialog.ShowDialog(this) == DialogResult.OK)
			{
				FileStream fs = null;
				try
				{
					CspParameters cspParams = new CspParameters();
					cspParams.KeyNumber = (int)KeyNumber.Signature;
					// The key container is named after the current Windows account, and that name
					// also becomes the certificate's subject.
					cspParams.KeyContainerName = WindowsIdentity.GetCurrent().Name;
					cspParams.ProviderType = 1;
					// The PFX is exported without a password, so the password box can stay empty
					// for a certificate made here.
					byte[] fileBytes = CreateCertificate(cspParams);
					fs = new FileStream(savePfxDialog.FileName, FileMode.Create);
					fs.Write(fileBytes, 0, fileBytes.Length);

					tbCertificate.Text = savePfxDialog.FileName;
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					if(fs != null)
						fs.Close();
				}
			}
		}

		/// <summary>
		/// Creates a signature key in a CryptoAPI container and a self-signed certificate for it
		/// with a code-signing usage, then exports the certificate and key as PFX bytes. The
		/// container is deleted at the end, so afterwards the key exists only in the returned
		/// bytes.
		/// </summary>
		private unsafe byte[] CreateCertificate(CspParameters parameters)
		{
			SafeCertContextHandle safeCertContextHandle = SafeCertContextHandle.InvalidHandle;
			SafeCryptProvHandle providerHandle = SafeCryptProvHandle.InvalidHandle;
			uint dwFlags = 0;

			// The machine key set is used only when the parameters ask for it. The CspParameters
			// built by btnNewPfx_Click leave it out, so the user's key set is used.
			if ((parameters.Flags & CspProviderFlags.UseMachineKeyStore) != 0)
			{
				dwFlags = dwFlags | CAPIBase.CRYPT_MACHINE_KEYSET;
			}

			uint nameLength = 0;
			// The first call passes no buffer and only reports the name length in nameLength. The
			// second call fills a buffer one character larger.
			bool succeeded = CAPISafe.CryptGetDefaultProvider(1, IntPtr.Zero, 1, null, ref nameLength);
			if (succeeded)
			{
				StringBuilder providerName = new StringBuilder();
				// One character more than the reported length is allowed, to make room for the
				// terminating null.
				providerName.Capacity = (int)nameLength + 1;
				succeeded = CAPISafe.CryptGetDefaultProvider(1, IntPtr.Zero, 1, providerName, ref nameLength);
				parameters.ProviderName = providerName.ToString();
			}

			if (succeeded)
			{
				succeeded = CAPI.CryptAcquireContext(ref providerHandle, parameters.KeyContainerName, parameters.ProviderName, (uint)parameters.ProviderType, dwFlags);
			}

			// If opening an existing container failed, or the default provider lookup failed, the
			// next call creates a new key set.
			if (!succeeded)
			{
				succeeded = CAPI.CryptAcquireContext(ref providerHandle, parameters.KeyContainerName, parameters.ProviderName, (uint)parameters.ProviderType, dwFlags | CAPIBase.CRYPT_NEWKEYSET);
			}

			if (!succeeded)
			{
				throw new CryptographicException(Marshal.GetLastWin32Error());
			}
			SafeCryptProvHandle keyHandle = SafeCryptProvHandle.InvalidHandle;
			succeeded = CAPISafe.CryptGenKey(providerHandle, (uint)parameters.KeyNumber, CAPIBase.CRYPT_EXPORTABLE, ref keyHandle);
			if (!succeeded)
			{
				throw new CryptographicException(Marshal.GetLastWin32Error());
			}
			// Only the key handle is released here. The key itself stays in the container, where
			// the provider info below points the certificate.
			CAPISafe.CryptDestroyKey(keyHandle);
			CAPIBase.CRYPT_KEY_PROV_INFO cryptKeyProvInfo = new CAPIBase.CRYPT_KEY_PROV_INFO();
			cryptKeyProvInfo.pwszProvName = parameters.ProviderName;
			cryptKeyProvInfo.pwszContainerName = parameters.KeyContainerName;
			cryptKeyProvInfo.dwProvType = (uint)parameters.ProviderType;
			cryptKeyProvInfo.dwKeySpec = (uint)parameters.KeyNumber;
			// Mirrors the machine key set choice made for CryptAcquireContext, so the certificate
			// finds its key in the same store.
			cryptKeyProvInfo.dwFlags = ((parameters.Flags & CspProviderFlags.UseMachineKeyStore) == CspProviderFlags.UseMachineKeyStore) ? CAPIBase.CRYPT_MACHINE_KEYSET : 0u;
			SafeLocalAllocHandle keyProvInfoHandle = CAPI.LocalAlloc(CAPIBase.LPTR, (uint)Marshal.SizeOf(typeof(CAPIBase.CRYPT_KEY_PROV_INFO)));
			Marshal.StructureToPtr(cryptKeyProvInfo, keyProvInfoHandle.DangerousGetHandle(), fDeleteOld: false);
			CAPIBase.CRYPT_ALGORITHM_IDENTIFIER cryptAlgoIdentifier = default(CAPIBase.CRYPT_ALGORITHM_IDENTIFIER);
			cryptAlgoIdentifier.pszObjId = "1.3.14.3.2.29";
			SafeLocalAllocHandle signatureAlgorithmHandle = CAPI.LocalAlloc(CAPIBase.LPTR, (uint)Marshal.SizeOf(typeof(CAPIBase.CRYPT_ALGORITHM_IDENTIFIER)));
			Marshal.StructureToPtr(cryptAlgoIdentifier, signatureAlgorithmHandle.DangerousGetHandle(), fDeleteOld: false);
			// The certificate carries an enhanced key usage for code signing, marked non-critical.
			Oid codeSigningOid = new Oid("1.3.6.1.5.5.7.3.3");
			OidCollection oidCollection = new OidCollection();
			oidCollection.Add(codeSigningOid);
			X509EnhancedKeyUsageExtension x509EnhancedKeyUsageExtension = new X509EnhancedKeyUsageExtension(oidCollection, critical: false);
			CAPIBase.CERT_EXTENSION certExtension = default(CAPIBase.CERT_EXTENSION);
			certExtension.fCritical = x509EnhancedKeyUsageExtension.Critical;
			certExtension.pszObjId = CAPI.szOID_ENHANCED_KEY_USAGE;
			certExtension.Value.cbData = (uint)x509EnhancedKeyUsageExtension.RawData.Length;
			certExtension.Value.pbData = Marshal.AllocHGlobal(x509EnhancedKeyUsageExtension.RawData.Length);
			Marshal.Copy(x509EnhancedKeyUsageExtension.RawData, 0, certExtension.Value.pbData, x509EnhancedKeyUsageExtension.RawData.Length);
			CAPIBase.CERT_EXTENSIONS certExtensions = default(CAPIBase.CERT_EXTENSIONS);
			certExtensions.cExtensions = 1;
			IntPtr _rgExtension = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CAPIBase.CERT_EXTENSION)));
			Marshal.StructureToPtr(certExtension, _rgExtension, fDeleteOld: false);
			certExtensions.rgExtension = _rgExtension;
			IntPtr extensionsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CAPIBase.CERT_EXTENSIONS)));
			Marshal.StructureToPtr(certExtensions, extensionsPtr, fDeleteOld: false);
			CAPIBase.SYSTEMTIME systemTime = default(CAPIBase.SYSTEMTIME);
			// The certificate gets a fixed expiry. The start time pointer below is IntPtr.Zero.
			systemTime.wYear = 2039;
			systemTime.wMonth = 1;
			systemTime.wDay = 2;
			IntPtr endTimePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CAPIBase.SYSTEMTIME)));
			Marshal.StructureToPtr(systemTime, endTimePtr, fDeleteOld: false);
			X500DistinguishedName x500DistinguishedName = new X500DistinguishedName("cn=" + parameters.KeyContainerName);
			CAPIBase.CRYPTOAPI_BLOB cryptBlobNameAsn;
			// fixed pins the encoded name so its address stays valid for the native call.
			// cryptBlobNameAsn is a local, so its address can be taken directly.
			fixed(byte* ptr = x500DistinguishedName.RawData)
			{
				cryptBlobNameAsn = default(CAPIBase.CRYPTOAPI_BLOB);
				cryptBlobNameAsn.cbData = (uint)x500DistinguishedName.RawData.Length;
				cryptBlobNameAsn.pbData = new IntPtr(ptr);
				safeCertContextHandle = CAPIUnsafe.CertCreateSelfSignCertificate(providerHandle, new IntPtr(&cryptBlobNameAsn), 0u, keyProvInfoHandle.DangerousGetHandle(), signatureAlgorithmHandle.DangerousGetHandle(), IntPtr.Zero, endTimePtr, extensionsPtr);
			}
			// Unmanaged memory is freed before the result is checked, so it is released whether or
			// not the call succeeded.
			Marshal.FreeHGlobal(endTimePtr);
			Marshal.FreeHGlobal(extensionsPtr);
			Marshal.FreeHGlobal(_rgExtension);
			Marshal.FreeHGlobal(certExtension.Value.pbData);
			Marshal.DestroyStructure(keyProvInfoHandle.DangerousGetHandle(),typeof(CAPIBase.CRYPT_KEY_PROV_INFO));
			keyProvInfoHandle.Dispose();
			Marshal.DestroyStructure(signatureAlgorithmHandle.DangerousGetHandle(), typeof(CAPIBase.CRYPT_ALGORITHM_IDENTIFIER));
			signatureAlgorithmHandle.Dispose();
			if (safeCertContextHandle == null || safeCertContextHandle.IsInvalid)
			{
				throw new CryptographicException(Marshal.GetLastWin32Error());
			}
			// Export must happen before the container is deleted below, because the PFX takes its
			// private key from that container.
			X509Certificate2 certificate = new X509Certificate2(safeCertContextHandle.DangerousGetHandle());
			X509Certificate2Collection certColl = new X509Certificate2Collection(new X509Certificate2[]{certificate});
			byte[] result = certColl.Export(X509ContentType.Pfx);
			safeCertContextHandle.Dispose();
			// Deleting the key set failing throws even though the PFX bytes were already produced.
			if (!CAPI.CryptAcquireContext(ref providerHandle, parameters.KeyContainerName, parameters.ProviderName, (uint)parameters.ProviderType, dwFlags | CAPIBase.CRYPT_DELETEKEYSET))
			{
				throw new CryptographicException(Marshal.GetLastWin32Error());
			}
			return result;
		}

		private void tbCertificate_TextChanged(object sender, EventArgs e)
		{
			CheckState();
		}

		/// <summary>
		/// Rewrites the bootstrapper's resources file that ildasm extracted. Each recognized key
		/// gets a value from this publish session, and keys not listed below are not written to the
		/// new file.
		/// </summary>
		private void UpdateBootstraperResources(string tempDir)
		{
			IResourceReader resourceReader = null;
			IResourceWriter resourceWriter = null;

			// The name matches the resources file ildasm writes beside bootstrapper.il. ilasm
			// later takes it back in from this folder.
			string path = Path.Combine(tempDir, "ObroVik.IE.Bootstrapper.Properties.Resources.resources");
			string tempPath = Path.Combine(tempDir, "temp.resources");
			try
			{
				resourceReader = new ResourceReader(path);
				IDictionaryEnumerator en = resourceReader.GetEnumerator();
				resourceWriter = new ResourceWriter(tempPath);
				en.Reset();
				// Each value comes from form fields set while the installer was read. A value that
				// is empty produces an empty resource, except for CancelButton and AppIcon, which
				// are then left out.
				while (en.MoveNext())
				{
					if (Utilities.CompareOBDELIXStrings((string)en.Key, "Title"))
					{
						resourceWriter.AddResource((string)en.Key, productNameTbx.Text);
					}
					else if (Utilities.CompareOBDELIXStrings((string)en.Key, "ProgressLabel"))
					{
						resourceWriter.AddResource((string)en.Key, string.Empty);
					}
					else if (Utilities.CompareOBDELIXStrings((string)en.Key, "CancelButton"))
					{
						if (!string.IsNullOrEmpty(cancelText))
							resourceWriter.AddResource((string)en.Key, cancelText);
					}
					else if (Utilities.CompareOBDELIXStrings((string)en.Key, "InstallationUrl"))
					{
						resourceWriter.AddResource((string)en.Key, urlTbx.Text.ToString());
					}
					else if (Utilities.CompareOBDELIXStrings((string)en.Key, "ProjectName"))
					{
						resourceWriter.AddResource((string)en.Key, project.Name);
					}
					else if (Utilities.CompareOBDELIXStrings((string)en.Key, "Product"))
					{
						resourceWriter.AddResource((string)en.Key, productNameTbx.Text);
					}
					else if (Utilities.CompareOBDELIXStrings((string)en.Key, "ProductCode"))
					{
						resourceWriter.AddResource((string)en.Key, productCodeTbx.Text);
					}
					else if (Utilities.CompareOBDELIXStrings((string)en.Key, "Privileges"))
					{
						// Example: elevation false, set when the loader manifest says "user",
						// gives "user". Otherwise the value is "administrator".
						resourceWriter.AddResource((string)en.Key, (this.elevation) ? "administrator" : "user");
					}
					else if (Utilities.CompareOBDELIXStrings((string)en.Key, "Language"))
					{
						resourceWriter.AddResource((string)en.Key, language.ToString());
					}
					else if (Utilities.CompareOBDELIXStrings((string)en.Key, "Version"))
					{
						resourceWriter.AddResource((string)en.Key, version);
					}
					else if (Utilities.CompareOBDELIXStrings((string)en.Key, "ComponentId"))
					{
						resourceWriter.AddResource((string)en.Key, componentId);
					}
					else if (Utilities.CompareOBDELIXStrings((string)en.Key,"AppIcon"))
					{
						// The icon file's bytes are stored as a byte-array resource under AppIcon.
						string appIconPath = this.tbIcon.Text;
						if(!string.IsNullOrEmpty(appIconPath))
						{
							FileStream fs = null;
							try
							{
								fs = new FileStream(appIconPath, FileMode.Open);
								byte[] buffer = new byte[fs.Length];
								fs.Read(buffer,0, (int)fs.Length);
								resourceWriter.AddResource((string)en.Key, buffer);
							}
							finally
							{
								if(fs != null)
								{
									fs.Close();
									fs.Dispose();
								}
							}
						}
					}
				}
			}
			finally
			{
				if (resourceReader != null) resourceReader.Close();
				// Closing the writer is what produces temp.resources. The original is replaced
				// only after both are closed.
				if (resourceWriter != null) resourceWriter.Close();
			}

			// The original file is deleted and the new one moved in under its name, so ilasm picks
			// up the edited resources.
			if (File.Exists(tempPath))
			{
				File.Delete(path);
				if (!File.Exists(path))
				{
					File.Move(tempPath, path);
				}
			}
		}

		/// <summary>
		/// Returns false only when the manifest's root has a loaderSettings element whose
		/// privileges attribute matches "user". A missing file, a parse error or any other
		/// exception gives true.
		/// </summary>
		private bool IsAdminPrivileges(string loaderManifest)
		{
			XmlTextReader xmlReader = null;
			XmlDocument doc = new XmlDocument();
			try
			{
				try
				{
					xmlReader = new XmlTextReader(loaderManifest);
					xmlReader.XmlResolver = null;
					doc.Load(xmlReader);
				}
				finally
				{
					if (xmlReader != null) 
						xmlReader.Close();
				}

				XmlElement docElement = doc.DocumentElement;
				if (docElement != null)
				{
					XmlElement element = docElement["loaderSettings"];
					if (element != null)
					{
						XmlAttribute attr = element.Attributes["privileges"];
						if (attr != null)
						{
							if(Utilities.CompareOBDELIXStrings(attr.Value, "user"))
								return  false;
						}
					}
				}
			}
			catch
			{
			}
			return true;
		}

		/// <summary>
		/// Reflects the createSetupProgram option, which LoadPublishOptions and the Prerequisites
		/// dialog set.
		/// </summary>
		private bool IsPrerequisitesNeeded()
		{
			return this.createPrerequisites;
		}

		/// <summary>
		/// Returns whether the OS is 64-bit, judged by GetSystemWow64Directory returning non-zero.
		/// On a 32-bit OS x86Process stays true; otherwise IsWow64Process sets it.
		/// </summary>
		private bool CheckSystemWow64Support(ref bool x86Process)
		{
			x86Process = true;
			bool os64Bit = false;
			StringBuilder buffer = new StringBuilder(256);

			os64Bit = (WinAPI.GetSystemWow64Directory(buffer, Convert.ToUInt32(buffer.Capacity)) != 0);

			if (os64Bit)
				WinAPI.IsWow64Process(WinAPI.GetCurrentProcess(), ref x86Process);

			return os64Bit;
		}

		/// <summary>
		/// Runs the MSBuild GenerateBootstrapper task for the chosen prerequisite product codes,
		/// writing setup.exe and components to outputPath. Errors are shown and not rethrown.
		/// </summary>
		private void GeneratePrerequisites(string outputPath, string appFile, string appUrl, string componentsUrl, string culture)
		{
			if (this.createPrerequisites)
			{
                try
                {
					// Each item is a prerequisite product code, the keys of prerequisitesList in
					// sorted order.
					Microsoft.Build.Utilities.TaskItem[] items = new Microsoft.Build.Utilities.TaskItem[this.prerequisitesList.Count];

					GenerateBootstrapper bootstrapper = new GenerateBootstrapper();
					bootstrapper.ApplicationName = productNameTbx.Text;
					bootstrapper.ApplicationFile = appFile;
					bootstrapper.ApplicationUrl = appUrl;
					bootstrapper.Culture = culture;
					for (int i = 0; i < this.prerequisitesList.Count; i++)
					{
						items[i] = new Microsoft.Build.Utilities.TaskItem((string)this.prerequisitesList.GetKeyList()[i]);
					}
					bootstrapper.BootstrapperItems = items;

					// The last path segment of the DTE version string picks where the bootstrapper
					// packages are looked up: "9.0" or "10.0" use the Windows SDK keys, and
					// anything else uses the .NET Framework SDK key.
					string dteVersion =  Path.GetFileName(((_DTE)project.DTE).Version);
					OBDELIXRegistry regKey;
					if (Utilities.CompareOBDELIXStrings(dteVersion, "9.0") || Utilities.CompareOBDELIXStrings(dteVersion, "10.0"))
					{
						regKey = OBDELIXRegistry.LocalMachine.OpenKey(@"SOFTWARE\Microsoft\Microsoft SDKs\Windows", false);
						try
						{
							if (regKey.CurrentKey != null)
							{
								// The SDK's BootStrapper folder is kept only if it exists and has
								// at least one subfolder. Otherwise the path is cleared, and the
								// generic bootstrapper key is tried next.
								bootstrapper.Path = (string)regKey.CurrentKey.GetValue("CurrentInstallFolder", string.Empty);
								if (!string.IsNullOrEmpty(bootstrapper.Path))
								{
									bootstrapper.Path = Path.Combine(bootstrapper.Path, "BootStrapper");
									if (!Directory.Exists(bootstrapper.Path))
									{
										bootstrapper.Path = string.Empty;
									}
									else
									{
										string[] files = Directory.GetDirectories(bootstrapper.Path);
										if (files.Length == 0)
										{
											bootstrapper.Path = string.Empty;
										}
									}
								}
							}
						}
						finally
						{
							if (regKey != null) ((IDisposable)regKey).Dispose();
						}

						if (string.IsNullOrEmpty(bootstrapper.Path))
						{
							regKey = OBDELIXRegistry.LocalMachine.OpenKey(@"SOFTWARE\Microsoft\GenericBootstrapper\3.5", false);
							try
							{
								if (regKey.CurrentKey != null)
								{
									bootstrapper.Path = (string)regKey.CurrentKey.GetValue("Path", string.Empty);
									if (!string.IsNullOrEmpty(bootstrapper.Path))
									{
										// Goes up one folder. Example: "C:\X\Bootstrapper\" gives
										// "C:\X\".
										bootstrapper.Path = Path.GetFullPath(Path.Combine(bootstrapper.Path, @"..\"));
									}
								}
							}
							finally
							{
								if (regKey != null) ((IDisposable)regKey).Dispose();
							}
						}
					}
					else
					{
						// If the key exists, BootStrapper under the .NET Framework SDK install
						// root is used. A missing value leaves just the relative name
						// "BootStrapper".
						regKey = OBDELIXRegistry.LocalMachine.OpenKey(@"SOFTWARE\Microsoft\.NETFramework", false);
						try
						{
							if (regKey.CurrentKey != null)
							{
								string netFrameworkPath = (string)regKey.CurrentKey.GetValue("sdkInstallRootv2.0", string.Empty);
								bootstrapper.Path = Path.Combine(netFrameworkPath, "BootStrapper");
							}
						}
						finally
						{
							if (regKey != null) ((IDisposable)regKey).Dispose();
						}
					}

					// From the vendor, components are downloaded from their home sites and not
					// copied. Otherwise they are copied next to setup.exe and fetched from
					// componentsUrl.
					if (this.installFromVendor)
					{
						bootstrapper.ComponentsLocation = Microsoft.Build.Tasks.Deployment.Bootstrapper.ComponentsLocation.HomeSite.ToString();
						bootstrapper.CopyComponents = false;
					}
					else
					{
						bootstrapper.ComponentsLocation = Microsoft.Build.Tasks.Deployment.Bootstrapper.ComponentsLocation.Relative.ToString();
						bootstrapper.CopyComponents = true;
					}

					bootstrapper.ComponentsUrl = componentsUrl;
					bootstrapper.OutputPath = outputPath;
					bootstrapper.Execute();
				}
                catch (Exception ex)
                {
					MessageBox.Show(this, ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void PublishForm_Load(object sender, EventArgs e)
		{
			// The resource manager must exist before any .publish file is loaded or saved, because
			// the password handling reads HashedKey from it.
			this.resources = new ResourceManager("ObroVik.IE.Wizard.Resources", this.GetType().Assembly);
			pathBtn.Select();
		}

		/// <summary>
		/// Saves the current signing and prerequisite options under an application element keyed by
		/// version and language. An existing element is rebuilt, a missing one is appended, and a
		/// missing file is written from scratch.
		/// </summary>
		private void CreatePublishOptions(string fileName)
		{
			XmlTextWriter xmlTextWriter = null;
			try
			{
				if (File.Exists(fileName))
				{
					XmlDocument doc = new XmlDocument();
					XmlTextReader xmlTextReader = null;
					try
					{
						xmlTextReader = new XmlTextReader(fileName);
						xmlTextReader.XmlResolver = null;
						doc.Load(xmlTextReader);
					}
					finally
					{
						if (xmlTextReader != null) xmlTextReader.Close();
					}

					XmlAttribute attr1, attr2;
					XmlElement root = doc.DocumentElement;

					// The first application child whose version and language attributes both match
					// is reused. Otherwise a new element is appended to the root.
					if (root.HasChildNodes)
					{
						XmlNode node = null;
						XmlNode publishNode = null;
						XmlNodeList nodes = root.ChildNodes;
						for (int j = 0; j < nodes.Count; j++)
						{
							node = nodes[j];
							if (Utilities.CompareOBDELIXStrings(node.Name, "application"))
							{
								attr1 = node.Attributes["version"];
								attr2 = node.Attributes["language"];
								if(attr1 != null && attr2 != null)
								{
									if (Utilities.CompareOBDELIXStrings(attr1.Value, version) && 
										Utilities.CompareOBDELIXStrings(attr2.Value, language.ToString()))
									{
										publishNode = node;
										break;										
									}
								}
							}
						}

						if (publishNode != null)
						{
							if (publishNode.HasChildNodes)
							{
								// RemoveAll also drops the attributes, which is why version and
								// language are added back before the options.
								publishNode.RemoveAll();
								attr1 = doc.CreateAttribute("version");
								attr1.Value = version;
								attr2 = doc.CreateAttribute("language");
								attr2.Value = language.ToString();
								publishNode.Attributes.Append(attr1);
								publishNode.Attributes.Append(attr2);
							}							
							AddPublishOptions(doc, (XmlElement)publishNode);
						}
						else
						{
							XmlElement elem = doc.CreateElement("application");
							attr1 = doc.CreateAttribute("version");
							attr1.Value = version;
							attr2 = doc.CreateAttribute("language");
							attr2.Value = language.ToString();
							elem.Attributes.Append(attr1);
							elem.Attributes.Append(attr2);							
							root.AppendChild(elem);
							AddPublishOptions(doc, elem);
						}
					}
					else
					{
						XmlElement elem = doc.CreateElement("application");
						attr1 = doc.CreateAttribute("version");
						attr1.Value = version;
						attr2 = doc.CreateAttribute("language");
						attr2.Value = language.ToString();
						elem.Attributes.Append(attr1);
						elem.Attributes.Append(attr2);
						root.AppendChild(elem);
						AddPublishOptions(doc, elem);
					}

					try
					{
						xmlTextWriter = new XmlTextWriter(fileName, System.Text.Encoding.UTF8);
						xmlTextWriter.Formatting = Formatting.Indented;
						doc.WriteTo(xmlTextWriter);
						xmlTextWriter.Flush();
					}
					finally
					{
						if (xmlTextWriter != null)
							xmlTextWriter.Close();
					}
				}
				else
				{
					// New file: a publishConfiguration root with version "1.0" and one application
					// element, holding the same children AddPublishOptions builds.
					xmlTextWriter = new XmlTextWriter(fileName, System.Text.Encoding.UTF8);
					xmlTextWriter.Formatting = Formatting.Indented;
					xmlTextWriter.WriteStartDocument();
					xmlTextWriter.WriteStartElement("publishConfiguration");
					xmlTextWriter.WriteAttributeString("version", "1.0");
					xmlTextWriter.WriteStartElement("application");
					xmlTextWriter.WriteAttributeString("version", version);
					xmlTextWriter.WriteAttributeString("language", language.ToString());

					xmlTextWriter.WriteStartElement("signingOptions");
					if (!string.IsNullOrEmpty(tbCertificate.Text.Trim()))
					{
						xmlTextWriter.WriteStartElement("certificatePath");
						xmlTextWriter.WriteValue(tbCertificate.Text);
						xmlTextWriter.WriteEndElement();
					}
					if (!string.IsNullOrEmpty(tbPassword.Text.Trim()))
					{
						xmlTextWriter.WriteStartElement("certificatePassword");
						// The password is stored encrypted with the HashedKey resource string, and
						// LoadPublishOptions decrypts it with the same string.
						Crypto crypto = new Crypto(SymmProvEnum.Rijndael);
						xmlTextWriter.WriteValue(crypto.Encrypting(tbPassword.Text.Trim(), this.resources.GetString("HashedKey")));
						xmlTextWriter.WriteEndElement();
					}
                    if (!string.IsNullOrEmpty(tbIcon.Text.Trim()))
                    {
                        xmlTextWriter.WriteStartElement("iconPath");
                        xmlTextWriter.WriteValue(tbIcon.Text);
                        xmlTextWriter.WriteEndElement();
                    }
					xmlTextWriter.WriteEndElement();

					// Prerequisite products are written in sorted-key order, each as code and
					// display name.
					xmlTextWriter.WriteStartElement("prerequisites");
					xmlTextWriter.WriteAttributeString("createSetupProgram", (this.createPrerequisites) ? "true" : "false");
					xmlTextWriter.WriteAttributeString("installFromVendor", (this.installFromVendor) ? "true" : "false");
					for (int i = 0; i < this.prerequisitesList.Count; i++)
					{
						xmlTextWriter.WriteStartElement("product");
						xmlTextWriter.WriteAttributeString("code", (string)this.prerequisitesList.GetKeyList()[i]);
						xmlTextWriter.WriteAttributeString("displayName", (string)this.prerequisitesList.GetValueList()[i]);
						xmlTextWriter.WriteEndElement();
					}
					xmlTextWriter.WriteEndElement();

					xmlTextWriter.WriteEndElement();
					xmlTextWriter.WriteEndElement();					
					xmlTextWriter.Flush();
				}
			}
			finally
			{
				if (xmlTextWriter != null)
					xmlTextWriter.Close();
			}
		}

		/// <summary>
		/// Appends signingOptions and prerequisites to parent. Certificate path, password and icon
		/// path are written only when non-blank, and the icon path sits inside signingOptions.
		/// </summary>
		private void AddPublishOptions(XmlDocument doc, XmlElement parent)
		{
			XmlElement innNode;
			XmlElement signingOptionsNode = doc.CreateElement("signingOptions");
			parent.AppendChild(signingOptionsNode);
			if (!string.IsNullOrEmpty(tbCertificate.Text.Trim()))
			{
				innNode = doc.CreateElement("certificatePath");
				innNode.AppendChild(doc.CreateTextNode(tbCertificate.Text.Trim()));
				signingOptionsNode.AppendChild(innNode);
			}
			if (!string.IsNullOrEmpty(tbPassword.Text.Trim()))
			{
				innNode = doc.CreateElement("certificatePassword");
				Crypto crypto = new Crypto(SymmProvEnum.Rijndael);
				innNode.AppendChild(doc.CreateTextNode(crypto.Encrypting(tbPassword.Text.Trim(), this.resources.GetString("HashedKey"))));
				signingOptionsNode.AppendChild(innNode);
			}

            if (!string.IsNullOrEmpty(tbIcon.Text.Trim()))
            {
                innNode = doc.CreateElement("iconPath");
                innNode.AppendChild(doc.CreateTextNode(tbIcon.Text.Trim()));
                signingOptionsNode.AppendChild(innNode);
            }

			// Both flags are always written as "true" or "false", even when the product list is
			// empty.
			XmlElement prerequisitesNode = doc.CreateElement("prerequisites");
			parent.AppendChild(prerequisitesNode);
			XmlAttribute attr = doc.CreateAttribute("createSetupProgram");
			attr.Value = (this.createPrerequisites) ? "true" : "false";
			prerequisitesNode.Attributes.Append(attr);
			attr = doc.CreateAttribute("installFromVendor");
			attr.Value = (this.installFromVendor) ? "true" : "false";
			prerequisitesNode.Attributes.Append(attr);
			XmlElement elem;
			for (int i = 0; i < this.prerequisitesList.Count; i++)
			{
				elem = doc.CreateElement("product");
				prerequisitesNode.AppendChild(elem);
				attr = doc.CreateAttribute("code");
				attr.Value = (string)this.prerequisitesList.GetKeyList()[i];
				elem.Attributes.Append(attr);
				attr = doc.CreateAttribute("displayName");
				attr.Value = (string)this.prerequisitesList.GetValueList()[i];
				elem.Attributes.Append(attr);
			}
		}

		/// <summary>
		/// Restores options for the current version and language from the .publish file, if
		/// present. Elements that are missing or empty leave the current values as they are.
		/// </summary>
		private void LoadPublishOptions(string fileName)
		{
			if (File.Exists(fileName))
			{
				XmlDocument doc = new XmlDocument();
				XmlTextReader xmlTextReader = null;
				try
				{
					xmlTextReader = new XmlTextReader(fileName);
					xmlTextReader.XmlResolver = null;
					doc.Load(xmlTextReader);
				}
				finally
				{
					if (xmlTextReader != null) xmlTextReader.Close();
				}

				XmlElement xmlRoot = doc.DocumentElement;
				// A root without attributes is not searched. Files made by CreatePublishOptions
				// always carry the version attribute.
				if (xmlRoot.HasAttributes)
				{
					XmlAttribute attr1, attr2;
					XmlNode node = null;
					XmlNode appNode = null;
					XmlNodeList nodes = xmlRoot.ChildNodes;
					for (int j = 0; j < nodes.Count; j++)
					{
						node = nodes[j];
						if (Utilities.CompareOBDELIXStrings(node.Name, "application"))
						{
							attr1 = node.Attributes["version"];
							attr2 = node.Attributes["language"];
							if(attr1 != null && attr2 != null)
							{
								if (Utilities.CompareOBDELIXStrings(attr1.Value, version) && 
									Utilities.CompareOBDELIXStrings(attr2.Value, language.ToString()))
								{
									appNode = node;
									break;
								}
							}
						}
					}

					if(appNode != null)
					{
						// Only child elements that hold content are read. An empty
						// certificatePath, for example, is skipped, not turned into an empty
						// string.
						XmlElement item, signingOptionsNode = appNode["signingOptions"];
						if (signingOptionsNode != null && signingOptionsNode.HasChildNodes)
						{
							nodes = signingOptionsNode.ChildNodes;
							for (int j = 0; j < nodes.Count; j++)
							{
								node = nodes[j];
								if (node.HasChildNodes)
								{
									if (Utilities.CompareOBDELIXStrings(node.Name, "certificatePath"))
									{
										this.tbCertificate.Text = node.FirstChild.Value.Trim();
									}
									else if (Utilities.CompareOBDELIXStrings(node.Name, "certificatePassword"))
									{
										Crypto crypto = new Crypto(SymmProvEnum.Rijndael);
										// A value that does not decrypt throws up to
										// pathBtn_Click, which reports it.
										this.tbPassword.Text = crypto.Decrypting(node.FirstChild.Value.Trim(), this.resources.GetString("HashedKey"));
									}
                                    else if (Utilities.CompareOBDELIXStrings(node.Name, "iconPath"))
                                    {
                                        this.tbIcon.Text = node.FirstChild.Value.Trim();
                                    }
								}
							}
						}

						item = appNode["prerequisites"];
						if (item != null)
						{
							if (item.HasAttributes)
							{
								attr1 = item.Attributes["createSetupProgram"];
								if (attr1 != null)
								{
									// Only a value CompareOBDELIXStrings matches with "true"
									// enables the flag. Any other present value disables it, and a
									// missing attribute leaves it unchanged.
									this.createPrerequisites = (Utilities.CompareOBDELIXStrings(attr1.Value, "true")) ? true : false;
								}
								attr1 = item.Attributes["installFromVendor"];
								if (attr1 != null)
								{
									this.installFromVendor = (Utilities.CompareOBDELIXStrings(attr1.Value, "true")) ? true : false;
								}
							}

							if (item.HasChildNodes)
							{
								nodes = item.ChildNodes;
								for (int j = 0; j < nodes.Count; j++)
								{
									node = nodes[j];
									if (Utilities.CompareOBDELIXStrings(node.Name, "product"))
									{
										attr1 = node.Attributes["code"];
										if (attr1 != null)
										{
											string code = attr1.Value.Trim();
											attr1 = node.Attributes["displayName"];
											if (attr1 != null)
											{
												string displayName = attr1.Value.Trim();
												// Entries without both a code and a display name are
												// ignored. Setting by key means a repeated code
												// keeps the last display name.
												if (!string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(displayName))
												{
													this.prerequisitesList[code] = displayName;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Saves options only after an installer has been read, as shown by a non-empty version. A
		/// save error is shown, and the form still closes.
		/// </summary>
		private void PublishForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (!string.IsNullOrEmpty(version))
			{
				try
				{
					string projectPath = System.IO.Path.GetDirectoryName(project.FileName);
					CreatePublishOptions(Path.Combine(projectPath, project.Name + ".publish"));
				}
                catch (Exception ex)
                {
					MessageBox.Show(this, ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
			}
		}

		/// <summary>
		/// The dialog receives the current list and flags. Only OK copies them back, and the list
		/// is updated in place, so Cancel leaves everything unchanged.
		/// </summary>
		private void prerequisitesBtn_Click(object sender, EventArgs e)
		{
			PrerequisitesForm prerequisitesDialog = null;
			try
			{
				prerequisitesDialog = new PrerequisitesForm();

				prerequisitesDialog.SetPrerequisitesList(this.prerequisitesList);

				prerequisitesDialog.SetInstallFromVendorButton(this.installFromVendor);
				prerequisitesDialog.SetCreateSetupCheckBox(this.createPrerequisites);
				prerequisitesDialog.DTEVersion = ((_DTE)project.DTE).Version;
				if (prerequisitesDialog.ShowDialog(this) == DialogResult.OK)
				{
					this.createPrerequisites = prerequisitesDialog.GetCreateSetupCheckBox();
					this.installFromVendor = prerequisitesDialog.GetInstallFromVendorButton();
					prerequisitesDialog.UpdatePrerequisitesList(this.prerequisitesList);
				}
			}
			finally
			{
				if (prerequisitesDialog != null) prerequisitesDialog.Dispose();
			}
		}

		/// <summary>
		/// The dialog's checkboxes mean silent and are the inverse of the show flags. Example:
		/// showInstallUI true leaves ChkSilentInstall unchecked.
		/// </summary>
		private void preferencesBtn_Click(object sender, EventArgs e)
		{
			PreferencesForm prefDialog = null;
			try
			{
				prefDialog = new PreferencesForm();
				prefDialog.ChkSilentInstall.Checked = !preferences.showInstallUI;
				prefDialog.ChkSilentUninstall.Checked = !preferences.showUninstallUI;
				prefDialog.WebPageTbx.Text = preferences.webPage.Trim();
				if (prefDialog.ShowDialog(this) == DialogResult.OK)
				{
					preferences.showInstallUI = !prefDialog.ChkSilentInstall.Checked;
					preferences.showUninstallUI = !prefDialog.ChkSilentUninstall.Checked;
					preferences.webPage = prefDialog.WebPageTbx.Text.Trim();
				}
			}
			finally
			{
				if (prefDialog != null) prefDialog.Dispose();
			}
		}

        /// <summary>
        /// Reads the project file's GUID. For the project kind compared below it comes from the
        /// root's ProjectGUID attribute; otherwise from the first element named PROJECTGUID. Any
        /// error returns an empty string.
        /// </summary>
        private string LoadProjectGUID()
        {
            XmlTextReader xmlReader = null;
            string guid = string.Empty;

            try
            {
                xmlReader = new XmlTextReader(this.project.FullName);
                xmlReader.XmlResolver = null;
                xmlReader.MoveToContent();
                if (Utilities.CompareOBDELIXStrings(this.project.Kind, "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}"))
                {
                    guid = xmlReader.GetAttribute("ProjectGUID");
                }
                else
                {
                    // Elements are visited one by one until the end of the file or the first
                    // PROJECTGUID element, whose text becomes the result.
                    xmlReader.Read();
                    while (!xmlReader.EOF)
                    {
                        xmlReader.Read();
                        xmlReader.MoveToContent();
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            if (Utilities.CompareOBDELIXStrings(xmlReader.Name, "PROJECTGUID"))
                            {
                                guid = xmlReader.ReadElementContentAsString();
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (xmlReader != null) xmlReader.Close();
            }

            return guid;
        }


		#endregion //Event handlers

        /// <summary>
        /// Picks the icon whose bytes become the bootstrapper's AppIcon resource. tbIcon has no
        /// TextChanged handler, so it plays no part in CheckState.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (openIconDialog.ShowDialog(this) == DialogResult.OK)
            {
                this.tbIcon.Text = openIconDialog.FileName;
            }
        }

		/// <summary>
		/// Releases the designer container when disposing, then lets the base form release its own
		/// resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds the controls and their event wiring. The product name, code, language and version
		/// boxes are disabled for typing, and the progress bar's maximum of 4 matches the four
		/// steps in publishBtn_Click.
		/// </summary>
		private void InitializeComponent()
		{
			this.pathTbx = new System.Windows.Forms.TextBox();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.tbIcon = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.projectCodeLbl = new System.Windows.Forms.Label();
			this.productCodeTbx = new System.Windows.Forms.TextBox();
			this.tbPassword = new System.Windows.Forms.MaskedTextBox();
			this.urlTbx = new System.Windows.Forms.TextBox();
			this.urlLbl = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.versionTbx = new System.Windows.Forms.TextBox();
			this.langTbx = new System.Windows.Forms.TextBox();
			this.btnNewPfx = new System.Windows.Forms.Button();
			this.versionLbl = new System.Windows.Forms.Label();
			this.langLbl = new System.Windows.Forms.Label();
			this.tbCertificate = new System.Windows.Forms.TextBox();
			this.productNameTbx = new System.Windows.Forms.TextBox();
			this.btnOpenPfx = new System.Windows.Forms.Button();
			this.productNameLbl = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.publishBtn = new System.Windows.Forms.Button();
			this.closeBtn = new System.Windows.Forms.Button();
			this.pathBtn = new System.Windows.Forms.Button();
			this.pathLbl = new System.Windows.Forms.Label();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.openPfxDialog = new System.Windows.Forms.OpenFileDialog();
			this.savePfxDialog = new System.Windows.Forms.SaveFileDialog();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
			this.prerequisitesBtn = new System.Windows.Forms.Button();
			this.preferencesBtn = new System.Windows.Forms.Button();
			this.openIconDialog = new System.Windows.Forms.OpenFileDialog();
			this.groupBox.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// pathTbx
			// 
			this.pathTbx.Location = new System.Drawing.Point(12, 25);
			this.pathTbx.Name = "pathTbx";
			this.pathTbx.Size = new System.Drawing.Size(432, 20);
			this.pathTbx.TabIndex = 0;
			this.pathTbx.TextChanged += new System.EventHandler(this.pathTbx_TextChanged);
			// 
			// groupBox
			// 
			this.groupBox.Controls.Add(this.tbIcon);
			this.groupBox.Controls.Add(this.button1);
			this.groupBox.Controls.Add(this.label1);
			this.groupBox.Controls.Add(this.projectCodeLbl);
			this.groupBox.Controls.Add(this.productCodeTbx);
			this.groupBox.Controls.Add(this.tbPassword);
			this.groupBox.Controls.Add(this.urlTbx);
			this.groupBox.Controls.Add(this.urlLbl);
			this.groupBox.Controls.Add(this.label12);
			this.groupBox.Controls.Add(this.versionTbx);
			this.groupBox.Controls.Add(this.langTbx);
			this.groupBox.Controls.Add(this.btnNewPfx);
			this.groupBox.Controls.Add(this.versionLbl);
			this.groupBox.Controls.Add(this.langLbl);
			this.groupBox.Controls.Add(this.tbCertificate);
			this.groupBox.Controls.Add(this.productNameTbx);
			this.groupBox.Controls.Add(this.btnOpenPfx);
			this.groupBox.Controls.Add(this.productNameLbl);
			this.groupBox.Controls.Add(this.label11);
			this.groupBox.Location = new System.Drawing.Point(10, 60);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(461, 252);
			this.groupBox.TabIndex = 1;
			this.groupBox.TabStop = false;
			// 
			// tbIcon
			// 
			this.tbIcon.Location = new System.Drawing.Point(118, 159);
			this.tbIcon.Name = "tbIcon";
			this.tbIcon.Size = new System.Drawing.Size(291, 20);
			this.tbIcon.TabIndex = 8;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(409, 157);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(31, 25);
			this.button1.TabIndex = 9;
			this.button1.Text = "...";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 161);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(47, 13);
			this.label1.TabIndex = 24;
			this.label1.Text = "Icon file:";
			// 
			// projectCodeLbl
			// 
			this.projectCodeLbl.AutoSize = true;
			this.projectCodeLbl.Location = new System.Drawing.Point(6, 45);
			this.projectCodeLbl.Name = "projectCodeLbl";
			this.projectCodeLbl.Size = new System.Drawing.Size(75, 13);
			this.projectCodeLbl.TabIndex = 22;
			this.projectCodeLbl.Text = "Product Code:";
			// 
			// productCodeTbx
			// 
			this.productCodeTbx.Enabled = false;
			this.productCodeTbx.Location = new System.Drawing.Point(118, 42);
			this.productCodeTbx.Name = "productCodeTbx";
			this.productCodeTbx.Size = new System.Drawing.Size(322, 20);
			this.productCodeTbx.TabIndex = 4;
			// 
			// tbPassword
			// 
			this.tbPassword.Culture = new System.Globalization.CultureInfo("");
			this.tbPassword.CutCopyMaskFormat = System.Windows.Forms.MaskFormat.ExcludePromptAndLiterals;
			this.tbPassword.Location = new System.Drawing.Point(118, 218);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.Size = new System.Drawing.Size(321, 20);
			this.tbPassword.TabIndex = 13;
			this.tbPassword.UseSystemPasswordChar = true;
			// 
			// urlTbx
			// 
			this.urlTbx.Location = new System.Drawing.Point(118, 130);
			this.urlTbx.Name = "urlTbx";
			this.urlTbx.Size = new System.Drawing.Size(322, 20);
			this.urlTbx.TabIndex = 7;
			this.urlTbx.TextChanged += new System.EventHandler(this.urlTbx_TextChanged);
			// 
			// urlLbl
			// 
			this.urlLbl.AutoSize = true;
			this.urlLbl.Location = new System.Drawing.Point(6, 133);
			this.urlLbl.Name = "urlLbl";
			this.urlLbl.Size = new System.Drawing.Size(85, 13);
			this.urlLbl.TabIndex = 6;
			this.urlLbl.Text = "Installation URL:";
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(6, 221);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(106, 13);
			this.label12.TabIndex = 20;
			this.label12.Text = "Certificate Password:";
			// 
			// versionTbx
			// 
			this.versionTbx.Enabled = false;
			this.versionTbx.Location = new System.Drawing.Point(118, 101);
			this.versionTbx.Name = "versionTbx";
			this.versionTbx.Size = new System.Drawing.Size(322, 20);
			this.versionTbx.TabIndex = 6;
			// 
			// langTbx
			// 
			this.langTbx.Enabled = false;
			this.langTbx.Location = new System.Drawing.Point(118, 71);
			this.langTbx.Name = "langTbx";
			this.langTbx.Size = new System.Drawing.Size(322, 20);
			this.langTbx.TabIndex = 5;
			// 
			// btnNewPfx
			// 
			this.btnNewPfx.Location = new System.Drawing.Point(385, 187);
			this.btnNewPfx.Name = "btnNewPfx";
			this.btnNewPfx.Size = new System.Drawing.Size(55, 25);
			this.btnNewPfx.TabIndex = 12;
			this.btnNewPfx.Text = "New";
			this.btnNewPfx.UseVisualStyleBackColor = true;
			this.btnNewPfx.Click += new System.EventHandler(this.btnNewPfx_Click);
			// 
			// versionLbl
			// 
			this.versionLbl.AutoSize = true;
			this.versionLbl.Location = new System.Drawing.Point(6, 104);
			this.versionLbl.Name = "versionLbl";
			this.versionLbl.Size = new System.Drawing.Size(45, 13);
			this.versionLbl.TabIndex = 3;
			this.versionLbl.Text = "Version:";
			// 
			// langLbl
			// 
			this.langLbl.AutoSize = true;
			this.langLbl.Location = new System.Drawing.Point(6, 74);
			this.langLbl.Name = "langLbl";
			this.langLbl.Size = new System.Drawing.Size(58, 13);
			this.langLbl.TabIndex = 2;
			this.langLbl.Text = "Language:";
			// 
			// tbCertificate
			// 
			this.tbCertificate.Location = new System.Drawing.Point(118, 189);
			this.tbCertificate.Name = "tbCertificate";
			this.tbCertificate.Size = new System.Drawing.Size(230, 20);
			this.tbCertificate.TabIndex = 10;
			this.tbCertificate.TextChanged += new System.EventHandler(this.tbCertificate_TextChanged);
			// 
			// productNameTbx
			// 
			this.productNameTbx.Enabled = false;
			this.productNameTbx.Location = new System.Drawing.Point(118, 13);
			this.productNameTbx.Name = "productNameTbx";
			this.productNameTbx.Size = new System.Drawing.Size(322, 20);
			this.productNameTbx.TabIndex = 3;
			// 
			// btnOpenPfx
			// 
			this.btnOpenPfx.Location = new System.Drawing.Point(348, 187);
			this.btnOpenPfx.Name = "btnOpenPfx";
			this.btnOpenPfx.Size = new System.Drawing.Size(31, 25);
			this.btnOpenPfx.TabIndex = 11;
			this.btnOpenPfx.Text = "...";
			this.btnOpenPfx.UseVisualStyleBackColor = true;
			this.btnOpenPfx.Click += new System.EventHandler(this.btnOpenPfx_Click);
			// 
			// productNameLbl
			// 
			this.productNameLbl.AutoSize = true;
			this.productNameLbl.Location = new System.Drawing.Point(6, 16);
			this.productNameLbl.Name = "productNameLbl";
			this.productNameLbl.Size = new System.Drawing.Size(78, 13);
			this.productNameLbl.TabIndex = 0;
			this.productNameLbl.Text = "Product Name:";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(6, 192);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(76, 13);
			this.label11.TabIndex = 19;
			this.label11.Text = "Сertificate File:";
			// 
			// publishBtn
			// 
			this.publishBtn.Enabled = false;
			this.publishBtn.Location = new System.Drawing.Point(317, 334);
			this.publishBtn.Name = "publishBtn";
			this.publishBtn.Size = new System.Drawing.Size(75, 23);
			this.publishBtn.TabIndex = 16;
			this.publishBtn.Text = "Publish";
			this.publishBtn.UseVisualStyleBackColor = true;
			this.publishBtn.Click += new System.EventHandler(this.publishBtn_Click);
			// 
			// closeBtn
			// 
			this.closeBtn.Location = new System.Drawing.Point(398, 334);
			this.closeBtn.Name = "closeBtn";
			this.closeBtn.Size = new System.Drawing.Size(75, 23);
			this.closeBtn.TabIndex = 17;
			this.closeBtn.Text = "Close";
			this.closeBtn.UseVisualStyleBackColor = true;
			this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
			// 
			// pathBtn
			// 
			this.pathBtn.Location = new System.Drawing.Point(444, 23);
			this.pathBtn.Name = "pathBtn";
			this.pathBtn.Size = new System.Drawing.Size(29, 23);
			this.pathBtn.TabIndex = 1;
			this.pathBtn.Text = "...";
			this.pathBtn.UseVisualStyleBackColor = true;
			this.pathBtn.Click += new System.EventHandler(this.pathBtn_Click);
			// 
			// pathLbl
			// 
			this.pathLbl.AutoSize = true;
			this.pathLbl.Location = new System.Drawing.Point(12, 9);
			this.pathLbl.Name = "pathLbl";
			this.pathLbl.Size = new System.Drawing.Size(71, 13);
			this.pathLbl.TabIndex = 5;
			this.pathLbl.Text = "Installer Path:";
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "msi";
			this.openFileDialog.Filter = "MSI files|*.msi|All files|*.*";
			this.openFileDialog.RestoreDirectory = true;
			this.openFileDialog.Title = "Open";
			// 
			// openPfxDialog
			// 
			this.openPfxDialog.Filter = "Cert Files (*.pfx,*.p12)|*.pfx;*.p12";
			this.openPfxDialog.RestoreDirectory = true;
			this.openPfxDialog.Title = "Open";
			// 
			// savePfxDialog
			// 
			this.savePfxDialog.Filter = "Key File (*.pfx)|*.pfx";
			this.savePfxDialog.RestoreDirectory = true;
			this.savePfxDialog.Title = "Save As";
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripStatusLabel,
			this.toolStripProgressBar});
			this.statusStrip.Location = new System.Drawing.Point(0, 373);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(483, 22);
			this.statusStrip.SizingGrip = false;
			this.statusStrip.TabIndex = 13;
			this.statusStrip.Text = "statusStrip1";
			// 
			// toolStripStatusLabel
			// 
			this.toolStripStatusLabel.AutoSize = false;
			this.toolStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.toolStripStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripStatusLabel.Name = "toolStripStatusLabel";
			this.toolStripStatusLabel.Size = new System.Drawing.Size(330, 17);
			this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// toolStripProgressBar
			// 
			this.toolStripProgressBar.Maximum = 4;
			this.toolStripProgressBar.Name = "toolStripProgressBar";
			this.toolStripProgressBar.Size = new System.Drawing.Size(110, 16);
			this.toolStripProgressBar.Step = 1;
			this.toolStripProgressBar.Visible = false;
			// 
			// prerequisitesBtn
			// 
			this.prerequisitesBtn.Enabled = false;
			this.prerequisitesBtn.Location = new System.Drawing.Point(12, 334);
			this.prerequisitesBtn.Name = "prerequisitesBtn";
			this.prerequisitesBtn.Size = new System.Drawing.Size(103, 23);
			this.prerequisitesBtn.TabIndex = 14;
			this.prerequisitesBtn.Text = "Prerequisites";
			this.prerequisitesBtn.UseVisualStyleBackColor = true;
			this.prerequisitesBtn.Click += new System.EventHandler(this.prerequisitesBtn_Click);
			// 
			// preferencesBtn
			// 
			this.preferencesBtn.Enabled = false;
			this.preferencesBtn.Location = new System.Drawing.Point(121, 334);
			this.preferencesBtn.Name = "preferencesBtn";
			this.preferencesBtn.Size = new System.Drawing.Size(103, 23);
			this.preferencesBtn.TabIndex = 15;
			this.preferencesBtn.Text = "Preferences";
			this.preferencesBtn.UseVisualStyleBackColor = true;
			this.preferencesBtn.Click += new System.EventHandler(this.preferencesBtn_Click);
			// 
			// openIconDialog
			// 
			this.openIconDialog.Filter = "Ico Files (*.ico)|*.ico";
			this.openIconDialog.RestoreDirectory = true;
			this.openIconDialog.Title = "Open";
			// 
			// PublishForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(483, 395);
			this.Controls.Add(this.preferencesBtn);
			this.Controls.Add(this.prerequisitesBtn);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.pathLbl);
			this.Controls.Add(this.pathBtn);
			this.Controls.Add(this.closeBtn);
			this.Controls.Add(this.publishBtn);
			this.Controls.Add(this.groupBox);
			this.Controls.Add(this.pathTbx);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PublishForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Publish";
			this.Load += new System.EventHandler(this.PublishForm_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PublishForm_FormClosing);
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion //Windows Form Designer generated code
	}
}

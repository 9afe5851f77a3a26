/*
 * Shows a two-page dialog that collects product details and an output location, then writes a
 * setup project for the given IDE project and adds it to the open solution. The static
 * CreateSetupProject checks that the project's primary output exists, shows the form owned by the
 * IDE main window, and on OK calls the instance CreateSetupProject. The Load handler saves the
 * solution, parses the project file into projectContent, fills in defaults, and reads assembly
 * attributes through an instance of this class created in a temporary AppDomain. Creation fills a
 * template string, saves it and loads it through the IDE, and sets product, folder and file
 * options through the deployment plug-ins. It may also edit the saved file directly to add interop
 * assemblies before reloading it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using EnvDTE;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Security.Policy;
using System.Xml;
namespace ObroVik.SetupWizard
{
    [ComVisible(false)]
    public partial class SetupWizardForm : Form
    {
        /// <summary>
        /// True when the loader manifest does not ask for "user" privileges (see IsAdmin). It
        /// chooses the all-users install, the post-build UAC switch, the install folder and the
        /// $privileges$ value.
        /// </summary>
        private bool admin = false;
        /// <summary>
        /// Page shown: 0 before the first DisplayPage call, 1 for the info page and 2 for the
        /// output page. Starting at 0 lets the first DisplayPage(1) pass its change check.
        /// </summary>
        private int activePage = 0;
        /// <summary>
        /// Chosen from the project kind in the constructor; stays at the enum's default value when
        /// no kind matches.
        /// </summary>
        private ObroVik.IE.Wizard.OBDELIXProjectLang projLang;
        private Project project = null;
        private string assemblyPath = string.Empty;
        /// <summary>
        /// Parsed project file, loaded in the Load handler. GetProjectGuid and GetReferenceList
        /// read it, so setup creation depends on the form having loaded.
        /// </summary>
        private XmlDocument projectContent = null;
        /// <summary>
        /// Major.Minor.Build of the primary output, filled by LoadAssemblyInfo and written into
        /// $ProductVersion$.
        /// </summary>
        private string assemblyVersion = string.Empty;
        /// <summary>
        /// Uppercase hex digits in ascending order. CreateSetupProject moves the last digit of the
        /// project GUID one step along this table to form the upgrade code.
        /// </summary>
        private char[] hexSymbols = new char[]{'0','1','2','3','4','5','6','7','8','9', 
                                               'A','B','C','D','E','F'};
        /// <summary>
        /// Last segment of the IDE registry root, set in Load. Setup creation builds the new
        /// project only when it equals "10.0".
        /// </summary>
        private string vsVersion = string.Empty;
        /// <summary>
        /// Culture suffixes appended to the default file name and output folder.
        /// cmbCultures_SelectedIndexChanged keeps them current, and UpdateOutputs swaps the old
        /// suffix for the new one.
        /// </summary>
        private string filePostfix = string.Empty;
        private string pathPostfix = string.Empty;
        /// <summary>
        /// Cultures offered in the localization list; the parameterless constructor leaves it
        /// empty.
        /// </summary>
        private System.Globalization.CultureInfo[] supportedLocals = null;

        /// <summary>
        /// Used only for the instance created inside the temporary AppDomain in the Load handler.
        /// It skips InitializeComponent, so its controls stay null and LoadAssemblyInfo is the only
        /// member meant to be called on it.
        /// </summary>
        public SetupWizardForm()
        {
            this.supportedLocals = new System.Globalization.CultureInfo[0];
        }

        /// <summary>
        /// Builds the visible wizard for a project whose primary output is at assemblyPath. The
        /// static CreateSetupProject checks that this file exists before calling here.
        /// </summary>
        public SetupWizardForm(Project project, string assemblyPath)
        {
            InitializeComponent();

            this.project = project;

            // Path to project output assembly
            this.assemblyPath = assemblyPath;

            // The project kind string is compared with fixed project-type GUIDs to pick a language
            // value; the first match wins.
            if (Projects.Common.Utilities.CompareOBDELIXStrings(this.project.Kind, "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}"))
            {
                projLang = ObroVik.IE.Wizard.OBDELIXProjectLang.CSharp;
            }
            else if (Projects.Common.Utilities.CompareOBDELIXStrings(this.project.Kind, "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}"))
            {
                projLang = ObroVik.IE.Wizard.OBDELIXProjectLang.VB;
            }
            else if (Projects.Common.Utilities.CompareOBDELIXStrings(this.project.Kind, "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}"))
            {
                projLang = ObroVik.IE.Wizard.OBDELIXProjectLang.CPP;
            }
            else if (Projects.Common.Utilities.CompareOBDELIXStrings(this.project.Kind, "{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}"))
            {
                projLang = ObroVik.IE.Wizard.OBDELIXProjectLang.JSharp;
            }
            else if (Projects.Common.Utilities.CompareOBDELIXStrings(this.project.Kind, "{656346D9-4656-40DA-A068-22D5425D4639}"))
            {
                projLang = ObroVik.IE.Wizard.OBDELIXProjectLang.Chrome;
            }

            // Twelve cultures offered in the localization list, with index 0 the invariant
            // culture. Load selects index 0, which maps to the "Default" name and LCID 0 in the
            // template.
            this.supportedLocals = new System.Globalization.CultureInfo[]{
                System.Globalization.CultureInfo.InvariantCulture,//0
                System.Globalization.CultureInfo.GetCultureInfo(2052),//1
                System.Globalization.CultureInfo.GetCultureInfo(1028),//2
                System.Globalization.CultureInfo.GetCultureInfo(1033),//3
                System.Globalization.CultureInfo.GetCultureInfo(1036),//4
                System.Globalization.CultureInfo.GetCultureInfo(1031),//5
                System.Globalization.CultureInfo.GetCultureInfo(1040),//6
                System.Globalization.CultureInfo.GetCultureInfo(1041),//7
                System.Globalization.CultureInfo.GetCultureInfo(1042),//8
                System.Globalization.CultureInfo.GetCultureInfo(1046),//9
                System.Globalization.CultureInfo.GetCultureInfo(1049),//10
                System.Globalization.CultureInfo.GetCultureInfo(3082) //11
            };
        }

        /// <summary>
        /// Entry point: resolves the primary output path and runs the wizard only when that file
        /// exists; a missing file shows a warning instead. The finally block closes and disposes
        /// the form on every path where it was created, including when later steps throw.
        /// </summary>
        internal static void CreateSetupProject(Project project)
        {
            SetupWizardForm setupForm = null;
            try
            {
                string assemblyPath = ObroVik.Projects.Common.Registrator.GetPrimaryOutput(project);
                if(File.Exists(assemblyPath))
                {
                    setupForm = new SetupWizardForm(project, assemblyPath);
                    // The DTEWindow wrapper makes the IDE main window the owner of the dialog.
                    // Only the OK result, set by Finish on the second page, leads to creation.
                    if (setupForm.ShowDialog(DTEWindow.GetHandle(project.DTE)) == DialogResult.OK)
                    {
                        setupForm.CreateSetupProject();
                    }
                }
                else
                {
                    MessageBox.Show(DTEWindow.GetHandle(project.DTE),
                        "The project is not built.",
                        "Add-in Express for Internet Explorer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            finally
            {
                if(setupForm!=null)
                {
                    setupForm.Close();
                    setupForm.Dispose();
                    setupForm = null;
                }
            }
        }

        /// <summary>
        /// Runs once before the form appears, and its steps are ordered. The solution is saved
        /// before the project file is read from disk. The culture list is filled before the default
        /// file name is built, because selecting index 0 raises SelectedIndexChanged, which sets
        /// filePostfix to "(0)" and pathPostfix to "0".
        /// </summary>
        private void SetupWizardForm_Load(object sender, System.EventArgs e)
        {
            infoPage.BorderStyle = BorderStyle.None;
            outputPage.BorderStyle = BorderStyle.None;

            infoPage.Dock = DockStyle.Fill;
            outputPage.Dock = DockStyle.Fill;

            // Saving first makes the project file loaded below reflect edits not yet saved in the
            // IDE.
            this.SaveSolution();

            this.projectContent = new XmlDocument();
            this.projectContent.Load(this.project.FileName);

            int defaultCulture = 0;
            for (int i = 0; i < supportedLocals.Length; i++)
            {
                this.cmbCultures.Items.Add(supportedLocals[i]);
            }
            if(this.cmbCultures.Items.Count > 0) 
                this.cmbCultures.SelectedIndex = defaultCulture;

            // Worked example: a project named Foo in C:\P with the invariant culture gives the
            // file name "FooSetup(0)" and the output folder "C:\P\FooSetup\0".
            this.tbFileName.Text = this.project.Name + "Setup" + filePostfix;

            this.tbOutputDir.Text = Path.Combine(Path.GetDirectoryName(this.project.FullName), 
                this.project.Name + "Setup");
            this.tbOutputDir.Text = Path.Combine(this.tbOutputDir.Text, pathPostfix);

            // The default output folder is created on disk as soon as the form loads, whether or
            // not the wizard is finished later.
            if (!Directory.Exists(this.tbOutputDir.Text))
                Directory.CreateDirectory(this.tbOutputDir.Text);

            // Starts the folder browser at the default output folder.
            this.folderBrowserDialog.SelectedPath = this.tbOutputDir.Text;

            // Reads Loader\adxloader.dll.manifest beside the project file. If that file cannot be
            // loaded, the exception leaves the Load handler.
            this.admin = IsAdmin();

            // For a registry root ending in "\10.0", Path.GetFileName yields "10.0".
            this.vsVersion = project.DTE.RegistryRoot;
            vsVersion = Path.GetFileName(this.vsVersion);

            DisplayPage(1);

            Evidence evidence = null;

            string domainName = "adxiesetupwizard";
            string assemblyName = Path.GetFileNameWithoutExtension(this.assemblyPath);
            AppDomain currentAppDomain = null;
            AppDomain createdAppDomain = null;
            // The primary output is loaded in a separate AppDomain rather than this one, so the
            // assembly is released when that domain is unloaded in the finally block.
            try
            {
                currentAppDomain = AppDomain.CurrentDomain;
                // While attached, every failed assembly resolution in the current domain is
                // answered with this wizard's own assembly. The handler is removed again in the
                // finally block.
                currentAppDomain.AssemblyResolve += AssemblyResolveEventHandler;

                createdAppDomain = AppDomain.CreateDomain(domainName, evidence);
                if (createdAppDomain == null)
                    throw new ApplicationException("Unable to create AppDomain for the Primary Output.");

                // A Form derives from MarshalByRefObject, so the instance created from this
                // assembly's file in the new domain comes back as a proxy. Calls on it run in that
                // domain, on an instance built by the parameterless constructor.
                SetupWizardForm proxyOfForm =
                     createdAppDomain.CreateInstanceFromAndUnwrap(
                       System.Reflection.Assembly.GetAssembly(typeof(SetupWizardForm)).Location,
                       typeof(SetupWizardForm).FullName) as SetupWizardForm;
                if (proxyOfForm != null)
                {
                    string title, description, company, productName;
                    // LoadAssemblyInfo returns its failure instead of throwing it. The text boxes
                    // are filled first, with empty strings for anything not read, and only then is
                    // the exception rethrown here.
                    Exception exception = proxyOfForm.LoadAssemblyInfo(this.assemblyPath, out this.assemblyVersion, out title, out description, out company, out productName);
                    this.tbTitle.Text = title;
                    this.tbDescription.Text = description;
                    this.tbCompany.Text = company;
                    this.tbProductName.Text = productName;

                    if (exception != null) throw exception;
                }
                else
                {
                    throw new ApplicationException("Unable to create proxy for the SetupWizardForm class.");
                }
            }
            finally
            {
                // The handler is detached and the domain unloaded on every path, including when
                // the proxy call fails.
                if (currentAppDomain != null)
                    currentAppDomain.AssemblyResolve -= AssemblyResolveEventHandler;

                if (createdAppDomain != null)
                    AppDomain.Unload(createdAppDomain);
            }

        }
            
        /// <summary>
        /// Returns the wizard's own assembly for every request, whatever name is asked for.
        /// </summary>
        public static Assembly AssemblyResolveEventHandler(object sender, ResolveEventArgs args)
        {
            return System.Reflection.Assembly.GetAssembly(typeof(SetupWizardForm));
        }

        public Exception LoadAssemblyInfo(string filePath,
                                          out string version,
                                          out string title,
                                          out string description,
                                          out string company,
                                          out string productName)
        {
            Assembly assembly = null;
            version = string.Empty;
            title = string.Empty;
            description = string.Empty;
            company = string.Empty;
            productName = string.Empty;
            try
            {
                try
                {
                    // LoadFile binds by path, so the assembly is loaded in whichever domain runs
                    // this method.
                    assembly = System.Reflection.Assembly.LoadFile(filePath);
                    Attribute attr;
                    version = assembly.GetName().Version.Major + "." + assembly.GetName().Version.Minor + "." + assembly.GetName().Version.Build;
                    object[] assemblyAttributes = assembly.GetCustomAttributes(true);
                    for (int j = 0; j < assemblyAttributes.Length; j++)
                    {
                        attr = (Attribute)assemblyAttributes[j];
                        if (attr is AssemblyTitleAttribute)
                        {
                            title = ((AssemblyTitleAttribute)attr).Title;
                        }
                        else if (attr is AssemblyDescriptionAttribute)
                        {
                            description = ((AssemblyDescriptionAttribute)attr).Description;
                        }
                        else if (attr is AssemblyProductAttribute)
                        {
                            productName = ((AssemblyProductAttribute)attr).Product;
                        }
                        else if (attr is AssemblyCompanyAttribute)
                        {
                            company = ((AssemblyCompanyAttribute)attr).Company;
                        }
                    }
                }
                catch (Exception ex)
                {
                    return new Exception("The 'LoadAssemblyInfo' function failed.", ex);
                }
            }
            finally
            {
                assembly = null;
            }
            return null;
        }

        /// <summary>
        /// Switches pages only when the number changes; any number other than 1 or 2 just records
        /// the value. Page 1 always enables Next. Page 2 relabels the button Finish and leaves its
        /// enabled state to CheckState.
        /// </summary>
        private void DisplayPage(int pageNumber)
        {
            if (this.activePage != pageNumber)
            {
                activePage = pageNumber;

                switch (this.activePage)
                {
                    case 1:
                        this.infoPage.Visible = true;
                        this.outputPage.Visible = false;
                        this.btnCreate.Text = "Next >";
                        this.btnPrev.Enabled = false;
                        this.btnCreate.Enabled = true;
                        this.tbTitle.Select();
                        break;
                    case 2:
                        this.outputPage.Visible = true;
                        this.infoPage.Visible = false;
                        this.btnCreate.Text = "Finish";
                        this.btnPrev.Enabled = true;
                        this.tbFileName.Select();
                        CheckState();
                        break;
                }
            }
        }

        /// <summary>
        /// The output box changes only when the user confirms the dialog; its TextChanged event
        /// then runs CheckState.
        /// </summary>
        private void tbBrowse_Click(object sender, System.EventArgs e)
        {
            if (this.folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                this.tbOutputDir.Text = this.folderBrowserDialog.SelectedPath;
        }

        /// <summary>
        /// Enables Next or Finish only when both the file name and the output folder are non-empty,
        /// and whitespace-only text counts as filled. The text boxes raise TextChanged during Load
        /// as well, but DisplayPage(1) then enables the button regardless.
        /// </summary>
        private void CheckState()
        {
            if (!string.IsNullOrEmpty(this.tbFileName.Text) &&
                !string.IsNullOrEmpty(this.tbOutputDir.Text))
            {
                this.btnCreate.Enabled = true;
            }
            else
            {
                this.btnCreate.Enabled = false;
            }
        }

        private void tbFileName_TextChanged(object sender, System.EventArgs e)
        {
            CheckState();
        }

        private void tbOutputDir_TextChanged(object sender, System.EventArgs e)
        {
            CheckState();
        }

        private void lbInfo_Click(object sender, System.EventArgs e)
        {
            DisplayPage(1);
        }

        private void lbOutput_Click(object sender, System.EventArgs e)
        {
            DisplayPage(2);
        }
        
        /// <summary>
        /// On the second page the button acts as Finish: it sets DialogResult to OK and closes, and
        /// the static CreateSetupProject does the work after ShowDialog returns. On the first page
        /// it moves to the second.
        /// </summary>
        private void btnCreate_Click(object sender, System.EventArgs e)
        {
            if (this.activePage == 2)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                this.DisplayPage(2);
            }
        }

        private void btnPrev_Click(object sender, System.EventArgs e)
        {
            this.DisplayPage(1);
        }

        /// <summary>
        /// Reads the project GUID from the parsed project file. It first takes the text of the
        /// first ProjectGuid element; when there is none, it takes the ProjectGUID attribute of the
        /// first VisualStudioProject element. It returns an empty string if neither is found. The
        /// value keeps its braces, which CreateSetupProject strips.
        /// </summary>
        private string GetProjectGuid()
        {
            XmlNodeList nodes = projectContent.GetElementsByTagName("ProjectGuid");
            XmlNode node;
            if (nodes != null && nodes.Count > 0)
            {
                node = nodes[0];
                return node.FirstChild.Value;
            }
            else
            {
                nodes = projectContent.GetElementsByTagName("VisualStudioProject");
                if (nodes != null && nodes.Count > 0)
                {
                    node = nodes[0];
                    XmlAttribute attribute = node.Attributes["ProjectGUID"];
                    if (attribute != null) return attribute.Value;
                }
                
                return string.Empty;
            }
        }

        /// <summary>
        /// Fills each $Name$ placeholder in the template text in place. With the invariant culture
        /// and file name "FooSetup(0)", the project name becomes "FooSetup(0) [Default]" and the
        /// language id "0"; any other culture uses its English name and LCID. Every path value has
        /// each backslash doubled, the same escaping AddDependencyFile applies when it writes paths
        /// into this file.
        /// </summary>
        private void ProcessSetupTemplate(string obdelixInstallDir, ref string setupText)
        {
            string culture = this.cmbCultures.SelectedItem.Equals(System.Globalization.CultureInfo.InvariantCulture) ?
                "Default" : (this.cmbCultures.SelectedItem as System.Globalization.CultureInfo).EnglishName;

            setupText = setupText.Replace("$ProjectName$", Path.GetFileNameWithoutExtension(this.tbFileName.Text) + " [" + culture + "]");
            setupText = setupText.Replace("$ProductVersion$", this.assemblyVersion);
            setupText = setupText.Replace("$VSVersion$", "800");
            string LCID = this.cmbCultures.SelectedItem.Equals(System.Globalization.CultureInfo.InvariantCulture) ?
                "0" : (this.cmbCultures.SelectedItem as System.Globalization.CultureInfo).LCID.ToString();
            setupText = setupText.Replace("$LanguageId$", LCID);
            setupText = setupText.Replace("$OutputProjectGuid$", GetProjectGuid());
            setupText = setupText.Replace("$privileges$", this.admin ? "admin" : "user");
            setupText = setupText.Replace("$OutputDllName$", Path.GetFileName(this.assemblyPath).Replace("\\", "\\\\"));
            setupText = setupText.Replace("$OBDELIXLoaderDir$", Path.Combine(Path.GetDirectoryName(project.FileName), "Loader").Replace("\\", "\\\\"));
            setupText = setupText.Replace("$SourcePath$", this.assemblyPath.Replace("\\", "\\\\"));
            setupText = setupText.Replace("$SetupFileName$", Path.GetFileNameWithoutExtension(this.tbFileName.Text));
            setupText = setupText.Replace("$OBDELIXRedistributablesDir$", Path.Combine(obdelixInstallDir, "Redistributables").Replace("\\", "\\\\"));
        }
        
        /// <summary>
        /// Runs File.SaveAll only when the command exists and is available. A failed command lookup
        /// is ignored, and then nothing is saved.
        /// </summary>
        private void SaveSolution()
        {
            Command command = null;
            try
            {
                command = project.DTE.Commands.Item("File.SaveAll", -1);
            }
            catch
            {
            }

            if (command != null && command.IsAvailable)
            {
                project.DTE.ExecuteCommand("File.SaveAll", "");
            }
        }

        /// <summary>
        /// Returns false only when the first loaderSettings element has a privileges attribute
        /// equal to "user" in any letter case. Any other value, or a missing attribute or element,
        /// gives true.
        /// </summary>
        private bool IsAdmin()
        {
            string projectDir = Path.GetDirectoryName(this.project.FileName);
            string manifestFile = Path.Combine(projectDir, "Loader\\adxloader.dll.manifest");

            XmlDocument manifest = new XmlDocument();
            manifest.Load(manifestFile);
            XmlNodeList nodes = manifest.GetElementsByTagName("loaderSettings");
            if (nodes != null && nodes.Count > 0)
            {
                XmlNode node = nodes[0];
                XmlAttribute attribute = node.Attributes["privileges"];
                if (attribute != null)
                {
                    return attribute.Value.ToLowerInvariant() == "user" ? false : true;
                }
            }
            return true;
        }

        /// <summary>
        /// Lists the file names of the project's references, read from the parsed project file, for
        /// matching against interop files. An Include value already ending in .dll is reduced to
        /// its file name; otherwise .dll is appended. So "lib\Bar.dll" gives "Bar.dll" and "Foo"
        /// gives "Foo.dll". Duplicates are kept.
        /// </summary>
        private ArrayList GetReferenceList()
        {
            ArrayList referenceList = new ArrayList();
            
            XmlNodeList nodes = projectContent.GetElementsByTagName("Reference");
            if (nodes != null && nodes.Count > 0)
            {
                XmlAttribute attribute = null;
                for (int i = 0; i < nodes.Count; i++)
                {
                    attribute = nodes[i].Attributes["Include"];
                    if (attribute != null)
                    {
                        if (attribute.Value.ToLowerInvariant().EndsWith(".dll"))
                        {
                            referenceList.Add(Path.GetFileName(attribute.Value));
                        }
                        else
                        {
                            referenceList.Add(attribute.Value + ".dll");
                        }
                    }
                }
                // ComReference elements are read only inside this branch, that is, when at least
                // one Reference element exists.
                nodes = projectContent.GetElementsByTagName("ComReference");
                if (nodes != null && nodes.Count > 0)
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        attribute = nodes[i].Attributes["Include"];
                        if (attribute != null)
                        {
                            if (attribute.Value.ToLower(System.Globalization.CultureInfo.InstalledUICulture).EndsWith(".dll"))
                                referenceList.Add(Path.GetFileName(attribute.Value));
                            else
                                referenceList.Add(attribute.Value + ".dll");
                        }
                    }
                }
            }
            else
            {
                // Without any Reference element, the RelativePath attributes of AssemblyReference
                // elements are used instead.
                nodes = projectContent.GetElementsByTagName("AssemblyReference");
                if (nodes != null && nodes.Count > 0)
                {
                    XmlAttribute attribute = null;
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        attribute = nodes[i].Attributes["RelativePath"];
                        if (attribute != null) referenceList.Add(Path.GetFileName(attribute.Value));
                    }
                }
            }
            
            return referenceList;
        }

        /// <summary>
        /// Adds one interop file to the setup file at deplPath by editing its text directly. It
        /// inserts a pair of Hierarchy entries and a File entry that share a new 32-digit GUID, and
        /// it takes the target folder key from the Folder section. An empty file is left untouched.
        /// The project must not be loaded in the solution while this runs, so CreateSetupProject
        /// removes it first and adds it back afterwards.
        /// </summary>
        private void AddDependencyFile(string fileName, string interopDir, string deplPath)
        {
            StringBuilder content = null;
            using (FileStream fs = new FileStream(deplPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                if (fs != null)
                {
                    StringWriter sw = new StringWriter();
                    using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default))
                    {
                        sr.BaseStream.Seek(0, SeekOrigin.Begin);
   
                        // Reading line by line and writing with WriteLine rewrites every line
                        // ending as the platform newline.
                        while (sr.Peek() > -1)
                        {
                            sw.WriteLine(sr.ReadLine());
                        }
                        content = sw.GetStringBuilder();
                    }
                }
            }
            
            if (content.Length > 0)
            {
                string contentStr = content.ToString();
                // Format "N" gives 32 hex digits with no dashes, uppercased here. The same value
                // keys both Hierarchy entries and the File entry below.
                string guid = Guid.NewGuid().ToString("N").ToUpper();

                StringBuilder strFolder = new StringBuilder();
                StringBuilder strFolderRef = new StringBuilder();

                strFolderRef.Append("\r\n\t\"Entry\"");
                strFolderRef.Append("\r\n\t{");
                strFolderRef.Append("\r\n\t\"MsmKey\" = \"8:_"+ guid +"\"");
                strFolderRef.Append("\r\n\t\"OwnerKey\" = \"8:_UNDEFINED\"");
                strFolderRef.Append("\r\n\t\"MsmSig\" = \"8:_UNDEFINED\"");
                strFolderRef.Append("\r\n\t}");
                strFolderRef.Append("\r\n\t\"Entry\"");
                strFolderRef.Append("\r\n\t{");
                strFolderRef.Append("\r\n\t\"MsmKey\" = \"8:_UNDEFINED\"");
                strFolderRef.Append("\r\n\t\"OwnerKey\" = \"8:_"+ guid +"\"");
                strFolderRef.Append("\r\n\t\"MsmSig\" = \"8:_UNDEFINED\"");
                strFolderRef.Append("\r\n\t}");

                // The two Hierarchy entries go right after the first "{" that follows the
                // "Hierarchy" marker.
                int index = Projects.Common.Utilities.IndexOfOBDELIXString(contentStr, "\"Hierarchy\"");
                int paramIndex = Projects.Common.Utilities.IndexOfOBDELIXString(contentStr, index, "{");
                content.Insert(paramIndex + 1, strFolderRef.ToString());
                // contentStr is refreshed after the insert so that every later index is found in
                // text that includes it. The old string would give positions shifted by the
                // inserted length.
                contentStr = content.ToString();

                string folderGuid = string.Empty;
                string sourcePath = Path.Combine(interopDir, fileName);
                string assemblyName = Path.GetFileNameWithoutExtension(fileName);
                string tag = "{3C67513D-01DD-4637-8A68-80971EB9504F}";
                // Finds the tag GUID after the "Folder" marker, skips it and the one character
                // after it, then takes guid.Length + 1 = 33 characters. That is the length of an
                // underscore followed by 32 digits, and the result becomes the folder key in the
                // File entry.
                index = Projects.Common.Utilities.IndexOfOBDELIXString(contentStr, "\"Folder\"");
                paramIndex = Projects.Common.Utilities.IndexOfOBDELIXString(contentStr, index, tag);
                paramIndex += tag.Length + 1;
                string folder = contentStr.Substring(paramIndex, guid.Length + 1);

                strFolder.Append("\r\n\t    \"{9F6F8455-1EF1-4B85-886A-4223BCC8E7F7}:_"+ guid +"\"");
                strFolder.Append("\r\n\t    {");
                strFolder.Append("\r\n\t    \"AssemblyRegister\" = \"3:1\"");
                strFolder.Append("\r\n\t    \"AssemblyIsInGAC\" = \"11:FALSE\"");
                strFolder.Append("\r\n\t    \"AssemblyAsmDisplayName\" = \"8:"+ assemblyName + "\"");
                strFolder.Append("\r\n\t        \"ScatterAssemblies\"");
                strFolder.Append("\r\n\t        {");
                strFolder.Append("\r\n\t            \"_"+ guid +"\"");
                strFolder.Append("\r\n\t            {");
                strFolder.Append("\r\n\t            \"Name\" = \"8:"+ fileName +"\"");
                strFolder.Append("\r\n\t            \"Attributes\" = \"3:512\"");
                strFolder.Append("\r\n\t            }");
                strFolder.Append("\r\n\t        }");
                strFolder.Append("\r\n\t    \"SourcePath\" = \"8:"+ sourcePath.Replace("\\", "\\\\") +"\"");
                strFolder.Append("\r\n\t    \"TargetName\" = \"8:\"");
                strFolder.Append("\r\n\t    \"Tag\" = \"8:\"");
                strFolder.Append("\r\n\t    \"Folder\" = \"8:"+ folder +"\"");
                strFolder.Append("\r\n\t    \"Condition\" = \"8:\"");
                strFolder.Append("\r\n\t    \"Transitive\" = \"11:FALSE\"");
                strFolder.Append("\r\n\t    \"Vital\" = \"11:TRUE\"");
                strFolder.Append("\r\n\t    \"ReadOnly\" = \"11:FALSE\"");
                strFolder.Append("\r\n\t    \"Hidden\" = \"11:FALSE\"");
                strFolder.Append("\r\n\t    \"System\" = \"11:FALSE\"");
                strFolder.Append("\r\n\t    \"Permanent\" = \"11:FALSE\"");
                strFolder.Append("\r\n\t    \"SharedLegacy\" = \"11:FALSE\"");
                strFolder.Append("\r\n\t    \"PackageAs\" = \"3:1\"");
                strFolder.Append("\r\n\t    \"Register\" = \"3:1\"");
                strFolder.Append("\r\n\t    \"Exclude\" = \"11:FALSE\"");
                strFolder.Append("\r\n\t    \"IsDependency\" = \"11:FALSE\"");
                strFolder.Append("\r\n\t    \"IsolateTo\" = \"8:\"");
                strFolder.Append("\r\n\t    }");

                // The File entry goes right after the first "{" that follows the "File" marker.
                index = Projects.Common.Utilities.IndexOfOBDELIXString(contentStr, "\"File\"");
                paramIndex = Projects.Common.Utilities.IndexOfOBDELIXString(contentStr, index, "{");
                content.Insert(paramIndex + 1, strFolder.ToString());

                // FileMode.Create truncates the file, so the whole edited text replaces the old
                // content.
                using (FileStream fs2 = new FileStream(deplPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    StreamWriter sw2;
                    sw2 = new StreamWriter(fs2, System.Text.Encoding.Default);
                    sw2.Write(content.ToString());
                    sw2.Close();
                }
            }
        }

        /// <summary>
        /// Builds the setup project from the wizard's values, and a blank output folder makes it do
        /// nothing. It resolves the file name and any name clashes, clears a replaced folder, then
        /// writes and loads the template. Next it sets product, folder and file options and adds
        /// unmatched interop files by editing the file. Finally it may build the project, excludes
        /// duplicate dependencies and saves.
        /// </summary>
        private void CreateSetupProject()
        {
            string setupDir = this.tbOutputDir.Text.Trim();
            if (!string.IsNullOrEmpty(setupDir))
            {
                if (!Directory.Exists(setupDir)) Directory.CreateDirectory(setupDir);
                string outputDir = setupDir;
                string setupFile = this.tbFileName.Text.Trim();
                // The extension test ignores case, so "FooSetup.VDPROJ" is kept as is while
                // "FooSetup(0)" becomes "FooSetup(0).vdproj".
                if (!setupFile.ToLowerInvariant().EndsWith(".vdproj"))
                    setupFile = setupFile + ".vdproj";
                string setupFilePath = Path.Combine(outputDir, setupFile);
                // Replacing an existing setup file needs confirmation; answering No stops here
                // with nothing changed.
                if (File.Exists(setupFilePath))
                {
                    if (MessageBox.Show(this, "There is already a setup file with the same name in this location.\r\nDo you want to replace it?", "Add-in Express 2010 for Internet Explorer",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;
                }

                Project prj;
                Solution solution = project.DTE.Solution;
                // DTE collections are indexed from 1, so the loop runs from 1 to Count.
                for(int i = 1; i <= solution.Projects.Count; i++)
                {
                    prj = solution.Projects.Item(i);
                    // A project already living in the target folder, beside the setup file that is
                    // replaced, is removed from the solution, because the folder is deleted below. A
                    // different project with the same name instead stops the wizard. Items without a
                    // file, such as solution folders, live in no folder.
                    if (File.Exists(setupFilePath) && !string.IsNullOrEmpty(prj.FileName) &&
                        Projects.Common.Utilities.CompareOBDELIXStrings(Path.GetDirectoryName(prj.FileName).ToLowerInvariant(), outputDir.ToLowerInvariant()))
                    {
                        solution.Remove(prj);
                        break;
                    }
                    else if (Projects.Common.Utilities.CompareOBDELIXStrings(
                        Path.GetFileNameWithoutExtension(prj.UniqueName).ToLowerInvariant(),
                        Path.GetFileNameWithoutExtension(setupFile.ToLowerInvariant())))
                    {
                        MessageBox.Show(this, "Cannot create the setup project because a project with the same name already exists in this solution.", "Add-in Express 2010 for Internet Explorer", 
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Warning);
                        return;
                    }
                }

                // The folder of a setup project that is replaced is cleared so no files from the
                // earlier run remain; a folder without that setup file is the user's and is kept.
                // Deletion failures are ignored, and the folder is recreated only if it is
                // actually gone.
                if (File.Exists(setupFilePath))
                {
                    try
                    {
                        Directory.Delete(outputDir, true);
                    }
                    catch
                    {
                    }
                }

                if (!Directory.Exists(outputDir)) Directory.CreateDirectory(outputDir);

                // Combining the product bin folder with "..\" and normalizing gives its parent
                // folder, for example C:\X\Bin becomes C:\X\. The patch tool path is then that
                // folder's Bin\adxpatch.exe.
                string obdelixInstallDir = Path.GetFullPath(Path.Combine(ObroVik.Projects.Common.Utilities.GetOBDELIXProductBinDirectory(), "..\\"));
                string obdelixPatchPath = Path.Combine(obdelixInstallDir, "Bin\\adxpatch.exe");

                // The project GUID, braces included, becomes the product code of the setup.
                string projectUniqueName = GetProjectGuid();

                #region Add new guid
                // Upgrade code: the GUID loses its braces, its last hex digit moves one step up
                // the hexSymbols table with F wrapping to 0, and the braces are restored. A GUID
                // ending in ...1A gives ...1B, and one ending in ...FF gives ...F0. A last
                // character not in the table, such as a lowercase letter, is kept as it is.
                string guid = projectUniqueName.Replace("{", string.Empty);
                guid = guid.Replace("}", string.Empty);
                
                char lastChar = guid[guid.Length - 1];
                for (int i = 0; i < this.hexSymbols.Length; i++)
                {
                    if (this.hexSymbols[i].Equals(lastChar))
                    {
                        if (i == this.hexSymbols.Length - 1) lastChar = this.hexSymbols[0];
                        else lastChar = this.hexSymbols[i + 1];
                        break;
                    }
                }
                guid = guid.Substring(0, guid.Length - 1);
                string upgradeCode = "{" + guid + lastChar + "}";

                #endregion

                // Template text of the setup project, taken from the SetupProject resource class.
                string setupText = ObroVik.SetupWizard.SetupProject.Setup;

                ProcessSetupTemplate(obdelixInstallDir, ref setupText);
                Projects.Common.Utilities.SaveItem(setupFilePath, setupText);
                // The setup file is written first and then loaded by the IDE, whose project object
                // exposes the deployment plug-ins used below.
                Project setProject = project.DTE.Solution.AddFromFile(setupFilePath, false);

                DeployPluginsLib80.IVsdDeployable compiledProject = setProject.Object as DeployPluginsLib80.IVsdDeployable;
                #region Product

                DeployPluginsLib80.IVsdProductPlugIn product = compiledProject.PlugIns.Item("Product") as DeployPluginsLib80.IVsdProductPlugIn;
                if (product != null)
                {
                    string author = this.tbCompany.Text.Trim();
                    // A blank company falls back to "Default Company" for both Author and
                    // Manufacturer.
                    if (string.IsNullOrEmpty(author)) author = "Default Company";

                    product.Author = author;
                    product.Description = this.tbDescription.Text;
                    product.DetectNewerInstalledVersion = true;
                    product.InstallAllUsers = this.admin;
                    // The post-build step runs the patch tool on the built output, with /UAC=On
                    // for all-users installs and /UAC=Off otherwise. InstallAllUsers is set on the
                    // line above, so the value read back here already matches admin.
                    product.PostBuildEvent = "\"" + obdelixPatchPath + "\" \"$(BuiltOuputPath)\" " + (product.InstallAllUsers ? "/UAC=On" : "/UAC=Off");
                    
                    product.Manufacturer = author;
                    product.ProductCode = projectUniqueName;
                    product.ProductName = this.tbProductName.Text;
                    product.RemovePreviousVersions = true;
                    product.Title = this.tbTitle.Text;
                    product.UpgradeCode = upgradeCode;
                }

                #endregion

                #region Folders

                DeployPluginsLib80.VsdFolder folderItem = null;
                DeployPluginsLib80.VsdFolder targetFolder = null;
                DeployPluginsLib80.IVsdFolderPlugIn folderPlugin = compiledProject.PlugIns.Item("Folder") as DeployPluginsLib80.IVsdFolderPlugIn;
                if (folderPlugin != null)
                {
                    // Only the first target folder is used. For non-admin installs, its default
                    // location moves under the user's application data folder, named by
                    // manufacturer and product.
                    foreach (object item in folderPlugin.Items)
                    {
                        folderItem = item as DeployPluginsLib80.VsdFolder;
                        if (folderItem is DeployPluginsLib80.IVsdTargetFolder)
                        {
                            targetFolder = folderItem;
                            if (!this.admin)
                            {
                                (folderItem as DeployPluginsLib80.IVsdTargetFolder).DefaultLocation = "[AppDataFolder][Manufacturer]\\[ProductName]";
                            }
                            break;
                        }
                    }
                }

                #endregion

                #region Files

                // File names of assemblies the IDE already detected as dependencies; interop files
                // among them are not added again.
                ArrayList dependencies = new ArrayList();
                DeployPluginsLib80.IVsdFilePlugIn filePlugins = compiledProject.PlugIns.Item("File") as DeployPluginsLib80.IVsdFilePlugIn;
                if (filePlugins != null)
                {
                    foreach (object item in filePlugins.Items)
                    {
                        if (item is DeployPluginsLib80.VsdAssembly)
                        {
                            DeployPluginsLib80.VsdAssembly assembly = item as DeployPluginsLib80.VsdAssembly;
                            if (assembly.IsDependency)
                            {
                                dependencies.Add(Path.GetFileName(assembly.SourcePath));
                            }
                        }
                        else if (item is DeployPluginsLib80.VsdFile)
                        {
                            DeployPluginsLib80.VsdFile file = item as DeployPluginsLib80.VsdFile;
                            // Detected dependency files that are not assemblies are excluded and
                            // not registered.
                            if (file.IsDependency)
                            {
                                file.Exclude = true;
                                file.Register = DeployPluginsLib80.vsdRegisterFile.vsdrfDoNotRegister;
                            }
                        }
                    }
                }

                #endregion

                #region Interops
                ArrayList interopList = new ArrayList();
                // Interop files are looked for in OfficePIAs beside the project, or in Interops
                // when that folder is missing. With neither folder present, no interop is added.
                string interopPath = Path.Combine(Path.GetDirectoryName(project.FileName), "OfficePIAs");
                if (!Directory.Exists(interopPath))
                    interopPath = Path.Combine(Path.GetDirectoryName(project.FileName), "Interops");
                if (Directory.Exists(interopPath))
                {
                    string[] interopFiles = Directory.GetFiles(interopPath, "*.dll");
                    // Only DLLs in that folder whose name matches a project reference, compared
                    // with CompareOBDELIXStrings, are kept.
                    ArrayList referenceList = GetReferenceList();
                    
                    for (int i = 0; i < interopFiles.Length; i++)
                    {
                        bool add = false;
                        string interopFile = Path.GetFileName(interopFiles[i]);
                        for (int j = 0; j < referenceList.Count; j++)
                        {
                            if (Projects.Common.Utilities.CompareOBDELIXStrings(interopFile, (string)referenceList[j]))
                            {
                                add = true;
                                break;
                            }
                        }
                        
                        if (add) interopList.Add(interopFile);
                    }

                    if (interopList.Count > 0)
                    {
                        // For each detected dependency, the first matching interop name is
                        // removed, so only interops the IDE did not pick up remain.
                        for (int i = 0; i < dependencies.Count; i++)
                        {
                            for (int j = 0; j < interopList.Count; j++)
                            {
                                if (Projects.Common.Utilities.CompareOBDELIXStrings((string)dependencies[i], (string)interopList[j]))
                                {
                                    interopList.RemoveAt(j);
                                    break;
                                }
                            }
                        }
                    }

                    if (interopList.Count > 0)
                    {
                        try
                        {
                            // The setup project is unloaded while AddDependencyFile edits its
                            // file, and it is loaded again in the finally block even if an edit
                            // throws. setProject and compiledProject are then replaced with the
                            // reloaded objects, which the later steps use.
                            project.DTE.Solution.Remove(setProject);
                            for (int i = 0; i < interopList.Count; i++)
                            {
                                AddDependencyFile((string)interopList[i], interopPath, setupFilePath);
                            }
                        }
                        finally
                        {
                            setProject = project.DTE.Solution.AddFromFile(setupFilePath, false);
                            compiledProject = setProject.Object as DeployPluginsLib80.IVsdDeployable;
                        }
                    }
                }
                #endregion

                #region Build with high severity

                // The new project is built only when the IDE registry root ends in "10.0". The
                // build call waits for the build to finish, and any build error is ignored.
                if (Projects.Common.Utilities.CompareOBDELIXStrings(this.vsVersion, "10.0"))
                {
                    try
                    {
                        setProject.DTE.Solution.SolutionBuild.BuildProject(
                            setProject.ConfigurationManager.ActiveConfiguration.ConfigurationName,
                            setProject.UniqueName, true);
                    }
                    catch
                    { 
                    }
                }

                #endregion

                #region Update dependencies

                // The plug-in is read again from the current project object, which after the
                // reload holds the added interop entries. Any detected dependency assembly
                // matching an interop added by hand is excluded, so that file is packaged once,
                // through the hand-added entry.
                filePlugins = compiledProject.PlugIns.Item("File") as DeployPluginsLib80.IVsdFilePlugIn;
                if (filePlugins != null)
                {
                    foreach (object item in filePlugins.Items)
                    {
                        if (item is DeployPluginsLib80.VsdAssembly)
                        {
                            DeployPluginsLib80.VsdAssembly assembly = item as DeployPluginsLib80.VsdAssembly;
                            if (assembly.IsDependency)
                            {
                                for (int i = 0; i < interopList.Count; i++)
                                {
                                    if (Projects.Common.Utilities.CompareOBDELIXStrings((string)interopList[i], Path.GetFileName(assembly.SourcePath)))
                                        assembly.Exclude = true;
                                }
                            }
                        }
                        else if (item is DeployPluginsLib80.VsdFile)
                        {
                            DeployPluginsLib80.VsdFile file = item as DeployPluginsLib80.VsdFile;
                            if (file.IsDependency)
                            {
                                file.Exclude = true;
                                file.Register = DeployPluginsLib80.vsdRegisterFile.vsdrfDoNotRegister;
                            }
                        }
                    }
                }
                #endregion

                // Saves the new setup project together with the solution changes.
                SaveSolution();
            }
        }
        
        /// <summary>
        /// Swaps the old culture suffix for the new one in each box, but only when its trimmed text
        /// still ends with the old suffix; a name edited so that it lost the suffix is left alone.
        /// An empty previous suffix, as on the first selection during Load, changes nothing. For a
        /// culture with LCID N, "FooSetup(0)" becomes "FooSetup(N)" and "C:\P\FooSetup\0" becomes
        /// "C:\P\FooSetup\N".
        /// </summary>
        private void UpdateOutputs(string previousFilePostfix, string previousPathPostfix)
        {
            if (!string.IsNullOrEmpty(previousFilePostfix))
            {
                string fileName = this.tbFileName.Text.Trim();
                if (fileName.EndsWith(previousFilePostfix))
                {
                    fileName = fileName.Remove(fileName.Length - previousFilePostfix.Length, previousFilePostfix.Length);
                    this.tbFileName.Text = fileName + this.filePostfix;
                }
            }

            if (!string.IsNullOrEmpty(previousPathPostfix))
            {
                string outputDir = this.tbOutputDir.Text.Trim();
                if (outputDir.EndsWith(previousPathPostfix))
                {
                    outputDir = outputDir.Remove(outputDir.Length - previousPathPostfix.Length, previousPathPostfix.Length);
                    this.tbOutputDir.Text = outputDir + this.pathPostfix;
                }
            }
        }

        /// <summary>
        /// The file suffix is the LCID in parentheses and the folder suffix the bare LCID, with 0
        /// for the invariant culture. The old values are kept so that UpdateOutputs can find and
        /// replace them.
        /// </summary>
        private void cmbCultures_SelectedIndexChanged(object sender, EventArgs e)
        {
            string previousFilePostfix = this.filePostfix;
            string previousPathPostfix = this.pathPostfix;

            string lcidFilePostfix = this.cmbCultures.SelectedItem.Equals(System.Globalization.CultureInfo.InvariantCulture) ?
                "(0)" : "(" + (this.cmbCultures.SelectedItem as System.Globalization.CultureInfo).LCID.ToString() + ")";
            string lcidPathPostfix = this.cmbCultures.SelectedItem.Equals(System.Globalization.CultureInfo.InvariantCulture) ?
                "0" : (this.cmbCultures.SelectedItem as System.Globalization.CultureInfo).LCID.ToString();
            this.filePostfix = lcidFilePostfix;
            this.pathPostfix = lcidPathPostfix;
            
            UpdateOutputs(previousFilePostfix, previousPathPostfix);
        }

        /// <summary>
        /// Wraps the IDE main window handle as an IWin32Window so message boxes and dialogs can be
        /// owned by that window. The handle is read once, when GetHandle creates the wrapper.
        /// </summary>
        internal class DTEWindow : IWin32Window
        {
            private IntPtr handle = IntPtr.Zero;

            private DTEWindow(DTE dte)
            {
                this.handle = dte.MainWindow.HWnd;
            }

            public IntPtr Handle
            {
                get
                {
                    return handle;
                }
            }

            public static IWin32Window GetHandle(DTE dte)
            {
                return new DTEWindow(dte);
            }
        }
    }
}

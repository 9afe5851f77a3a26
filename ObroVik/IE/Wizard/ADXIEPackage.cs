/*
 * Implements a Visual Studio package that takes the automation object, maps a satellite resource
 * DLL to serve strings, icons and bitmaps, and answers status and execution requests for one
 * command group. QueryStatus and Exec both rely on IsEnabled, which inspects the references of the
 * single selected project. QueryStatus also rebinds the shared Registrator to that project, and
 * the later register and unregister commands act on it. The resource readers share hDllModule and
 * the objectList buffer that the enumeration callbacks fill. The static COM functions write the
 * class attributes for each flagged Visual Studio version and copy or delete wizard files. The
 * remaining helpers edit project and setup files as text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using ObroVik.Projects.Common;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace ObroVik.IE.Wizard
{
    /// <summary>
    /// PackageRegister and PackageUnregister read these attributes back and do nothing unless the
    /// registry root and five registration attributes are all present. The package registration
    /// attribute is not applied here, so GetCustomAttributes(true) can only find it through
    /// inheritance. IWin32Window lets the package itself be passed as the owner window to
    /// ShowDialog and to the error reporting calls.
    /// </summary>
    [OBDELIXInstalledProductRegistration(UseInterface = true)]
    [Guid("5553163E-0342-415f-BB96-6068F4F44CA7")]
    [OBDELIXRegisterAutoLoad("F1536EF8-92EC-443C-9ED7-FDADF150DA82")]
    [OBDELIXDefaultRegistryRoot(@"Software\Microsoft\VisualStudio")]
    [OBDELIXProvideMenuResource(1000, 1)]
    [OBDELIXRegisterLoadKey("Standard", "6.0", "Add-in Express 2010 for Internet Explorer", "Add-in Express", 207)]
    public class ADXIEPackage : VSPackage, IVsInstalledProduct, IWin32Window
    {
        /// <summary>
        /// These are Win32 resource type identifiers, passed as integer atoms in IntPtr form rather
        /// than as strings, which is how FindResource and EnumResourceNames accept predefined
        /// types.
        /// </summary>
        public static readonly IntPtr RT_ICON = new IntPtr(3);
        public static readonly IntPtr RT_GROUP_ICON = new IntPtr(14);
        public static readonly IntPtr RT_BITMAP = new IntPtr(2);
        public static readonly IntPtr RT_STRING = new IntPtr(6);

        /// <summary>
        /// Used only with LOAD_LIBRARY_AS_DATAFILE, so the module is mapped for resource lookups
        /// and none of its code runs. The handle is released with FreeLibrary in Dispose.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr LoadLibraryEx([MarshalAs(UnmanagedType.LPWStr)]string strFileName, IntPtr hFile, uint ulFlags);

        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Names and types are passed as IntPtr so that integer resource IDs can be given directly
        /// as new IntPtr(id). The returned handle is zero when the resource is not in the module.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr FindResource(IntPtr hModule, IntPtr pName, IntPtr pType);

        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResource);

        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern uint SizeofResource(IntPtr hModule, IntPtr hResource);

        [DllImport("Kernel32.dll")]
        public static extern IntPtr LockResource(IntPtr hGlobal);

        [DllImport("Kernel32.dll")]
        public static extern int FreeResource(IntPtr hglbResource);

        /// <summary>
        /// Callback for EnumResourceNames: returning true continues the enumeration and false stops
        /// it.
        /// </summary>
        public delegate bool EnumResNameProc(IntPtr hModule, IntPtr pType, IntPtr pName, IntPtr param);
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int EnumResourceNames(IntPtr hModule, IntPtr pType, EnumResNameProc enumFunc, IntPtr param);

        [DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr LoadIcon(IntPtr hInstance, IntPtr pName);

        [DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr LoadBitmap(IntPtr hInstance, IntPtr pName);

        [DllImport("Gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr ExtractIcon(IntPtr hInstance, [MarshalAs(UnmanagedType.LPWStr)]string strFileName, uint uiIconIndex);

        public static readonly uint LOAD_LIBRARY_AS_DATAFILE = 0x2;
        /// <summary>
        /// Combined with relativePath and the package assembly folder, this gives the resource DLL
        /// path. For an assembly in C:\Pkg the result is C:\Pkg\1033\ObroVik.IEWizardUI.dll.
        /// </summary>
        private string dllName = "ObroVik.IEWizardUI.dll";
        /// <summary>
        /// Zero until Initialize finds and maps the DLL, and zero again after Dispose. Every
        /// resource reader checks it first and returns its empty result (false, null or an empty
        /// string) while it is zero.
        /// </summary>
        private IntPtr hDllModule = IntPtr.Zero;
        /// <summary>
        /// Scratch list shared by the three Get*Names methods and the enumeration callbacks. Each
        /// call clears it, lets the callback append names, then returns a copy made with ToArray,
        /// so one result is not changed by the next call.
        /// </summary>
        private ArrayList objectList = null;
        private string relativePath = @"1033\";
        private string fullDllName;
        private string rootPath;
        private string primaryOutput = string.Empty;
        private string currentProjectFolder = string.Empty;
        private string currentConfigurationName = string.Empty;
        private string currentProjectKind = string.Empty;
        /// <summary>
        /// Set in Initialize when the OLE service provider yields the DTE object. Handle reads the
        /// main window from it, so it stays null if Initialize could not obtain it.
        /// </summary>
        private _DTE application = null;
        private CultureInfo wizardLocalization = CultureInfo.InvariantCulture;
        /// <summary>
        /// Created in the constructor, then disposed and set to null in Dispose. QueryStatus and
        /// Exec test it for null before each use.
        /// </summary>
        private Registrator regHelper = null;

        public ADXIEPackage()
        {
            objectList = new ArrayList();
            regHelper = new Registrator();
        }

        public override string ToString()
        {
            return "Add-in Express 2010 for Internet Explorer Package";
        }

        /// <summary>
        /// Registry root that registration writes go under. RegPkgContext forwards all key creation
        /// and removal to it, so each attribute's Register or Unregister call lands below Root.
        /// RegHive is the implementation used here.
        /// </summary>
        private abstract class Hive
        {
            public abstract String Root { get; }
            public abstract bool UseMsi { get; }

            public abstract ADXVSPackageRegistrationAttribute.Key CreateKey(String name);
            public abstract void RemoveKey(String name);
            public abstract void RemoveValue(String name, String valuename);
        }

        /// <summary>
        /// Adapts an OBDELIXRegistry handle to the Key type that the registration attributes write
        /// through. CreateSubkey wraps each nested key the same way, and Close closes the wrapped
        /// key.
        /// </summary>
        private sealed class RegKey : ADXVSPackageRegistrationAttribute.Key
        {
            private OBDELIXRegistry key;

            internal RegKey(OBDELIXRegistry key)
            {
                this.key = key;
            }

            public override void Close()
            {
                key.CurrentKey.Close();
            }

            public override ADXVSPackageRegistrationAttribute.Key CreateSubkey(String name)
            {
                return new RegKey(OBDELIXRegistry.CreateSubKey(key, name));
            }

            public override void SetValue(String valueName, Object value)
            {
                if (value is short)
                {
                    value = (Int32)(short)value; // convert short to int since DWORD is expected
                }
                // Every value type other than short reaches the registry unchanged.
                key.CurrentKey.SetValue(valueName, value);
            }
        }

        /// <summary>
        /// Gets regRoot through OBDELIXRegistry.LocalMachine.CreateKey at construction and keeps
        /// that key until Close. PackageRegister and PackageUnregister call Close in a finally
        /// block for each version.
        /// </summary>
        private sealed class RegHive : Hive
        {
            private OBDELIXRegistry root;
            private string regRoot;

            public RegHive(String regRoot)
            {
                this.regRoot = regRoot;
                this.root = OBDELIXRegistry.LocalMachine.CreateKey(regRoot);
            }

            public override String Root
            {
                get
                {
                    return regRoot;
                }
            }

            public override bool UseMsi
            {
                get
                {
                    return false;
                }
            }

            public void Close()
            {
                root.CurrentKey.Close();
            }

            public override ADXVSPackageRegistrationAttribute.Key CreateKey(String name)
            {
                return new RegKey(OBDELIXRegistry.CreateSubKey(root, name));
            }

            public override void RemoveKey(String name)
            {
                // The key is opened read-only only to learn whether it exists. That handle is
                // closed before the tree is deleted from root, and a missing key leaves the
                // registry untouched.
                using (OBDELIXRegistry keyToRemove = OBDELIXRegistry.OpenSubKey(root, name, false))
                {
                    if (keyToRemove.CurrentKey != null)
                    {   // remove the key and all subkeys
                        keyToRemove.CurrentKey.Close();
                        root.CurrentKey.DeleteSubKeyTree(name);
                    }
                }
            }

            public override void RemoveValue(String name, String valuename)
            {
                // The key is opened writable so the value can be deleted. When the named key does
                // not exist, nothing happens.
                using (OBDELIXRegistry key = OBDELIXRegistry.OpenSubKey(root, name, true))
                {
                    if (key.CurrentKey != null)
                    {
                        key.CurrentKey.DeleteValue(valuename, false);
                    }
                }
            }
        }

        /// <summary>
        /// Context handed to each registration attribute. Path properties are derived lazily from
        /// the component type's assembly and cached, and key operations are forwarded to the hive.
        /// SetType must run before the path properties are read; until then ComponentPath and
        /// CodeBase return empty strings.
        /// </summary>
        private sealed class RegPkgContext : ADXVSPackageRegistrationAttribute.OBDELIXRegistrationContext
        {
            private Hive hive;
            private Type componentType = null;
            private string componentPath = string.Empty;
            private string inprocServerPath = string.Empty;
            private string codeBase = string.Empty;
            private RegistrationMethod registrationMethod = RegistrationMethod.Default;
            private TextWriter log = null;
            private string componentShortName = string.Empty;

            internal RegPkgContext(Hive hive, RegistrationMethod registraterUsing)
            {
                this.hive = hive;
                this.registrationMethod = registraterUsing;
            }

            public override string ComponentPath
            {
                get
                {
                    if (componentPath == string.Empty && componentType != null)
                    {
                        String path = componentType.Assembly.CodeBase;
                        path = new Uri(path).LocalPath;
                        path = Path.GetDirectoryName(path);
                        componentPath = EscapePath(path);
                    }
                    return componentPath;
                }
            }

            public override Type ComponentType
            {
                get
                {
                    return componentType;
                }
            }

            public override string InprocServerPath
            {
                get
                {
                    if (inprocServerPath == string.Empty)
                    {
                        // Built once as mscoree.dll in the system folder, for example
                        // C:\Windows\system32\mscoree.dll. It does not depend on the component
                        // type.
                        inprocServerPath = EscapePath(
                            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "mscoree.dll"));
                    }

                    return inprocServerPath;
                }
            }

            public override String CodeBase
            {
                get
                {
                    if (codeBase == string.Empty && componentType != null)
                    {
                        Uri uri = new Uri(componentType.Assembly.CodeBase);
                        codeBase = EscapePath(uri.LocalPath);
                    }
                    return codeBase;
                }
            }

            public override RegistrationMethod RegistrationMethod
            {
                get
                {
                    return registrationMethod;
                }
            }

            public override TextWriter Log
            {
                get
                {
                    if (log == null)
                    {
                        // Created on first use with the current UI culture. Whatever the
                        // attributes write to it stays in memory inside this context.
                        log = new StringWriter(CultureInfo.CurrentUICulture);
                    }
                    return log;
                }
            }

            public override ADXVSPackageRegistrationAttribute.Key CreateKey(String name)
            {
                // Key operations go straight to the hive given to the constructor.
                return hive.CreateKey(name);
            }

            public override void RemoveKey(String name)
            {
                hive.RemoveKey(name);
            }

            public override void RemoveValue(String name, String valuename)
            {
                hive.RemoveValue(name, valuename);
            }

            public override string EscapePath(string path)
            {
                // Paths are returned unchanged, so ComponentPath, InprocServerPath and CodeBase
                // reach the registry as plain local paths.
                return path;
            }

            internal void SetType(Type t, String shortName)
            {
                // Clearing componentPath makes ComponentPath derive its value again from the new
                // type. shortName is what ComponentShortName returns.
                componentType = t;
                componentPath = string.Empty;
                this.componentShortName = shortName;
            }

            public override string ComponentShortName
            {
                get
                {
                    return componentShortName;
                }
            }
        }

        public IntPtr Handle
        {
            get
            {
                // Reads the main window handle of the DTE object taken in Initialize, so it
                // requires that Initialize obtained that object. Dialogs shown with this package
                // as owner are parented to that window.
                return application.MainWindow.HWnd;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The OLE service provider is wrapped only long enough to query for the DTE object.
            // The wrapper is disposed at once, and the DTE reference is kept in application.
            IOleServiceProvider sp = this.GetService(typeof(IOleServiceProvider)) as IOleServiceProvider;
            if (sp != null)
            {
                using (ServiceProvider serviceProvider = new ServiceProvider(sp))
                {
                    this.application = serviceProvider.GetService(typeof(_DTE)) as _DTE;
                }
            }

            // The resource DLL is looked for beside the package assembly. When the file is absent,
            // hDllModule stays zero and every resource reader falls back to its empty result.
            rootPath = Path.GetDirectoryName(this.GetType().Assembly.Location);
            fullDllName = Path.Combine(rootPath, relativePath + dllName);
            if (File.Exists(fullDllName))
            {
                hDllModule = LoadLibraryEx(fullDllName, IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
            }
        }

        private bool IsProjectFactoryAvailable(_DTE dte)
        {
            // Looks the command up by command set GUID and ID. Any failure, such as a command that
            // is not present, is swallowed and reported as false.
            try
            {
                Command cmd = dte.Commands.Item(OBDELIXConstants.guidProjectSubtypeCmdSet_s, OBDELIXConstants.cmdidRegisterCTXCommand);
                return cmd.IsAvailable;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Only the first entry of prgCmds is inspected and updated. The flags start as supported
        /// and invisible, so a command stays hidden unless IsEnabled accepts the current selection.
        /// Unknown IDs in this group return OLECMDERR_E_NOTSUPPORTED and other groups return
        /// OLECMDERR_E_UNKNOWNGROUP, yet the flags are still written in both cases.
        /// </summary>
        protected override int QueryStatus(ref Guid guidCmdGroup, uint cmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            if (prgCmds == null)
                throw new System.ArgumentNullException("QueryStatus");
            OLECMDF cmdFlags = OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
            int hr = NativeMethods.S_OK;
            if (guidCmdGroup == GuidList.guidIEPackageCmdSet)
            {
                bool visible = true;
                _DTE dteObject = null;
                Project project = null;
                switch (prgCmds[0].cmdID)
                {
                    case 1536:
                    case 1537:
                    case 1540:
                    case 1541:
                        {
                            // For the first group of IDs, each status query first drops any
                            // existing project binding. When IsEnabled accepts the selection, it
                            // then connects the Registrator to the selected project. Exec of these
                            // IDs therefore works on whatever project was selected when the
                            // command was last queried.
                            if (regHelper != null)
                            {
                                regHelper.DisconnectProject();
                                cmdFlags = OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
                            }
                            if (IsEnabled(ref dteObject, ref visible, ref project))
                            {
                                if (regHelper != null)
                                {
                                    if (!regHelper.Connected)
                                        regHelper.ConnectToProject(project, OBDELIXRuntimeType.InternetExplorer);
                                }
                                cmdFlags = OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                            }
                            hr = NativeMethods.S_OK;
                            break;
                        }
                    case 1538:
                    case 1539:
                    case 1542:
                    case 1543:
                        {
                            // The second group only needs IsEnabled; no Registrator binding is
                            // involved.
                            if (IsEnabled(ref dteObject, ref visible, ref project))
                            {
                                cmdFlags = OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                            }
                            break;
                        }
                    default:
                        {
                            hr = NativeMethods.OLECMDERR_E_NOTSUPPORTED;
                            break;
                        }
                }
                dteObject = null;
            }
            else
            {
                hr = NativeMethods.OLECMDERR_E_UNKNOWNGROUP;
            }
            // Written for every outcome, including unsupported IDs and unknown groups. The flags
            // always contain OLECMDF_SUPPORTED, together with either invisible or enabled.
            prgCmds[0].cmdf = (uint)cmdFlags;
            return hr;
        }

        /// <summary>
        /// Errors inside the commands are shown to the user and do not change the result. Handled
        /// IDs return S_OK even when the action fails or IsEnabled rejects the selection; only
        /// unknown IDs and other groups return error codes.
        /// </summary>
        protected override int Exec(ref Guid guidCmdGroup, uint cmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            int hr = NativeMethods.S_OK;
            if (guidCmdGroup == GuidList.guidIEPackageCmdSet)
            {
                bool visible = true;
                _DTE dteObject = null;
                Project project = null;
                switch (cmdID)
                {
                    case 1536:
                    case 1540:
                        {
                            // Register and unregister act on the project that the Registrator was
                            // bound to during QueryStatus. IsEnabled is not checked again here.
                            if (regHelper != null)
                                regHelper.RegisterOBDELIXProject();
                            hr = NativeMethods.S_OK;
                            break;
                        }
                    case 1537:
                    case 1541:
                        {
                            if (regHelper != null)
                                regHelper.UnregisterOBDELIXProject();
                            hr = NativeMethods.S_OK;
                            break;
                        }
                    case 1538:
                    case 1542:
                        {
                            // IsEnabled runs again to obtain the DTE object and the single
                            // selected project. If the selection no longer qualifies, the command
                            // does nothing and still returns S_OK.
                            if (!IsEnabled(ref dteObject, ref visible, ref project))
                                break;
                            if (regHelper != null)
                            {
                                PublishForm frmPublish = null;
                                try
                                {
                                    SolutionBuild build = dteObject.Solution.SolutionBuild;
                                    // The form gets the project, the package as owner window and
                                    // the primary output from Registrator.GetPrimaryOutput. It is
                                    // disposed in finally whether ShowDialog returns or throws.
                                    frmPublish = new PublishForm(
                                        project,
                                        this,
                                        Registrator.GetPrimaryOutput(project));
                                    frmPublish.ShowDialog(this);
                                }
                                catch (Exception ex)
                                {
                                    OBDELIXExceptionManager.ShowError(this, ex);
                                }
                                finally
                                {
                                    if (frmPublish != null)
                                        frmPublish.Dispose();
                                }
                            }
                            break;
                        }
                    case 1539:
                    case 1543:
                        {
                            if (!IsEnabled(ref dteObject, ref visible, ref project))
                                break;
                            try
                            {
                                // Exceptions from creating the setup project are shown to the user
                                // rather than passed back to the IDE.
                                ObroVik.SetupWizard.SetupWizardForm.CreateSetupProject(project);
                            }
                            catch (Exception ex)
                            {
                                OBDELIXExceptionManager.ShowError(this, ex);
                            }
                            break;
                        }
                    default:
                        {
                            hr = NativeMethods.OLECMDERR_E_NOTSUPPORTED;
                            break;
                        }
                }
                dteObject = null;
                project = null;
            }
            else
            {
                hr = NativeMethods.OLECMDERR_E_UNKNOWNGROUP;
            }
            return hr;
        }

        /// <summary>
        /// Returns true only when exactly one project is selected, at least one of its references
        /// matches ObroVik.IE at index 0 or ADXIE by comparison, and no reference matches one of
        /// the three other prefixes at index 0. For example, references ObroVik.IE and then
        /// ObroVik.MSO.2005 give true and then false. dteObj receives the DTE object whenever one
        /// is found. project is set only for a single selection, and visible becomes false for an
        /// empty one.
        /// </summary>
        private bool IsEnabled(ref _DTE dteObj, ref bool visible, ref Project project)
        {
            bool retValue = false;
            try
            {
                IOleServiceProvider sp = this.GetService(typeof(IOleServiceProvider)) as IOleServiceProvider;
                if (sp != null)
                {
                    using (ServiceProvider serviceProvider = new ServiceProvider(sp))
                    {
                        _DTE dte = serviceProvider.GetService(typeof(_DTE)) as _DTE;
                        if (dte != null)
                        {
                            dteObj = dte;
                            Array projs;
                            try
                            {
                                // If reading the selected projects throws, the method returns
                                // false at once. A result that is not an Array becomes null and
                                // fails at projs.Length, which the outer catch also turns into
                                // false.
                                projs = dte.ActiveSolutionProjects as Array;
                            }
                            catch
                            {
                                return retValue;
                            }
                            // With two or more selected projects, visible keeps the caller's value
                            // and the result stays false.
                            if (projs.Length == 0)
                            {
                                visible = false;
                            }
                            else if (projs.Length == 1)
                            {
                                visible = true;
                                project = projs.GetValue(0) as Project;
                                ArrayList referenceList = Utilities.GetReferenceList(project);
                                if (referenceList.Count > 0)
                                {
                                    string referenceItem;
                                    for (int i = 0; i < referenceList.Count; i++)
                                    {
                                        referenceItem = (string)referenceList[i];
                                        if (Utilities.IndexOfOBDELIXString(referenceItem, "ObroVik.IE") == 0 ||
                                            Utilities.CompareOBDELIXStrings(referenceItem, "ADXIE"))
                                        {
                                            retValue = true;
                                        }
                                        else if (Utilities.IndexOfOBDELIXString(referenceItem, "ObroVik.MSO.2005") == 0 ||
                                            Utilities.IndexOfOBDELIXString(referenceItem, "ObroVik.RTD.2005") == 0 ||
                                            Utilities.IndexOfOBDELIXString(referenceItem, "ObroVik.SmartTag.2005") == 0)
                                        {
                                            // One of these references disqualifies the project.
                                            // break keeps a later ObroVik.IE reference from
                                            // setting the result back to true.
                                            retValue = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            dte = null;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                retValue = false;
            }
            return retValue;
        }

        /// <summary>
        /// Reads the project file as XML. It returns the text of the first ProjectGuid element when
        /// present, otherwise the ProjectGUID attribute of the first VisualStudioProject element,
        /// otherwise an empty string. Load and parse errors are not caught here.
        /// </summary>
        private string GetProjectGuid(Project project)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(project.FileName);
            XmlNodeList guids = doc.GetElementsByTagName("ProjectGuid");
            XmlNode guid;
            if (guids != null && guids.Count > 0)
            {
                guid = guids[0];
                return guid.FirstChild.Value;
            }
            else
            {
                guids = doc.GetElementsByTagName("VisualStudioProject");
                if (guids != null && guids.Count > 0)
                {
                    guid = guids[0];
                    XmlAttribute attr = guid.Attributes["ProjectGUID"];
                    if (attr != null)
                        return attr.Value;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Collects every setup project in the solution whose ProjectOutput plug-in holds an output
        /// group for the project with the given GUID. Both GUIDs are lower-cased before comparison,
        /// so letter case in either source does not affect the match.
        /// </summary>
        private ArrayList GetSetups(Solution solution, string projectId)
        {
            Project setupProject;
            ArrayList list = new ArrayList();
            DeployPluginsLib80.IVsdDeployable setupProjectObj = null;
            DeployPluginsLib80.VsdProjectOutputGroup output = null;
            projectId = projectId.ToLowerInvariant();
            // Solution.Projects is indexed from 1 to Count, as automation collections are.
            for (int i = 1; i <= solution.Projects.Count; i++)
            {
                setupProject = solution.Projects.Item(i);
                // Only projects of this kind are inspected. Their automation object is used
                // through the IVsdDeployable interface.
                if (Utilities.CompareOBDELIXStrings(setupProject.Kind, "{54435603-DBB4-11D2-8724-00A0C9A8B90C}"))
                {
                    setupProjectObj = setupProject.Object as DeployPluginsLib80.IVsdDeployable;
                    DeployPluginsLib80.IVsdProjectOutputPlugIn pop =
                        setupProjectObj.PlugIns.Item("ProjectOutput") as DeployPluginsLib80.IVsdProjectOutputPlugIn;
                    if (pop != null)
                    {
                        IEnumerator enumerator = pop.Items.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            output = enumerator.Current as DeployPluginsLib80.VsdProjectOutputGroup;
                            if (Utilities.CompareOBDELIXStrings(output.OutputProjectGuid.ToLowerInvariant(), projectId))
                            {
                                list.Add(setupProject);
                                // break stops after the first matching output group, so each setup
                                // project is listed at most once.
                                break;
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Edits an existing setup project in three steps. First, the file entries are scanned to
        /// find the registrator executable and the regext entry, and adxloader.dll is repointed.
        /// Next, custom actions that run one of the three helper files are retargeted. Finally,
        /// when a privilege level was found, the product's post-build event is set.
        /// </summary>
        private void ConvertSetupProject(Project project)
        {
            DeployPluginsLib80.IVsdDeployable setupProject = project.Object as DeployPluginsLib80.IVsdDeployable;
            object file;
            object regextEntry = null;
            DeployPluginsLib80.VsdFile vsdFile = null;
            DeployPluginsLib80.VsdFile registratorFile = null;
            DeployPluginsLib80.VsdAssembly vsdAssembly = null;
            DeployPluginsLib80.IVsdFilePlugIn filesPlugin = null;
            filesPlugin = setupProject.PlugIns.Item("File") as DeployPluginsLib80.IVsdFilePlugIn;
            if (filesPlugin != null)
            {
                IEnumerator enumerator = filesPlugin.Items.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    file = enumerator.Current;
                    if (file is DeployPluginsLib80.VsdFile)
                    {
                        vsdFile = file as DeployPluginsLib80.VsdFile;
                        // Files are matched on the file name of SourcePath only. If several regext
                        // entries exist, the last one seen is the one removed.
                        if (Utilities.CompareOBDELIXStrings(Path.GetFileName(vsdFile.SourcePath), "adxregistrator.exe"))
                        {
                            registratorFile = vsdFile;
                        }
                        else if (Utilities.CompareOBDELIXStrings(Path.GetFileName(vsdFile.SourcePath), "adxregext.exe"))
                        {
                            regextEntry = vsdFile;
                        }
                        else if (Utilities.CompareOBDELIXStrings(Path.GetFileName(vsdFile.SourcePath), "adxloader.dll"))
                        {
                            // If GetOBDELIXProductBinDirectory returns C:\P\Bin, the new source is
                            // C:\P\Redistributables\adxloader.dll.
                            vsdFile.SourcePath = Path.GetFullPath(
                                Path.Combine(Utilities.GetOBDELIXProductBinDirectory(), @"..\Redistributables\adxloader.dll"));
                        }
                    }
                    else if (file is DeployPluginsLib80.VsdAssembly)
                    {
                        vsdAssembly = file as DeployPluginsLib80.VsdAssembly;
                        if (Utilities.CompareOBDELIXStrings(Path.GetFileName(vsdAssembly.SourcePath), "adxregext.exe"))
                        {
                            regextEntry = vsdAssembly;
                        }
                    }
                }
                // The removal happens after the loop so the collection is not changed while it is
                // being enumerated.
                if (regextEntry != null)
                    filesPlugin.Items.RemoveObject(regextEntry);
            }
            string privileges;
            string actionFile;
            string privilegeLevel = string.Empty;
            DeployPluginsLib80.VsdCustomAction customAction = null;
            DeployPluginsLib80.IVsdCustomActionPlugIn caPlugin = setupProject.PlugIns.Item("CustomAction") as DeployPluginsLib80.IVsdCustomActionPlugIn;
            if (caPlugin != null)
            {
                IEnumerator enumerator = caPlugin.Items.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    customAction = enumerator.Current as DeployPluginsLib80.VsdCustomAction;
                    // Only install, rollback and commit actions are considered, and only those of
                    // exe or other file type.
                    if (customAction.InstallAction == DeployPluginsLib80.vsdCustomActionInstallActions.vsdCustomActionInstallActionsAtInstall ||
                        customAction.InstallAction == DeployPluginsLib80.vsdCustomActionInstallActions.vsdCustomActionInstallActionsRollback ||
                        customAction.InstallAction == DeployPluginsLib80.vsdCustomActionInstallActions.vsdCustomActionInstallActionsCommit)
                    {
                        actionFile = Path.GetFileName(customAction.SourcePath);
                        if (customAction.FileType == DeployPluginsLib80.vsdCustomActionFileTypes.vsdCustomActionFileTypesExe ||
                            customAction.FileType == DeployPluginsLib80.vsdCustomActionFileTypes.vsdCustomActionFileTypesOther)
                        {
                            if (Utilities.CompareOBDELIXStrings(actionFile, "adxloader.dll") ||
                                Utilities.CompareOBDELIXStrings(actionFile, "adxregext.exe") ||
                                Utilities.CompareOBDELIXStrings(actionFile, "adxregistrator.exe"))
                            {
                                // CustomActionData is preferred; Arguments is read only when
                                // CustomActionData is null or empty.
                                if (!string.IsNullOrEmpty(customAction.CustomActionData))
                                    privileges = customAction.CustomActionData;
                                else
                                    privileges = customAction.Arguments;
                                // The first action that carries a /privileges=admin or
                                // /privileges=user switch fixes the level; later actions do not
                                // change it.
                                if (string.IsNullOrEmpty(privilegeLevel))
                                {
                                    if (Utilities.IndexOfOBDELIXString(privileges, "/privileges=admin") >= 0)
                                        privilegeLevel = "admin";
                                    else if (Utilities.IndexOfOBDELIXString(privileges, "/privileges=user") >= 0)
                                        privilegeLevel = "user";
                                }
                                // The text is searched for the [TARGETDIR]\ prefix. A match at
                                // index 0 is not treated as found, because the test is startInd >
                                // 0.
                                int startInd = Utilities.IndexOfOBDELIXString(privileges, @"[TARGETDIR]\");
                                if (startInd > 0)
                                {
                                    customAction.CustomActionData = string.Empty;
                                    customAction.EntryPoint = string.Empty;
                                    customAction.FileType = DeployPluginsLib80.vsdCustomActionFileTypes.vsdCustomActionFileTypesOther;
                                    customAction.InstallerClass = false;
                                    // 12 is the length of [TARGETDIR]\, so only that prefix is
                                    // cut. For example, /install=[TARGETDIR]\Addin.dll has the
                                    // prefix at index 9 and becomes /install=Addin.dll. The edited
                                    // text goes to Arguments even when it came from
                                    // CustomActionData, which is now empty.
                                    customAction.Arguments = privileges.Remove(startInd, 12);
                                    if (registratorFile != null)
                                    {
                                        // When a registrator file was found, the action now runs
                                        // that file and takes its name. Otherwise the action keeps
                                        // its old target.
                                        customAction.Object = registratorFile;
                                        customAction.Name = Path.GetFileName(registratorFile.SourcePath);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(privilegeLevel))
            {
                bool asAdmin = Utilities.CompareOBDELIXStrings(privilegeLevel, "admin"); // default - per-user
                DeployPluginsLib80.IVsdProductPlugIn prodPlugin = setupProject.PlugIns.Item("Product") as DeployPluginsLib80.IVsdProductPlugIn;
                if (prodPlugin != null)
                {
                    string productDir = Path.GetFullPath(
                        Path.Combine(Utilities.GetOBDELIXProductBinDirectory(), @"..\"));
                    string launcher = Path.Combine(productDir, @"Bin\adxpatch.exe"); 
                    // With bin folder C:\P\Bin, productDir is C:\P\ and the event runs
                    // C:\P\Bin\adxpatch.exe on the built output path. It passes /UAC=Off for the
                    // admin level and /UAC=On for any other level.
                    prodPlugin.PostBuildEvent = "\"" + launcher + "\" \"$(BuiltOuputPath)\" " + (asAdmin ? "/UAC=Off" : "/UAC=On");
                }
            }
        }

        /// <summary>
        /// Adds an assembly entry to the setup project text held in sbXml and returns true. It
        /// returns false without any change when the file name already appears anywhere in the
        /// text. Two cross-referencing Entry blocks go right after the first brace that follows
        /// Hierarchy, and the component block goes after the first brace that follows File. The
        /// component's Folder value is copied from the text that follows the output group key.
        /// </summary>
        private bool AddAssembly(string fileName, StringBuilder sbXml)
        {
            string xmlStr = sbXml.ToString();
            if (Utilities.IndexOfOBDELIXString(xmlStr, Path.GetFileName(fileName)) == -1)
            {
                // Guid.ToString("N") gives 32 hex digits without dashes, upper-cased here. The
                // same id names the Entry blocks, the component key and the scattered assembly
                // entry.
                string entryId = System.Guid.NewGuid().ToString("N").ToUpper();
                string asmDisplayName = Path.GetFileNameWithoutExtension(fileName);
                StringBuilder component = new StringBuilder();

                StringBuilder ownerKey = new StringBuilder();
                ownerKey.Append("\r\n	\"Entry\"");
                ownerKey.Append("\r\n	{");
                ownerKey.Append("\r\n	\"MsmKey\" = \"8:_" + entryId + "\"");
                ownerKey.Append("\r\n	\"OwnerKey\" = \"8:_UNDEFINED\"");
                ownerKey.Append("\r\n	\"MsmSig\" = \"8:_UNDEFINED\"");
                ownerKey.Append("\r\n	}");
                ownerKey.Append("\r\n	\"Entry\"");
                ownerKey.Append("\r\n	{");
                ownerKey.Append("\r\n	\"MsmKey\" = \"8:_UNDEFINED\"");
                ownerKey.Append("\r\n	\"OwnerKey\" = \"8:_" + entryId + "\"");
                ownerKey.Append("\r\n	\"MsmSig\" = \"8:_UNDEFINED\"");
                ownerKey.Append("\r\n	}");

                // Insertion goes just after the opening brace, so the new entries come first in
                // the Hierarchy section.
                int nStart = Utilities.IndexOfOBDELIXString(xmlStr, @"""Hierarchy""");
                int nEnd = Utilities.IndexOfOBDELIXString(xmlStr, nStart, @"{");
                sbXml.Insert(nEnd + 1, ownerKey.ToString());
                // The text is read again after the insert so the offsets found next match sbXml.
                // The File offset below also comes from this copy, which is still current because
                // nothing is inserted in between.
                xmlStr = sbXml.ToString();
                //App Files
                string OutputGroup_0_Key = "{3C67513D-01DD-4637-8A68-80971EB9504F}";
                nStart = Utilities.IndexOfOBDELIXString(xmlStr, @"""Folder""");
                // Reading starts one character past the end of the key and takes entryId.Length +
                // 1 = 33 characters, the length of an underscore plus a 32-digit id.
                nEnd = Utilities.IndexOfOBDELIXString(xmlStr, nStart, OutputGroup_0_Key) + OutputGroup_0_Key.Length + 1;
                string strFolder = xmlStr.Substring(nEnd, entryId.Length + 1);

                component.Append("\r\n	    \"{9F6F8455-1EF1-4B85-886A-4223BCC8E7F7}:_" + entryId + "\"");
                component.Append("\r\n	    {");
                component.Append("\r\n	    \"AssemblyRegister\" = \"3:1\"");
                component.Append("\r\n	    \"AssemblyIsInGAC\" = \"11:FALSE\"");
                component.Append("\r\n	    \"AssemblyAsmDisplayName\" = \"8:" + asmDisplayName + "\"");
                component.Append("\r\n	        \"ScatterAssemblies\"");
                component.Append("\r\n	        {");
                component.Append("\r\n	            \"_" + entryId + "\"");
                component.Append("\r\n	            {");
                component.Append("\r\n	            \"Name\" = \"8:" + Path.GetFileName(fileName) + "\"");
                component.Append("\r\n	            \"Attributes\" = \"3:512\"");
                component.Append("\r\n	            }");
                component.Append("\r\n	        }");
                // Backslashes are doubled for the file format, so C:\a\b.dll is written as
                // C:\\a\\b.dll. The Name inside ScatterAssemblies uses the bare file name.
                component.Append("\r\n	    \"SourcePath\" = \"8:" + fileName.Replace(@"\", @"\\") + "\"");
                component.Append("\r\n	    \"TargetName\" = \"8:\"");
                component.Append("\r\n	    \"Tag\" = \"8:\"");
                component.Append("\r\n	    \"Folder\" = \"8:" + strFolder + "\"");
                component.Append("\r\n	    \"Condition\" = \"8:\"");
                component.Append("\r\n	    \"Transitive\" = \"11:FALSE\"");
                component.Append("\r\n	    \"Vital\" = \"11:TRUE\"");
                component.Append("\r\n	    \"ReadOnly\" = \"11:FALSE\"");
                component.Append("\r\n	    \"Hidden\" = \"11:FALSE\"");
                component.Append("\r\n	    \"System\" = \"11:FALSE\"");
                component.Append("\r\n	    \"Permanent\" = \"11:FALSE\"");
                component.Append("\r\n	    \"SharedLegacy\" = \"11:FALSE\"");
                component.Append("\r\n	    \"PackageAs\" = \"3:1\"");
                component.Append("\r\n	    \"Register\" = \"3:1\"");
                component.Append("\r\n	    \"Exclude\" = \"11:FALSE\"");
                component.Append("\r\n	    \"IsDependency\" = \"11:FALSE\"");
                component.Append("\r\n	    \"IsolateTo\" = \"8:\"");
                component.Append("\r\n	    }");

                nStart = Utilities.IndexOfOBDELIXString(xmlStr, @"""File""");
                nEnd = Utilities.IndexOfOBDELIXString(xmlStr, nStart, @"{");
                sbXml.Insert(nEnd + 1, component.ToString());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Follows the same steps as AddAssembly, but the component block describes a plain file:
        /// it has no assembly fields, and TargetName carries the file name. The duplicate test is
        /// the same, so any earlier mention of the file name in the text, not only a file entry,
        /// makes it return false.
        /// </summary>
        private bool AddFile(string fileName, StringBuilder sbXml)
        {
            string xmlStr = sbXml.ToString();
            if (Utilities.IndexOfOBDELIXString(xmlStr, Path.GetFileName(fileName)) == -1)
            {
                string entryId = System.Guid.NewGuid().ToString("N").ToUpper();
                StringBuilder component = new StringBuilder();

                StringBuilder ownerKey = new StringBuilder();
                ownerKey.Append("\r\n	\"Entry\"");
                ownerKey.Append("\r\n	{");
                ownerKey.Append("\r\n	\"MsmKey\" = \"8:_" + entryId + "\"");
                ownerKey.Append("\r\n	\"OwnerKey\" = \"8:_UNDEFINED\"");
                ownerKey.Append("\r\n	\"MsmSig\" = \"8:_UNDEFINED\"");
                ownerKey.Append("\r\n	}");
                ownerKey.Append("\r\n	\"Entry\"");
                ownerKey.Append("\r\n	{");
                ownerKey.Append("\r\n	\"MsmKey\" = \"8:_UNDEFINED\"");
                ownerKey.Append("\r\n	\"OwnerKey\" = \"8:_" + entryId + "\"");
                ownerKey.Append("\r\n	\"MsmSig\" = \"8:_UNDEFINED\"");
                ownerKey.Append("\r\n	}");

                int nStart = Utilities.IndexOfOBDELIXString(xmlStr, @"""Hierarchy""");
                int nEnd = Utilities.IndexOfOBDELIXString(xmlStr, nStart, @"{");
                sbXml.Insert(nEnd + 1, ownerKey.ToString());

                xmlStr = sbXml.ToString();
                //App Files
                string OutputGroup_0_Key = "{3C67513D-01DD-4637-8A68-80971EB9504F}";
                nStart = Utilities.IndexOfOBDELIXString(xmlStr, @"""Folder""");
                nEnd = Utilities.IndexOfOBDELIXString(xmlStr, nStart, OutputGroup_0_Key) + OutputGroup_0_Key.Length + 1;
                string strFolder = xmlStr.Substring(nEnd, entryId.Length + 1);

                component.Append("\r\n	    \"{1FB2D0AE-D3B9-43D4-B9DD-F88EC61E35DE}:_" + entryId + "\"");
                component.Append("\r\n	    {");
                component.Append("\r\n	    \"SourcePath\" = \"8:" + fileName.Replace(@"\", @"\\") + "\"");
                component.Append("\r\n	    \"TargetName\" = \"8:" + Path.GetFileName(fileName) + "\"");
                component.Append("\r\n	    \"Tag\" = \"8:\"");
                component.Append("\r\n	    \"Folder\" = \"8:" + strFolder + "\"");
                component.Append("\r\n	    \"Condition\" = \"8:\"");
                component.Append("\r\n	    \"Transitive\" = \"11:FALSE\"");
                component.Append("\r\n	    \"Vital\" = \"11:TRUE\"");
                component.Append("\r\n	    \"ReadOnly\" = \"11:FALSE\"");
                component.Append("\r\n	    \"Hidden\" = \"11:FALSE\"");
                component.Append("\r\n	    \"System\" = \"11:FALSE\"");
                component.Append("\r\n	    \"Permanent\" = \"11:FALSE\"");
                component.Append("\r\n	    \"SharedLegacy\" = \"11:FALSE\"");
                component.Append("\r\n	    \"PackageAs\" = \"3:1\"");
                component.Append("\r\n	    \"Register\" = \"3:1\"");
                component.Append("\r\n	    \"Exclude\" = \"11:FALSE\"");
                component.Append("\r\n	    \"IsDependency\" = \"11:FALSE\"");
                component.Append("\r\n	    \"IsolateTo\" = \"8:\"");
                component.Append("\r\n	    }");

                nStart = Utilities.IndexOfOBDELIXString(xmlStr, @"""File""");
                nEnd = Utilities.IndexOfOBDELIXString(xmlStr, nStart, @"{");
                sbXml.Insert(nEnd + 1, component.ToString());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the whole setup file into a StringBuilder and adds the registrator executable and
        /// the 64-bit loader through AddFile. The text is written back only if at least one of them
        /// was added, and both reading and writing use Encoding.Default.
        /// </summary>
        private void AddNewFiles(Project project, string setupPath)
        {
            StringBuilder sbIni = null;
            using (FileStream stream = new FileStream(setupPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                if (stream != null)
                {
                    StringWriter output = new StringWriter();
                    using (StreamReader reader = new StreamReader(stream, Encoding.Default))
                    {
                        reader.BaseStream.Seek(0, SeekOrigin.Begin);
                        // Lines are copied one by one through WriteLine, so line breaks come out
                        // as Environment.NewLine and the text ends with one, whatever the file
                        // had.
                        while (reader.Peek() > -1)
                        {
                            output.WriteLine(reader.ReadLine());
                        }
                        sbIni = output.GetStringBuilder();
                    }
                }
            }
            if (sbIni.Length > 0)
            {
                int countFilesAdded = 0;
                string fileName;
                string productDir = Path.GetFullPath(
                    Path.Combine(Utilities.GetOBDELIXProductBinDirectory(), @"..\"));
                // Taken from the product's Redistributables folder, for example
                // C:\P\Redistributables\adxregistrator.exe when the bin folder is C:\P\Bin.
                fileName = Path.Combine(productDir, @"Redistributables\adxregistrator.exe");
                if (AddFile(fileName, sbIni))
                    countFilesAdded++;
                // Taken from the Loader folder beside the project file.
                fileName = Path.Combine(Path.GetDirectoryName(project.FileName), @"Loader\adxloader64.dll");
                if (AddFile(fileName, sbIni))
                    countFilesAdded++;
                if (countFilesAdded > 0)
                {
                    // FileMode.Create truncates the file before the edited text is written.
                    using (FileStream stream = new FileStream(setupPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        StreamWriter writer = new StreamWriter(stream, Encoding.Default);
                        writer.Write(sbIni.ToString());
                        writer.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Only projects of the three listed kinds are checked. For those, the file text is
        /// searched for the project factory GUID in braces, and true is returned when it is absent.
        /// Any other kind returns false, and file errors propagate after the streams are closed.
        /// </summary>
        private bool IsPreviousVersion(Project project)
        {
            if (Utilities.CompareOBDELIXStrings(project.Kind, "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}") ||
                Utilities.CompareOBDELIXStrings(project.Kind, "{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}") ||
                Utilities.CompareOBDELIXStrings(project.Kind, "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}"))
            {
                FileStream fs = null;
                StreamReader sr = null;
                try
                {
                    fs = new FileStream(project.FileName, FileMode.Open, FileAccess.Read);
                    sr = new StreamReader(fs, Encoding.Default);
                    string content = sr.ReadToEnd();
                    if (content.IndexOf(OBDELIXConstants.guidProjectFactory.ToString("B")) == -1)
                        return true;
                }
                finally
                {
                    if (sr != null) sr.Close();
                    if (fs != null) fs.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// Prepares a project for the project factory. Missing loader DLLs are copied into its
        /// Loader folder, and a ProjectTypeGuids element naming the factory GUID and then
        /// projectKind is inserted before OutputType. Errors are shown to the user and reported as
        /// false.
        /// </summary>
        private bool ConvertProjectFile(string projectFile, string projectKind, object[] configNames, object[] platformNames)
        {
            try
            {
                string projectDir = Path.GetDirectoryName(projectFile);
                string loaderDir = Path.Combine(projectDir, @"Loader");
                // Loader copies happen only when the Loader folder already exists, and files
                // already there are kept. A missing source makes File.Copy throw, which ends the
                // method with false.
                if (Directory.Exists(loaderDir))
                {
                    // copy adxloader.dll if not exists
                    string productDir = Path.GetFullPath(
                        Path.Combine(Utilities.GetOBDELIXProductBinDirectory(), @"..\"));
                    string loaderPath = Path.Combine(loaderDir, @"adxloader.dll");
                    if (!File.Exists(loaderPath))
                    {
                        string srPath = Path.Combine(productDir, @"Redistributables\adxloader.dll");
                        File.Copy(srPath, loaderPath);
                    }
                    loaderPath = Path.Combine(loaderDir, @"adxloader64.dll");
                    if (!File.Exists(loaderPath))
                    {
                        string srPath = Path.Combine(productDir, @"Redistributables\adxloader64.dll");
                        File.Copy(srPath, loaderPath);
                    }
                }
                FileStream fs = null;
                StreamReader sr = null;
                string content = string.Empty;
                try
                {
                    fs = new FileStream(projectFile, FileMode.Open, FileAccess.Read);
                    sr = new StreamReader(fs, Encoding.Default);
                    content = sr.ReadToEnd();
                }
                finally
                {
                    if (sr != null) sr.Close();
                    if (fs != null) fs.Close();
                }
                StreamWriter sw = null;
                string log = string.Empty;
                try
                {
                    // The content is changed before the file is truncated, so a project without
                    // OutputType, where Insert throws, keeps its file as it was.
                    int pos = content.IndexOf("<OutputType>");
                    // For factory {F} and kind {K}, the text <OutputType>Library becomes
                    // <ProjectTypeGuids>{F};{K}</ProjectTypeGuids>, a line break, four spaces and
                    // then the original <OutputType>Library, so the next element keeps its
                    // indentation.
                    content = content.Insert(pos, "<ProjectTypeGuids>" + OBDELIXConstants.guidProjectFactory.ToString("B").ToUpperInvariant() +
                        ";" + projectKind + "</ProjectTypeGuids>\r\n    ");
                    fs = new FileStream(projectFile, FileMode.Truncate, FileAccess.ReadWrite);
                    sw = new StreamWriter(fs, Encoding.Default);
                    sw.Write(content);
                    sw.Flush();
                }
                finally
                {
                    if (sw != null) sw.Close();
                    if (fs != null) fs.Close();
                }
                return true;
            }
            catch (System.Exception e)
            {
                OBDELIXExceptionManager.ShowError(this, e);
            }
            return false;
        }

        protected override void ResetDefaults(uint flags) { }

        /// <summary>
        /// No tool windows are provided, so creation requests are declined with E_NOTIMPL.
        /// </summary>
        protected override int CreateTool(ref Guid guidPersistenceSlot)
        {
            return NativeMethods.E_NOTIMPL;
        }

        #region Dispose
        /// <summary>
        /// The data-file module is released first and its handle reset to zero, so any later
        /// resource call takes the empty path. The Registrator is disposed and set to null, which
        /// the null checks in QueryStatus and Exec respect.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (hDllModule != IntPtr.Zero)
            {
                FreeLibrary(hDllModule);
                hDllModule = IntPtr.Zero;
            }
            objectList.Clear();
            if (regHelper != null)
            {
                regHelper.Dispose();
                regHelper = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// The package never vetoes closing.
        /// </summary>
        protected override bool QueryClose()
        {
            return true;
        }

        #region IVsInstalledProduct Members
        /// <summary>
        /// The splash bitmap and the about-box icon use the same resource ID.
        /// </summary>
        public int IdBmpSplash(out uint pIdBmp)
        {
            pIdBmp = 108;
            return NativeMethods.S_OK;
        }

        public int ProductDetails(out string pbstrProductDetails)
        {
            // The product texts come from string IDs in the resource DLL through GetString. It
            // yields an empty string when the DLL is not loaded.
            pbstrProductDetails = GetString("202");
            return NativeMethods.S_OK;
        }

        public int IdIcoLogoForAboutbox(out uint pIdIco)
        {
            pIdIco = 108;
            return NativeMethods.S_OK;
        }

        public int ProductID(out string pbstrPID)
        {
            pbstrPID = GetString("206");
            return NativeMethods.S_OK;
        }

        public int OfficialName(out string pbstrName)
        {
            pbstrName = GetString("201");
            return NativeMethods.S_OK;
        }
        #endregion IVsInstalledProduct Members

        /// <summary>
        /// The name must be a decimal integer ID; anything Convert.ToInt32 rejects is caught and
        /// reported as false. The lookup uses RT_GROUP_ICON because icon IDs name icon groups.
        /// </summary>
        public bool IsIconExists(string name)
        {
            try
            {
                if (hDllModule != IntPtr.Zero)
                {
                    IntPtr hResource = FindResource(hDllModule, new IntPtr(Convert.ToInt32(name)), RT_GROUP_ICON);
                    if (hResource != IntPtr.Zero)
                        return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Same check as IsIconExists, run against bitmap resources.
        /// </summary>
        public bool IsBitmapExists(string id)
        {
            try
            {
                if (hDllModule != IntPtr.Zero)
                {
                    IntPtr hResource = FindResource(hDllModule, new IntPtr(Convert.ToInt32(id)), RT_BITMAP);
                    if (hResource != IntPtr.Zero)
                        return true;
                }
            }
            catch { }
            return false;
        }

        public bool IsStringExists(string id)
        {
            try
            {
                if (hDllModule != IntPtr.Zero)
                {
                    int stringID = Convert.ToInt32(id);
                    // Win32 string tables store strings in blocks of 16: string n lives in block n
                    // / 16 + 1 at index n % 16. Each entry is a 16-bit character count followed by
                    // that many UTF-16 characters, so an empty entry takes only 2 bytes. For ID
                    // 202 that is block 13, index 10. An entry of length zero at the index counts
                    // as not present.
                    int stringIndex = stringID % 16;
                    IntPtr resInfo = FindResource(hDllModule, new IntPtr((stringID / 16) + 1), RT_STRING);
                    if (resInfo != IntPtr.Zero)
                    {
                        IntPtr resHandle = LoadResource(hDllModule, resInfo);
                        int stringResourceLength;
                        bool resFound = false;
                        IntPtr pStringResource = resHandle;
                        for (int i = 0; i < 16; i++)
                        {
                            if (Marshal.ReadInt16(pStringResource) > 0)
                            {
                                stringResourceLength = Marshal.ReadInt16(pStringResource);
                                if (i == stringIndex)
                                {
                                    resFound = true;
                                    break;
                                }
                                // Skips the count word and the entry's characters, for example 2 +
                                // 5 * 2 = 12 bytes for a five-character string.
                                pStringResource = new IntPtr(pStringResource.ToInt32() + stringResourceLength * 2 + 2);
                            }
                            else
                                pStringResource = new IntPtr(pStringResource.ToInt32() + 2);
                        }
                        FreeResource(resHandle);
                        return resFound;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Returns null after showing the error if the enumeration throws. It also returns null,
        /// without a message, when the DLL is not loaded.
        /// </summary>
        public Array GetIconNames()
        {
            try
            {
                objectList.Clear();
                if (hDllModule != IntPtr.Zero)
                {
                    // The callback runs for each name before EnumResourceNames returns, so
                    // objectList is complete when ToArray copies it. Integer IDs are stored as
                    // decimal text, the form that GetIcon and IsIconExists parse back.
                    EnumResourceNames(hDllModule, RT_GROUP_ICON, new EnumResNameProc(AddResourceName), IntPtr.Zero);
                    return objectList.ToArray();
                }
            }
            catch (System.Exception ex)
            {
                OBDELIXExceptionManager.ShowError(this, ex);
            }
            return null;
        }

        public Array GetBitmapNames()
        {
            try
            {
                objectList.Clear();
                if (hDllModule != IntPtr.Zero)
                {
                    EnumResourceNames(hDllModule, RT_BITMAP, new EnumResNameProc(AddResourceName), IntPtr.Zero);
                    return objectList.ToArray();
                }
            }
            catch (System.Exception ex)
            {
                OBDELIXExceptionManager.ShowError(this, ex);
            }
            return null;
        }

        public Array GetStringNames()
        {
            try
            {
                objectList.Clear();
                if (hDllModule != IntPtr.Zero)
                {
                    // String resources are enumerated by block, so AddStringName expands each
                    // block into the IDs of its non-empty strings instead of adding the block
                    // number.
                    EnumResourceNames(hDllModule, RT_STRING, new EnumResNameProc(AddStringName), IntPtr.Zero);
                    return objectList.ToArray();
                }
            }
            catch (System.Exception ex)
            {
                OBDELIXExceptionManager.ShowError(this, ex);
            }
            return null;
        }

        public Icon GetIcon(string id)
        {
            try
            {
                if (hDllModule != IntPtr.Zero)
                {
                    IntPtr hIconSmall = LoadIcon(hDllModule, new IntPtr(Convert.ToInt32(id)));
                    // A failed LoadIcon becomes a Win32Exception built from the last error. The
                    // exception is shown to the user, and null is returned.
                    if (hIconSmall == IntPtr.Zero)
                        throw new Win32Exception();
                    return Icon.FromHandle(hIconSmall);
                }
            }
            catch (System.Exception ex)
            {
                OBDELIXExceptionManager.ShowError(this, ex);
            }
            return null;
        }

        /// <summary>
        /// Errors are handled the same way as in GetIcon: they are shown to the user and null is
        /// returned.
        /// </summary>
        public Bitmap GetBitmap(string id)
        {
            try
            {
                if (hDllModule != IntPtr.Zero)
                {
                    IntPtr hBitmap = LoadBitmap(hDllModule, new IntPtr(Convert.ToInt32(id)));
                    if (hBitmap == IntPtr.Zero)
                        throw new Win32Exception();
                    // FromHbitmap copies the image, so the GDI handle from LoadBitmap is released.
                    Bitmap bitmap = Image.FromHbitmap(hBitmap);
                    DeleteObject(hBitmap);
                    return bitmap;
                }
            }
            catch (System.Exception ex)
            {
                OBDELIXExceptionManager.ShowError(this, ex);
            }
            return null;
        }

        /// <summary>
        /// Decodes the string table the same way IsStringExists does, but here the pointer moves
        /// past the count word before the index test, so at the wanted index it already points at
        /// the characters. A missing block is an error shown to the user. A block that exists with
        /// an empty entry returns an empty string without a message.
        /// </summary>
        public string GetString(string id)
        {
            try
            {
                if (hDllModule != IntPtr.Zero)
                {
                    int stringID = Convert.ToInt32(id);
                    int stringIndex = stringID % 16;
                    IntPtr resInfo = FindResource(hDllModule, new IntPtr((stringID / 16) + 1), RT_STRING);
                    if (resInfo != IntPtr.Zero)
                    {
                        IntPtr resHandle = LoadResource(hDllModule, resInfo);
                        int stringResourceLength;
                        string stringResource = string.Empty;
                        IntPtr pStringResource = resHandle;
                        for (int i = 0; i < 16; i++)
                        {
                            if (Marshal.ReadInt16(pStringResource) > 0)
                            {
                                stringResourceLength = Marshal.ReadInt16(pStringResource);
                                pStringResource = new IntPtr(pStringResource.ToInt32() + 2);
                                if (i == stringIndex)
                                {
                                    // The count is in UTF-16 characters, so a five-character entry
                                    // copies 10 bytes.
                                    byte[] bytes = new byte[stringResourceLength * 2];
                                    Marshal.Copy(pStringResource, bytes, 0, bytes.Length);
                                    stringResource = Encoding.Unicode.GetString(bytes, 0, bytes.Length);
                                    break;
                                }
                                pStringResource = new IntPtr(pStringResource.ToInt32() + stringResourceLength * 2);
                            }
                            else
                                pStringResource = new IntPtr(pStringResource.ToInt32() + 2);
                        }
                        FreeResource(resHandle);
                        return stringResource;
                    }
                    else
                        throw new Win32Exception();
                }
            }
            catch (System.Exception ex)
            {
                OBDELIXExceptionManager.ShowError(this, ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Stores each enumerated name and returns true so the enumeration continues over every
        /// name.
        /// </summary>
        private bool AddResourceName(IntPtr hModule, IntPtr pType, IntPtr pName, IntPtr param)
        {
            objectList.Add(pName.ToString());
            return true;
        }

        /// <summary>
        /// pName is a string-table block number, and entry i of block n has ID (n - 1) * 16 + i.
        /// For example, entry 10 of block 13 is ID 202, the inverse of the lookup in GetString.
        /// Only entries with a non-zero length are listed.
        /// </summary>
        private bool AddStringName(IntPtr hModule, IntPtr pType, IntPtr pName, IntPtr param)
        {
            try
            {
                if (hDllModule != IntPtr.Zero)
                {
                    IntPtr resInfo = FindResource(hDllModule, pName, RT_STRING);
                    if (resInfo != IntPtr.Zero)
                    {
                        IntPtr resHandle = LoadResource(hDllModule, resInfo);
                        int stringResourceLength;

                        IntPtr pStringResource = resHandle;
                        for (int i = 0; i < 16; i++)
                        {
                            if (Marshal.ReadInt16(pStringResource) > 0)
                            {
                                stringResourceLength = Marshal.ReadInt16(pStringResource);
                                objectList.Add(((((int)pName) - 1) * 16 + i).ToString());
                                pStringResource = new IntPtr(pStringResource.ToInt32() + stringResourceLength * 2 + 2);
                            }
                            else
                                pStringResource = new IntPtr(pStringResource.ToInt32() + 2);
                        }
                        FreeResource(resHandle);
                        return true;
                    }
                }
            }
            catch { }
            // Returning false ends EnumResourceNames early, so blocks after a failing one are not
            // listed.
            return false;
        }

        /// <summary>
        /// Unlike GetBitmap, this returns the raw GDI handle, which stays owned by the caller and
        /// must be released with DeleteObject. IntPtr.Zero is returned on failure.
        /// </summary>
        private IntPtr GetHBitmap(string id)
        {
            try
            {
                if (hDllModule != IntPtr.Zero)
                {
                    IntPtr hBitmap = LoadBitmap(hDllModule, new IntPtr(Convert.ToInt32(id)));
                    if (hBitmap == IntPtr.Zero)
                        throw new Win32Exception();
                    return hBitmap;
                }
            }
            catch (System.Exception ex)
            {
                OBDELIXExceptionManager.ShowError(this, ex);
            }
            return IntPtr.Zero;
        }

        #region Component Registration

        /// <summary>
        /// Registers the package with each installed Visual Studio version.
        /// </summary>
        [ComRegisterFunction]
        public static void PackageRegister(Type t)
        {
            // Runs when the assembly is registered for COM. Attributes are collected by type
            // through an else-if chain, and when one kind appears more than once the last one seen
            // is kept. Registration happens only if all six values were found; otherwise the call
            // does nothing.
            string root = string.Empty;
            OBDELIXRegisterLoadKeyAttribute rnlk = null;
            OBDELIXProvideMenuResourceAttribute pmr = null; ;
            OBDELIXPackageRegistrationAttribute pra = null;
            OBDELIXRegisterAutoLoadAttribute ral = null;
            OBDELIXInstalledProductRegistrationAttribute iprr = null;

            // Passing true includes attributes inherited from base classes.
            object[] attrributes = t.GetCustomAttributes(true);
            foreach (Object attr in attrributes)
            {
                if (attr is OBDELIXInstalledProductRegistrationAttribute)
                {
                    iprr = attr as OBDELIXInstalledProductRegistrationAttribute;
                }
                else if (attr is OBDELIXRegisterLoadKeyAttribute)
                {
                    rnlk = attr as OBDELIXRegisterLoadKeyAttribute;
                }
                else if (attr is OBDELIXDefaultRegistryRootAttribute)
                {
                    root = (attr as OBDELIXDefaultRegistryRootAttribute).Root;
                }
                else if (attr is OBDELIXPackageRegistrationAttribute)
                {
                    pra = attr as OBDELIXPackageRegistrationAttribute;
                }
                else if (attr is OBDELIXProvideMenuResourceAttribute)
                {
                    pmr = attr as OBDELIXProvideMenuResourceAttribute;
                }
                else if (attr is OBDELIXRegisterAutoLoadAttribute)
                {
                    ral = attr as OBDELIXRegisterAutoLoadAttribute;
                }
            }

            if (root != string.Empty && pra != null && iprr != null && rnlk != null && pmr != null && ral != null)
            {
                bool vs2005 = false;
                bool vs2008 = false;
                bool vs2010 = false;
                // The three flags select the Visual Studio versions to register with. Each flagged
                // version is handled separately below, and unflagged ones are skipped.
                Utilities.GetProductTargetHost(false, ref vs2005, ref vs2008, ref vs2010);

                if (vs2005)
                {
                    RegHive rootKey = null;
                    try
                    {
                        // The versioned key is the root from OBDELIXDefaultRegistryRoot with \8.0
                        // appended. RegHive opens it through OBDELIXRegistry.LocalMachine.
                        rootKey = new RegHive(root + @"\8.0");
                        RegPkgContext ctx = new RegPkgContext(rootKey, RegistrationMethod.CodeBase);
                        ctx.SetType(t, @"Add-in Express 2010 for Internet Explorer");

                        // The attributes register in a fixed order, and then the wizard files are
                        // copied. If any step throws, finally still closes the hive, but the
                        // exception leaves the method and later versions are not registered.
                        pra.Register(ctx);
                        iprr.Register(ctx);
                        rnlk.Register(ctx);
                        pmr.Register(ctx);
                        ral.Register(ctx);
                        RegisterWizards(root + @"\8.0", "8.0");
                    }
                    finally
                    {
                        if (rootKey != null)
                            rootKey.Close();
                    }
                }
                if (vs2008)
                {
                    RegHive rootKey = null;
                    try
                    {
                        rootKey = new RegHive(root + @"\9.0");
                        RegPkgContext ctx = new RegPkgContext(rootKey, RegistrationMethod.CodeBase);
                        ctx.SetType(t, @"Add-in Express 2010 for Internet Explorer");

                        pra.Register(ctx);
                        iprr.Register(ctx);
                        rnlk.Register(ctx);
                        pmr.Register(ctx);
                        ral.Register(ctx);
                        RegisterWizards(root + @"\9.0", "9.0");
                    }
                    finally
                    {
                        if (rootKey != null)
                            rootKey.Close();
                    }
                }
                if (vs2010)
                {
                    RegHive rootKey = null;
                    try
                    {
                        rootKey = new RegHive(root + @"\10.0");
                        RegPkgContext ctx = new RegPkgContext(rootKey, RegistrationMethod.CodeBase);
                        ctx.SetType(t, @"Add-in Express 2010 for Internet Explorer");

                        pra.Register(ctx);
                        iprr.Register(ctx);
                        rnlk.Register(ctx);
                        pmr.Register(ctx);
                        ral.Register(ctx);
                        RegisterWizards(root + @"\10.0", "10.0");
                    }
                    finally
                    {
                        if (rootKey != null)
                            rootKey.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Unregisters the package from each installed Visual Studio version.
        /// </summary>
        [ComUnregisterFunction]
        public static void PackageUnregister(Type t)
        {
            // Mirrors PackageRegister: the same attributes and versions are required, and the
            // calls go in the same order using Unregister. UnregisterWizards then deletes the
            // copied files.
            string root = string.Empty;
            OBDELIXRegisterLoadKeyAttribute rnlk = null;
            OBDELIXProvideMenuResourceAttribute pmr = null; ;
            OBDELIXPackageRegistrationAttribute pra = null;
            OBDELIXRegisterAutoLoadAttribute ral = null;
            OBDELIXInstalledProductRegistrationAttribute iprr = null;

            object[] attrributes = t.GetCustomAttributes(true);
            foreach (Object attr in attrributes)
            {
                if (attr is OBDELIXInstalledProductRegistrationAttribute)
                {
                    iprr = attr as OBDELIXInstalledProductRegistrationAttribute;
                }
                else if (attr is OBDELIXRegisterLoadKeyAttribute)
                {
                    rnlk = attr as OBDELIXRegisterLoadKeyAttribute;
                }
                else if (attr is OBDELIXDefaultRegistryRootAttribute)
                {
                    root = (attr as OBDELIXDefaultRegistryRootAttribute).Root;
                }
                else if (attr is OBDELIXPackageRegistrationAttribute)
                {
                    pra = attr as OBDELIXPackageRegistrationAttribute;
                }
                else if (attr is OBDELIXProvideMenuResourceAttribute)
                {
                    pmr = attr as OBDELIXProvideMenuResourceAttribute;
                }
                else if (attr is OBDELIXRegisterAutoLoadAttribute)
                {
                    ral = attr as OBDELIXRegisterAutoLoadAttribute;
                }
            }

            if (root != string.Empty && pra != null && iprr != null && rnlk != null && pmr != null && ral != null)
            {
                bool vs2005 = false;
                bool vs2008 = false;
                bool vs2010 = false;
                Utilities.GetProductTargetHost(false, ref vs2005, ref vs2008, ref vs2010);

                if (vs2005)
                {
                    RegHive rootKey = null;
                    try
                    {
                        rootKey = new RegHive(root + @"\8.0");
                        RegPkgContext ctx = new RegPkgContext(rootKey, RegistrationMethod.CodeBase);
                        ctx.SetType(t, @"Add-in Express 2010 for Internet Explorer");

                        pra.Unregister(ctx);
                        iprr.Unregister(ctx);
                        rnlk.Unregister(ctx);
                        pmr.Unregister(ctx);
                        ral.Unregister(ctx);
                        UnregisterWizards(root + @"\8.0", "8.0");
                    }
                    finally
                    {
                        if (rootKey != null)
                            rootKey.Close();
                    }
                }
                if (vs2008)
                {
                    RegHive rootKey = null;
                    try
                    {
                        rootKey = new RegHive(root + @"\9.0");
                        RegPkgContext ctx = new RegPkgContext(rootKey, RegistrationMethod.CodeBase);
                        ctx.SetType(t, @"Add-in Express 2010 for Internet Explorer");

                        pra.Unregister(ctx);
                        iprr.Unregister(ctx);
                        rnlk.Unregister(ctx);
                        pmr.Unregister(ctx);
                        ral.Unregister(ctx);
                        UnregisterWizards(root + @"\9.0", "9.0");
                    }
                    finally
                    {
                        if (rootKey != null)
                            rootKey.Close();
                    }
                }
                if (vs2010)
                {
                    RegHive rootKey = null;
                    try
                    {
                        rootKey = new RegHive(root + @"\10.0");
                        RegPkgContext ctx = new RegPkgContext(rootKey, RegistrationMethod.CodeBase);
                        ctx.SetType(t, @"Add-in Express 2010 for Internet Explorer");

                        pra.Unregister(ctx);
                        iprr.Unregister(ctx);
                        rnlk.Unregister(ctx);
                        pmr.Unregister(ctx);
                        ral.Unregister(ctx);
                        UnregisterWizards(root + @"\10.0", "10.0");
                    }
                    finally
                    {
                        if (rootKey != null)
                            rootKey.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Registers wizards
        /// </summary>
        public static void RegisterWizards(string rootKey, string vsVersion)
        {
            // CheckInstalledVSVersion supplies the install folder of the given version; if it
            // reports the version as absent, nothing is written. The project wizard files go to
            // the Extensibility Projects folder only if that folder already exists, because it is
            // not created here.
            string vsDir = "";
            if (!Utilities.CheckInstalledVSVersion(vsVersion, ref vsDir))
                return;

            string dir = Path.Combine(vsDir, @"Extensibility Projects");
            if (Directory.Exists(dir))
            {
                // Each resource byte array is written unchanged as a file through SaveDataItem.
                byte[] module = NewProjectWizards.ADXIEModule;
                Utilities.SaveDataItem(Path.Combine(dir, "ADXIEModule.vsz"), module);

                module = NewProjectWizards.ADXIEBar;
                Utilities.SaveDataItem(Path.Combine(dir, "ADXIEBar.vsz"), module);

                module = NewProjectWizards.ADXIEToolbar;
                Utilities.SaveDataItem(Path.Combine(dir, "ADXIEToolbar.vsz"), module);

                module = NewProjectWizards.ieprojects;
                Utilities.SaveDataItem(Path.Combine(dir, "ieprojects.vsdir"), module);
            }

            // Item templates are registered for each language whose template path is known, with
            // that language's file extension substituted into the template.
            dir = Utilities.GetVCSharpItemsTemplatesPath(vsVersion);
            if (!String.IsNullOrEmpty(dir))
                RegisterItemTemplates(dir, "cs", "Internet Explorer");

            dir = Utilities.GetVBItemsTemplatesPath(vsVersion);
            if (!String.IsNullOrEmpty(dir))
                RegisterItemTemplates(dir, "vb", "Internet Explorer");

            dir = Utilities.GetVCItemsTemplatesPath(vsVersion);
            if (!String.IsNullOrEmpty(dir))
                RegisterItemTemplates(dir, "h", "Internet Explorer");

            dir = Utilities.GetVJSharpItemsTemplatesPath(vsVersion);
            if (!String.IsNullOrEmpty(dir))
                RegisterItemTemplates(dir, "jsl", "Internet Explorer");

            dir = Utilities.GetChromeItemsTemplatesPath(vsVersion);
            if (!String.IsNullOrEmpty(dir))
                RegisterItemTemplates(dir, "pas", "Internet Explorer");
        }

        /// <summary>
        /// Picks the target folder and writes the four item wizard files and an ieitems.vsdir
        /// there. It then writes a second ieitems.vsdir into the subfolder named by the caller,
        /// creating that subfolder when missing.
        /// </summary>
        private static void RegisterItemTemplates(string templatesDir, string ext, string subfolder)
        {
            bool bObroVikItems = false;
            string dir = Path.Combine(templatesDir, @"ObroVikItems");
            if (Directory.Exists(dir))
            {
                // Files are counted in ObroVikItems and its subfolders. An empty ObroVikItems
                // folder is deleted and the default folder is used instead.
                string[] fileList = Directory.GetFiles(dir, @"*", SearchOption.AllDirectories);
                if (fileList.Length > 0)
                {
                    bObroVikItems = true;
                    templatesDir = dir;
                }
                else
                {
                    try
                    {
                        Directory.Delete(dir, true);
                    }
                    catch { }
                }
            }
            if (!bObroVikItems)
            {
                // Without an ObroVikItems folder that holds files, the wizard files go to a fixed
                // folder under the templates path, which is created when missing.
                templatesDir = Path.Combine(templatesDir, "Add-in Express Items");
                if (!Directory.Exists(templatesDir))
                    Directory.CreateDirectory(templatesDir);
            }
            //wizards
            byte[] module = NewItemWizards.IEModule;
            Utilities.SaveDataItem(Path.Combine(templatesDir, "ADXIEModule.vsz"), module);

            module = NewItemWizards.IEBar;
            Utilities.SaveDataItem(Path.Combine(templatesDir, "ADXIEBar.vsz"), module);

            module = NewItemWizards.IEToolbar;
            Utilities.SaveDataItem(Path.Combine(templatesDir, "ADXIEToolbar.vsz"), module);

            module = NewItemWizards.IESharedMemory;
            Utilities.SaveDataItem(Path.Combine(templatesDir, "ADXIESharedMemory.vsz"), module);

            module = NewItemWizards.ieitems;
            // The template is decoded as UTF-8. For the top folder $level$ is removed, and $ext$
            // becomes the language extension, for example vb.
            string template = Encoding.UTF8.GetString(module);
            template = template.Replace("$level$", string.Empty);
            template = template.Replace("$ext$", ext);
            Utilities.SaveItem(Path.Combine(templatesDir, "ieitems.vsdir"), template);

            templatesDir = Path.Combine(templatesDir, subfolder);
            if (!Directory.Exists(templatesDir))
                Directory.CreateDirectory(templatesDir);

            module = NewItemWizards.ieitems;
            template = Encoding.UTF8.GetString(module);
            // The same template is written one level deeper with $level$ set to ..\, so whatever
            // the template places at $level$ points one folder up, where the wizard files were
            // written.
            template = template.Replace("$level$", @"..\");
            template = template.Replace("$ext$", ext);
            Utilities.SaveItem(Path.Combine(templatesDir, "ieitems.vsdir"), template);
        }

        /// <summary>
        /// Undoes RegisterWizards for one version. The four project wizard files are deleted when
        /// their folder exists, and then each language's item templates are removed.
        /// </summary>
        public static void UnregisterWizards(string rootKey, string vsVersion)
        {
            string vsDir = "";
            if (!Utilities.CheckInstalledVSVersion(vsVersion, ref vsDir))
                return;

            string dir = Path.Combine(vsDir, @"Extensibility Projects");
            if (Directory.Exists(dir))
            {
                Utilities.DeleteFile(Path.Combine(dir, "ADXIEModule.vsz"));
                Utilities.DeleteFile(Path.Combine(dir, "ADXIEBar.vsz"));
                Utilities.DeleteFile(Path.Combine(dir, "ADXIEToolbar.vsz"));
                Utilities.DeleteFile(Path.Combine(dir, "ieprojects.vsdir"));
            }

            dir = Utilities.GetVCSharpItemsTemplatesPath(vsVersion);
            if (!String.IsNullOrEmpty(dir))
                UnregisterItemTemplates(dir, "Internet Explorer");
            
            dir = Utilities.GetVBItemsTemplatesPath(vsVersion);
            if (!String.IsNullOrEmpty(dir))
                UnregisterItemTemplates(dir, "Internet Explorer");
            
            dir = Utilities.GetVCItemsTemplatesPath(vsVersion);
            if (!String.IsNullOrEmpty(dir))
                UnregisterItemTemplates(dir, "Internet Explorer");

            dir = Utilities.GetVJSharpItemsTemplatesPath(vsVersion);
            if (!String.IsNullOrEmpty(dir))
                UnregisterItemTemplates(dir, "Internet Explorer");

            dir = Utilities.GetChromeItemsTemplatesPath(vsVersion);
            if (!String.IsNullOrEmpty(dir))
                UnregisterItemTemplates(dir, "Internet Explorer");
        }

        /// <summary>
        /// Finds the folder that RegisterItemTemplates would have used and deletes the files it
        /// wrote along with the subfolder. Finally, it removes the folder itself when no files are
        /// left directly in it.
        /// </summary>
        private static void UnregisterItemTemplates(string templatesDir, string subfolder)
        {
            bool bObroVikItems = false;
            string dir = Path.Combine(templatesDir, @"ObroVikItems");
            if (Directory.Exists(dir))
            {
                // If an Add-in Express Items folder exists inside ObroVikItems, the whole
                // ObroVikItems tree is removed and nothing else is done.
                string subDir = Path.Combine(dir, "Add-in Express Items");
                if (Directory.Exists(subDir))
                {
                    try
                    {
                        Directory.Delete(dir, true);
                    }
                    catch { }
                    return;
                }
                // An ObroVikItems folder that holds files is treated as the target, matching
                // RegisterItemTemplates. An empty one is left where it is, and the fixed folder is
                // used instead.
                string[] fileList = Directory.GetFiles(dir, @"*", SearchOption.AllDirectories);
                if (fileList.Length > 0)
                {
                    bObroVikItems = true;
                    templatesDir = dir;
                }
            }
            if (!bObroVikItems)
            {
                templatesDir = Path.Combine(templatesDir, "Add-in Express Items");
            }
            if (Directory.Exists(templatesDir))
            {
                Utilities.DeleteFile(Path.Combine(templatesDir, "ADXIEModule.vsz"));
                Utilities.DeleteFile(Path.Combine(templatesDir, "ADXIEBar.vsz"));
                Utilities.DeleteFile(Path.Combine(templatesDir, "ADXIEToolbar.vsz"));
                Utilities.DeleteFile(Path.Combine(templatesDir, "ADXIESharedMemory.vsz"));
                Utilities.DeleteFile(Path.Combine(templatesDir, "ieitems.vsdir"));
                // The subfolder is deleted with everything in it, and failures are swallowed.
                string subDir = Path.Combine(templatesDir, subfolder);
                if (Directory.Exists(subDir))
                {
                    try
                    {
                        Directory.Delete(subDir, true);
                    }
                    catch { }
                }
                // Only files directly in the folder are counted. If subfolders remain,
                // Directory.Delete without recursion throws, the error is swallowed, and the
                // folder stays in place.
                string[] fileList = Directory.GetFiles(templatesDir);
                if (fileList.Length == 0)
                {
                    try
                    {
                        Directory.Delete(templatesDir);
                    }
                    catch { }
                }
            }
        }
        #endregion Component Registration
    }
}

/*
 * Implements a COM-visible IDE wizard that either generates a new browser add-in project or adds a
 * template item to an existing project. Execute reads the host's context array and looks up SDK
 * folders in the registry. It then routes by wizard-type GUID either to NewProject or to one of
 * the per-language AddItemTo… methods. NewProject shows a dialog, prepares the folder, signing key
 * and interop assemblies, fills string templates through ProcessTemplate and opens the result. The
 * item methods check the project's Loader folder and references, save filled templates and add
 * them through the automation model. The DTE object and the context array are kept in fields that
 * later methods read.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Common = ObroVik.Projects.Common;


namespace ObroVik.IE.Wizard
{
	// Project Type Wizard object, requires implementation of IDTWizard interface
	[Guid("4A5D2F60-24D7-436d-A5E0-8197F76D54DF"),
	ProgId("ADXNET.ADXIEWizard")]
	public class ADXIEWizard: EnvDTE.IDTWizard, IWin32Window
	{
		// private properties
		private EnvDTE.DTE application;
		/// <summary>
		/// Target collection for the new-item path. Execute may replace it with the matching
		/// project's root ProjectItems so the per-language methods can read Parent as the Project.
		/// </summary>
		private EnvDTE.ProjectItems projectItems;
		/// <summary>
		/// Keeps the host's context array from the last Execute call.
		/// </summary>
		private Object[] activeContext;
		/// <summary>
		/// Owner window handle from Execute, stored as a 32-bit integer.
		/// </summary>
		private int owner;
		/// <summary>
		/// Target framework version string. Execute fills it from contextParams[7] only for
		/// registry roots 9.0 and 10.0 when the array has at least eight entries, and NewProject
		/// forces "4.0" for C++ on 10.0. When it stays empty, ProcessTemplate removes the
		/// $TargetFrameworkVersion$ placeholder instead of writing an element.
		/// </summary>
		private string runtimeVersion = string.Empty;

		/// <summary>
		/// Set when the UI custom parameter equals "WIZARD_UI = TRUE". NewProject returns a cancel
		/// result without creating anything unless this is true.
		/// </summary>
		private bool wizard_UI = false;
		private CultureInfo wizardLocalization = CultureInfo.InvariantCulture;
		/// <summary>
		/// Same array as contextParams. ProcessTemplate reads element 1, the project name in the
		/// new-project layout, for $RootNamespace$ and $AssemblyName$, so Execute must set it
		/// before NewProject runs.
		/// </summary>
		private Object[] Context = null;

		// -------------------------------------------------------
		public ADXIEWizard()
		{

		}
		#region OBDELIX_GENERATED_CODE
		/// <summary>
		/// Makes the wizard an IWin32Window so the dialog, message boxes and error displays are
		/// owned by the IDE main window. It reads the application field, so it is only usable after
		/// Execute has stored the DTE object.
		/// </summary>
		public IntPtr Handle
		{
			get
			{
				return ((EnvDTE._DTE)application).MainWindow.HWnd;
			}
		}

		/// <summary>
		/// Entry point called by the host. contextParams[0] holds the wizard-type GUID that picks
		/// the branch, and the meaning of the other indices differs per branch: index 4, for
		/// example, is the exclusive-project flag for new projects but the item name for new items.
		/// Any GUID other than the two compared ones throws. retval carries the result back to the
		/// host.
		/// </summary>
		public void Execute(
			Object Application,
			IntPtr hwndOwner,
			ref Object[] contextParams,
			ref Object[] customParams,
			ref EnvDTE.wizardResult retval)
		{
			application = (EnvDTE.DTE) Application;
			activeContext = contextParams;
			owner = hwndOwner.ToInt32();

			// Compared case-insensitively below through String.Compare with ignoreCase true, so
			// the host may send the GUID in either case.
			string wizTypeGUID = (string)contextParams[0];
			// Both paths start empty and stay empty when a lookup fails. With an empty sdkRoot,
			// later Path.Combine calls give relative paths such as "Bin\sn.exe", which File.Exists
			// resolves against the current directory.
			string obdelixRootPath = "";
			string sdkRoot = "";
			Context = contextParams;
			try 
			{
				// The registry lookup fails silently, leaving obdelixRootPath empty.
				using (Common.OBDELIXRegistry rKey = Common.OBDELIXRegistry.LocalMachine.OpenKey(((EnvDTE._DTE) application).RegistryRoot
					+ "\\AssemblyFolders\\PublicAssemblies", false))
				{
					// A missing key leaves CurrentKey null and the path empty; the empty value
					// name reads the key's default value.
					if (rKey.CurrentKey != null) 
					{
						obdelixRootPath = (string) rKey.CurrentKey.GetValue("", string.Empty);
					}
				}
			} 
            catch 
			{
			}

			try 
			{
				// RegistryRoot ends with the IDE version, so GetFileName keeps only that last
				// segment, e.g. a root ending in "\VisualStudio\9.0" gives "9.0". Every later
				// version check compares against this short form.
				string vsVer = ((EnvDTE._DTE) application).RegistryRoot;
				vsVer = System.IO.Path.GetFileName(vsVer);
				// Versions 9.0 and 10.0 take the SDK folder from the Windows SDK key and may
				// receive the target framework as an eighth context entry; other versions look
				// under the .NETFramework key instead.
				if (Common.Utilities.CompareOBDELIXStrings(vsVer, "9.0") || Common.Utilities.CompareOBDELIXStrings(vsVer, "10.0"))
				{
					// The length check keeps hosts that send fewer entries from an index error;
					// runtimeVersion then stays empty.
					if (contextParams.Length >= 8)
						runtimeVersion = (string)contextParams[7];
					// windows sdk
					using (Common.OBDELIXRegistry rKey = Common.OBDELIXRegistry.LocalMachine.OpenKey(@"SOFTWARE\Microsoft\Microsoft SDKs\Windows", false))
					{
						if (rKey.CurrentKey != null) 
						{
							sdkRoot = (string) rKey.CurrentKey.GetValue("CurrentInstallFolder", string.Empty);
						}
					}
				} 
				else 
				{
					// .net framework sdk
					using (Common.OBDELIXRegistry rKey = Common.OBDELIXRegistry.LocalMachine.OpenKey(@"SOFTWARE\Microsoft\.NETFramework", false))
					{
						if (rKey.CurrentKey != null) 
						{
							// Version 7.1 prefers the versioned value and falls back to the
							// unversioned one when the first is missing or empty. Version 8.0 has
							// no fallback, and any other version leaves sdkRoot empty.
							if (Common.Utilities.CompareOBDELIXStrings(vsVer, "7.1")) 
							{
								sdkRoot = (string) rKey.CurrentKey.GetValue("sdkInstallRootv1.1", string.Empty);
								if (sdkRoot == string.Empty)
									sdkRoot = (string) rKey.CurrentKey.GetValue("sdkInstallRoot", string.Empty);							
							} 
							else if (Common.Utilities.CompareOBDELIXStrings(vsVer, "8.0")) 
							{
								sdkRoot = (string) rKey.CurrentKey.GetValue("sdkInstallRootv2.0", string.Empty);
							}
						}
					}
				}
			}
			catch 
			{
			}

			// In the new-project layout, indices 1 to 6 are project name, location, install
			// folder, exclusive-project flag, new solution name and silent flag; the bool casts
			// require the host to pass real booleans at 4 and 6.
			if (String.Compare(wizTypeGUID, "{0F90E1D0-4999-11D1-B6D1-00A0C90F2744}", true) == 0)
			{
				// new project wizard
				string _projectName = (string)contextParams[1];
				string _projectLocation = (string)contextParams[2];
				string _vsInstallDirectory = (string)contextParams[3];
				bool _exclusiveProject = (bool)contextParams[4];
				string _newSolutionName = (string)contextParams[5];
				bool _runSilent = (bool)contextParams[6];

				// At least three custom entries are needed because index 0 holds the wizard name
				// and index 2 the UI flag.
				if (customParams.Length < 3)
					throw new Exception("Wrong length of custom parameters.");

				// The trimmed entry must match the literal through CompareOBDELIXStrings. Anything
				// else keeps wizard_UI false, which makes NewProject return cancel.
				if (Common.Utilities.CompareOBDELIXStrings(((string)customParams[2]).Trim(), "WIZARD_UI = TRUE"))
					wizard_UI = true;

				// SuppressUI is switched on only for the duration of generation and then restored,
				// also when generation throws.
				bool _suppressUI = application.SuppressUI;
				application.SuppressUI = true;
				try
				{
					string _customParam;
					_customParam = ((string)customParams[0]).Trim();
					// Only three wizard names are recognized. Any other value leaves retval as the
					// host passed it in, and no project is created.
					if (Common.Utilities.CompareOBDELIXStrings(_customParam, "WIZARD_NAME = ADXIEBARWIZ"))
					{
						retval = NewProject(OBDELIXNewProjectType.IEBar, _projectName, _projectLocation, _vsInstallDirectory, 
							_exclusiveProject, _newSolutionName, _runSilent, customParams, obdelixRootPath, sdkRoot);
					}				
					else if (Common.Utilities.CompareOBDELIXStrings(_customParam, "WIZARD_NAME = ADXIETOOLBARWIZ"))
					{
						retval = NewProject(OBDELIXNewProjectType.IEToolBand, _projectName, _projectLocation, _vsInstallDirectory, 
							_exclusiveProject, _newSolutionName, _runSilent, customParams, obdelixRootPath, sdkRoot);
					}				
					else if (Common.Utilities.CompareOBDELIXStrings(_customParam, "WIZARD_NAME = ADXIEMODULEWIZ"))
					{
						retval = NewProject(OBDELIXNewProjectType.IEModule, _projectName, _projectLocation, _vsInstallDirectory, 
							_exclusiveProject, _newSolutionName, _runSilent, customParams, obdelixRootPath, sdkRoot);
					}				
				}
				finally
				{
					application.SuppressUI = _suppressUI;
				}
			}
			else if (String.Compare(wizTypeGUID, "{0F90E1D1-4999-11D1-B6D1-00A0C90F2744}", true) == 0)
			{
				// In the item layout index 4 is the item name, 1 the project name, 2 the host's
				// ProjectItems, 3 the target folder and 5 the product folder.
				string _itemName = (string)contextParams[4];
				if (CheckName(_itemName))
				{
					// new item wizard
					string _projectName = (string)contextParams[1];
					// The host's collection is stored in the field and may be swapped for the
					// project's root collection in the loop below.
					projectItems = (EnvDTE.ProjectItems)contextParams[2];
					string _newItemLocation = (string)contextParams[3];

					string _productInstallDirectory = (string)contextParams[5];

					bool _runSilent = false;
					// Hosts that send only six entries get the silent flag false.
					if (contextParams.Length > 6)
						_runSilent = (bool)contextParams[6];

					// Only entries 0 (wizard name) and 1 (UI flag) are read in this branch, hence
					// the minimum of two.
					if (customParams.Length < 2)
						throw new Exception("Wrong length of custom parameters.");

					if (Common.Utilities.CompareOBDELIXStrings(((string)customParams[1]).Trim(), "WIZARD_UI = TRUE"))
						wizard_UI = true;

					string _projectKind = "";
					// DTE collections are 1-based, so the loop runs from 1 to Count inclusive. The
					// first project whose Name equals _projectName by ordinal, case-sensitive
					// comparison supplies the kind. If none matches, _projectKind stays empty and
					// the switch below throws "Unsupported project type.".
					for(int i=1;i<=application.Solution.Projects.Count;i++)
					{
						if (application.Solution.Projects.Item(i).Name == _projectName)
						{
							_projectKind = application.Solution.Projects.Item(i).Kind;
							// When the host's collection does not belong directly to this project
							// object, the project's root collection is used, so
							// projectItems.Parent can later be cast to Project.
							if (projectItems.Parent != application.Solution.Projects.Item(i))
								projectItems = application.Solution.Projects.Item(i).ProjectItems;
							break;
						}
					}

					// The current SuppressUI value is saved and written back after the switch, so
					// the host's setting is restored once the item has been added.
					bool _suppressUI = application.SuppressUI;
					application.SuppressUI = true;

					// The kind GUID is upper-cased first so the upper-case case labels match
					// however the IDE reports it.
					switch(Common.Utilities.ToUpperOBDELIXString(_projectKind))
					{
						case "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}" ://CSharp
							retval = AddItemToCSharpProject(_projectName, projectItems, 
								_newItemLocation, _itemName, _productInstallDirectory, _runSilent, customParams, sdkRoot);
							break;
						case "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}" ://VB
							retval = AddItemToVBProject(_projectName, projectItems, 
								_newItemLocation, _itemName, _productInstallDirectory, _runSilent, customParams, sdkRoot);
							break;
						case "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}" ://CPP
							retval = AddItemToCppProject(_projectName, projectItems, 
								_newItemLocation, _itemName, _productInstallDirectory, customParams, sdkRoot);
							break;
						case "{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}" ://JSharp
							retval = AddItemToJSharpProject(_projectName, projectItems, 
								_newItemLocation, _itemName, _productInstallDirectory, _runSilent, customParams, sdkRoot);
							break;
						case "{656346D9-4656-40DA-A068-22D5425D4639}" ://Oxygene
							retval = AddItemToChromeProject(_projectName, projectItems, 
								_newItemLocation, _itemName, _productInstallDirectory, _runSilent, customParams, sdkRoot);
							break;
						default:
							throw new Exception("Unsupported project type.");
					}

					application.SuppressUI = _suppressUI;
				}
				else
				{
					MessageBox.Show(string.Concat("The item name '", _itemName, "' is not valid. You can use letters and digits only."),
						"Add-in Express .NET",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					retval = EnvDTE.wizardResult.wizardResultBackOut;
				}
			}
			else
			{
				throw new Exception("Unsupported wizard type.");
			}
		}
		private bool CheckName(string itemName)
		{
			return true;
		}
		/// <summary>
		/// Depth-first search of a class's base list for baseType. Each base that is a class or a
		/// C++ base is turned into a dotted full name and resolved as a runtime type. A resolved
		/// library type decides the match; an unresolved type or one outside the library is
		/// searched recursively through its own code-model bases. found is shared by reference
		/// across the whole walk, so every loop stops as soon as one match is seen.
		/// </summary>
		private void ProcessClass(EnvDTE.CodeClass _class, Type baseType, ref bool found)
		{
			Type _clsType;
			string _fullName;
			EnvDTE.CodeElement _classItem = null;
			EnvDTE.CodeElements _baseClasses = null;

			try
			{
				// Bases can throw for some code elements. The catch keeps _baseClasses null, so
				// the class is simply skipped.
				_baseClasses = _class.Bases;
			}
			catch
			{}
			if (_baseClasses != null)
			{
				int j = 0;
				// j is incremented before Item(j) because the code-model collection is 1-based,
				// and the loop ends early once found turns true.
				while (j<_baseClasses.Count && !found)
				{
					j++;
					_classItem = _baseClasses.Item(j);
					if (_classItem.Kind == EnvDTE.vsCMElement.vsCMElementClass ||
						_classItem.Kind == EnvDTE.vsCMElement.vsCMElementVCBase)
					{
						_fullName = _classItem.FullName;
						// C++ code model names use "::", so they are changed to "." before the
						// type lookup, e.g. "ObroVik::IE::ADXIEModule" becomes
						// "ObroVik.IE.ADXIEModule".
						_fullName = _fullName.Replace("::", ".");
						// A name without a namespace is assumed to live in ObroVik.IE, e.g.
						// "ADXIEModule" becomes "ObroVik.IE.ADXIEModule".
						if (_fullName.IndexOf(".") == -1)
							_fullName = "ObroVik.IE." + _fullName;
						// The second argument suppresses the exception and the third ignores case,
						// so an unknown name yields null rather than throwing.
						_clsType = Type.GetType(_fullName, false, true);
						if (_clsType == null)
							_clsType = baseType.Assembly.GetType(_fullName, false, true);
						if (_clsType != null)
						{
							// Types inside ObroVik.IE end the search here, found or not, because
							// the library types themselves are not in the project's code model.
							if (Common.Utilities.IndexOfOBDELIXString(_clsType.FullName, "ObroVik.IE") >= 0)
							{
								// IsSubclassOf is false for the type itself, so the Equals check
								// is needed to accept a class whose base is baseType exactly.
								if (_clsType.IsSubclassOf(baseType) || _clsType.Equals(baseType))
									found = true;
							} 
							else 
								ProcessClass(_classItem as EnvDTE.CodeClass, baseType, ref found);
						} 
						else 
							ProcessClass(_classItem as EnvDTE.CodeClass, baseType, ref found);
					}
				}
			}
		}

		/// <summary>
		/// Walks a namespace's members with a 1-based index, descending into nested namespaces and
		/// handing classes to ProcessClass. Other element kinds such as interfaces or enums are
		/// ignored, and the loop stops once found is true.
		/// </summary>
		private void ProcessNamespace(EnvDTE.CodeNamespace _namespace, Type baseType, ref bool found)
		{
			EnvDTE.CodeElements _members = null;
			EnvDTE.CodeElement _member = null;
			int n = 0;

			_members = _namespace.Members;
			while (n<_members.Count && !found)
			{
				n++;
				_member = _members.Item(n);
				
				switch(_member.Kind)
				{
					case EnvDTE.vsCMElement.vsCMElementNamespace:
						ProcessNamespace((EnvDTE.CodeNamespace)_member, baseType, ref found);
						break;
					case EnvDTE.vsCMElement.vsCMElementClass:
						ProcessClass((EnvDTE.CodeClass)_member, baseType, ref found);
						break;
				}
			}
		}

		/// <summary>
		/// Recursive walk over a project or project item. ProjectItems is read by reflection so the
		/// same method accepts both Project and ProjectItem objects. Items with a code model have
		/// their top-level namespaces and classes searched; items without one, such as folders, are
		/// walked again as containers.
		/// </summary>
		private void ProcessItems(object rootItemObj, Type baseType, ref bool found)
		{
			int n=0, r;
			EnvDTE.FileCodeModel _filecode = null;
			EnvDTE.ProjectItem _projectItem = null;
			EnvDTE.ProjectItems _projectItems = null;
			EnvDTE.CodeElement _member = null;
			EnvDTE.CodeElements _members = null;

			_projectItems = rootItemObj.GetType().InvokeMember(
				"ProjectItems", 
				BindingFlags.GetProperty,
				null,
				rootItemObj,
				null) as EnvDTE.ProjectItems;
			while (n<_projectItems.Count && !found)
			{
				n++;
				_projectItem = _projectItems.Item(n);
				_filecode = null;
				try 
				{
					// FileCodeModel can throw for non-code items; _filecode then stays null.
					_filecode = _projectItem.FileCodeModel;
				} 
				catch 
				{
				}
				// Code files are searched element by element; anything without a code model goes
				// to the else branch, which recurses into its children.
				if (_filecode != null)
				{
					r = 0;
					_members = _filecode.CodeElements;
					while(r<_members.Count && !found)
					{
						r++;
						_member = _members.Item(r);
						switch(_member.Kind)
						{
							case EnvDTE.vsCMElement.vsCMElementNamespace:
								ProcessNamespace((EnvDTE.CodeNamespace)_member, baseType, ref found);
								break;
							case EnvDTE.vsCMElement.vsCMElementClass:
								ProcessClass((EnvDTE.CodeClass)_member, baseType, ref found);
								break;
						}
					}
				} 
				else 
					ProcessItems(_projectItem, baseType, ref found);
			}
		}

		/// <summary>
		/// Loads the ObroVik.IE assembly from the given path and reports whether any project class
		/// derives from ADXIEModule. An empty path or a load failure shows an error and returns
		/// false.
		/// </summary>
		private bool IsModuleExists(string ieAssembly, EnvDTE.Project project)
		{
			bool rst = false;
			try 
			{
				// An empty path is turned into an exception so it reaches the same error display
				// as a load failure.
				if (ieAssembly == string.Empty)
					throw new ApplicationException("The ObroVik.IE.dll assembly doesn't exist in the project referencies.");
				// LoadFrom loads the assembly from the given path; its ADXIEModule type is then
				// compared against the classes found in the project's code model.
				Assembly ieAsm = Assembly.LoadFrom(ieAssembly);
				// With throwOnError true, a missing type raises an exception, which is caught
				// below and leaves the result false.
				Type _moduleType = ieAsm.GetType("ObroVik.IE.ADXIEModule", true, true);

				// rst is passed by reference and becomes the found flag that ProcessItems and its
				// helpers set.
				ProcessItems(project, _moduleType, ref rst);
			} 
			catch (Exception x) 
			{
				Common.OBDELIXExceptionManager.ShowError(this, x);
			}
			return rst;
		}

		/// <summary>
		/// Accepts a project only if its folder holds Loader\adxloader.dll.manifest, the file
		/// NewProject writes through CreateLoaderManifest. Otherwise the user sees a warning and
		/// false is returned, which every item method turns into the failure result.
		/// </summary>
		private bool CheckProjectType(EnvDTE.Project project)
		{
			bool rst = false;

			string ProjectFolder = System.IO.Path.GetDirectoryName(project.FullName);
			if (Directory.Exists(Path.Combine(ProjectFolder, "Loader")))
			{
				if (File.Exists(Path.Combine(ProjectFolder, @"Loader\adxloader.dll.manifest")))
					rst = true;
			}
			if (!rst)
			{
				MessageBox.Show("It is not allowable to add this item to a non Add-in Express based project.",
					"Add-in Express for Internet Explorer",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
			}
			return rst;
		}

		/// <summary>
		/// Makes sure the project references SHDocVw and MSHTML interop assemblies from an interop
		/// folder inside the project. "OfficePIAs" is used when present; otherwise "Interops" is
		/// used and created if needed. An existing interop file is referenced directly, while a
		/// missing one is generated with tlbimp from the SDK and then referenced. project is passed
		/// by ref because AddReference may reload it and return a new object.
		/// </summary>
		private void CheckForPIAs(OBDELIXProjectLang lang, string sdkRoot, ref EnvDTE.Project project)
		{
			string _interopPath = string.Empty;
			string _intPath = string.Empty;
			string _prjFolder = Path.GetDirectoryName(project.FullName);

			_intPath = "Interops";
			if (Directory.Exists(Path.Combine(_prjFolder, "OfficePIAs")))
				_intPath = "OfficePIAs";
			_interopPath = Path.Combine(_prjFolder, _intPath);			
			if (!Directory.Exists(_interopPath))
				Directory.CreateDirectory(_interopPath);

			bool _createNewKey = false;
			string _keyFile = string.Empty;

			string _OBDELIXPath = Common.Utilities.GetOBDELIXProductBinDirectory();
			// Whether sn.exe exists decides if a temporary key can be made and is also passed to
			// CreateInterops as its last argument.
			bool _snExists = File.Exists(Path.Combine(sdkRoot, @"Bin\sn.exe"));

			try
			{
				ArrayList _interops = null;

				// Only the top project folder is searched, and when several keys exist the first
				// one GetFiles returns is used.
				string[] _files = Directory.GetFiles(_prjFolder, "*.snk");
				if (_files.Length > 0)
					_keyFile = _files[0];

				//check SHDocVw
				string _fileName = Path.Combine(_interopPath, "Interop.SHDocVw.dll");
				if (!File.Exists(_fileName))
				{
					// A temporary pia.snk is created only when sn.exe exists and the project has
					// no key; _createNewKey marks it for deletion in the finally block.
					if (_snExists && string.IsNullOrEmpty(_keyFile))
					{
						_createNewKey = true;
						_keyFile = Path.Combine(_interopPath, "pia.snk");
						Common.Utilities.CreateSNKFile(Path.Combine(sdkRoot, @"Bin\sn.exe"), _keyFile);
					}
					
					_interops = Common.Utilities.CreateInterops(_prjFolder, _OBDELIXPath,
						Path.Combine(sdkRoot, @"Bin\tlbimp.exe"), false,
						new string[] {"{EAB22AC0-30C1-11CF-A7EB-0000C05BAE0B}"},
						new string[] {"Interop.SHDocVw"},
						new string[] {"Interop.SHDocVw.dll"},
						_keyFile, _snExists);

					// Only the first generated file is referenced; an empty list means no
					// reference is added.
					if (_interops.Count > 0)
						project = AddReference(project, (string)_interops[0], false, false);
				}
				else
				{
					project = AddReference(project, _fileName, false, false);
				}
				// Both names are accepted, "Microsoft.mshtml.dll" first, matching the two names
				// NewProject can produce depending on the neutral-interop choice.
				_fileName = Path.Combine(_interopPath, "Microsoft.mshtml.dll");
				if (!File.Exists(_fileName))
					_fileName = Path.Combine(_interopPath, "Interop.MSHTML.dll");
				if (!File.Exists(_fileName))
				{
					// If the SHDocVw step already created a temporary key, _keyFile is no longer
					// empty and that key is reused here.
					if (_snExists && string.IsNullOrEmpty(_keyFile))
					{
						_createNewKey = true;
						_keyFile = Path.Combine(_interopPath, "pia.snk");
						Common.Utilities.CreateSNKFile(Path.Combine(sdkRoot, @"Bin\sn.exe"), _keyFile);
					}

					_interops = Common.Utilities.CreateInterops(_prjFolder, _OBDELIXPath,
						Path.Combine(sdkRoot, @"Bin\tlbimp.exe"), false, 
						new string[] {"{3050F1C5-98B5-11CF-BB82-00AA00BDCE0B}"},
						new string[] {"Interop.MSHTML"},
						new string[] {"Interop.MSHTML.dll"},
						_keyFile, _snExists);
					
					if (_interops.Count > 0)
						project = AddReference(project, (string)_interops[0], false, false);
				}
				else
				{
					project = AddReference(project, _fileName, false, false);
				}
			}
			finally 
			{
				// Runs whether or not interop generation throws, so a temporary key is removed in
				// both cases; a failed delete is ignored.
				if (_createNewKey)
				{
					// delete new created key file
					if (File.Exists(_keyFile))
					{
						try 
						{
							File.Delete(_keyFile);
						} 
						catch {}
					}
				}
			}
		}

		/// <summary>
		/// Looks up the DefaultNamespace property with a 1-based linear scan and falls back to
		/// projectName when the project does not expose it, e.g. a project "MyBar" without the
		/// property yields "MyBar".
		/// </summary>
		private string GetProjectNamespace(string projectName, EnvDTE.Project project)
		{
			string rst = projectName;
			for(int k=1;k<=project.Properties.Count;k++)
			{
				if (project.Properties.Item(k).Name == "DefaultNamespace")
				{
					rst  = (string)project.Properties.Item(k).Value;
					break;
				}
			}
			return rst;
		}

		/// <summary>
		/// Adds an assembly reference by editing the project file text rather than through the
		/// automation model. After saving everything it skips the file if an existing reference has
		/// the same base name. Otherwise it builds a reference block for the project kind, inserts
		/// it before the first existing reference element, removes the project from the solution,
		/// rewrites the file and adds it back. Callers must use the returned Project, because the
		/// old object no longer belongs to the solution.
		/// </summary>
		private EnvDTE.Project AddReference(EnvDTE.Project project, string fileName, bool copyLocal, bool specificVersion)
		{
			bool _exists = false;

			// Saving first makes GetReferenceList and the raw file read below see the current
			// project state rather than older content on disk.
			SaveSolution();
			ArrayList projectReferences = Common.Utilities.GetReferenceList(project);
			// Matching is by file name without extension, so "C:\a\Interop.MSHTML.dll" matches an
			// existing reference whose file is "Interop.MSHTML".
			string refFileName = Path.GetFileNameWithoutExtension(fileName);
			foreach (string referenceFile in projectReferences)
			{
				if (Common.Utilities.CompareOBDELIXStrings(Path.GetFileNameWithoutExtension(referenceFile), refFileName))
				{
					_exists = true;
					break;
				}
			}
			if (!_exists)
			{
				string assemblyPath = fileName;
				string templateData = string.Empty;
				// fileName becomes the bare name used for Include, while assemblyPath keeps the
				// full path for the hint.
				fileName = Path.GetFileName(fileName);

				string vsVersion = ((EnvDTE._DTE)application).RegistryRoot;
				vsVersion = Path.GetFileName(vsVersion);
				int lastPos = 0;

				FileStream fStream = null;
				StreamReader sr = null;
				string orgProject = string.Empty;
				try 
				{
					fStream = new FileStream(project.FileName, FileMode.Open, FileAccess.Read);
					// Encoding.Default is used for both the read here and the write below, so the
					// file is decoded and encoded the same way.
					sr = new StreamReader(fStream, Encoding.Default);
					orgProject = sr.ReadToEnd();
				}
				finally 
				{

					if (sr != null)
						sr.Close();
					if (fStream != null)
						fStream.Close();
				}
				if (!string.IsNullOrEmpty(orgProject))
				{
					switch(project.Kind)
					{
						case "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}":
						case "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}":
						case "{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}":
							// For a C# project and "C:\x\Interop.SHDocVw.dll" with copyLocal false
							// this gives Include "Interop.SHDocVw.dll", the full path as HintPath
							// and Private False. The trailing newline and spaces keep the existing
							// element that follows indented.
							templateData = "<Reference Include=\"" + fileName + "\" >\r\n";
							templateData += "      <HintPath>" + assemblyPath + "</HintPath>\r\n";
							if (copyLocal)
								templateData += "      <Private>True</Private>\r\n";
							else
								templateData += "      <Private>False</Private>\r\n";
							templateData += "    </Reference>\r\n    ";

							// The block is inserted before the first existing reference. With
							// none, IndexOf returns -1 and the check below skips the write.
							lastPos = orgProject.IndexOf("<Reference Include=");
							break;
						case "{656346D9-4656-40DA-A068-22D5425D4639}":
							templateData = "<Reference Include=\"" + Path.GetFileNameWithoutExtension(fileName) + "\" >\r\n";
							templateData += "      <Name>" + Path.GetFileNameWithoutExtension(fileName) + "</Name>\r\n";
							templateData += "      <AssemblyName>" + fileName + "</AssemblyName>\r\n";
							if (copyLocal)
								templateData += "      <Private>True</Private>\r\n";
							else
								templateData += "      <Private>False</Private>\r\n";
							templateData += "      <HintPath>" + assemblyPath + "</HintPath>\r\n";
							templateData += "    </Reference>\r\n    ";

							lastPos = orgProject.IndexOf("<Reference Include=");
							break;
						case "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}":
							// C++ on 10.0 uses an MSBuild Reference element whose
							// CopyLocalSatelliteAssemblies mirrors copyLocal; older C++ formats
							// use an AssemblyReference element with RelativePath and AssemblyName
							// attributes.
							if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "10.0"))
							{
								templateData = "<Reference Include=\"" + Path.GetFileNameWithoutExtension(fileName) + "\">\r\n";
								templateData += "<HintPath>" + assemblyPath + "</HintPath>\r\n";
								if (copyLocal)
									templateData += "<CopyLocalSatelliteAssemblies>true</CopyLocalSatelliteAssemblies>\r\n";
								else
									templateData += "<CopyLocalSatelliteAssemblies>false</CopyLocalSatelliteAssemblies>\r\n";
								templateData += "<ReferenceOutputAssembly>true</ReferenceOutputAssembly>\r\n";
								templateData += "</Reference>\r\n";

								lastPos = orgProject.IndexOf("<Reference Include=");
							}
							else 
							{
								templateData = "<AssemblyReference\r\n";
								templateData += "\t\t\tRelativePath=\"" + assemblyPath + "\"\r\n";
								templateData += "\t\t\tAssemblyName=\"" + Path.GetFileNameWithoutExtension(fileName) + "\"\r\n";
								templateData += "\t\t/>\r\n\t";

								lastPos = orgProject.IndexOf("<AssemblyReference");
							}
							break;
					}

					// A position of 0 or -1 skips the write. Kinds not handled by the switch never
					// set lastPos, so their files are left unchanged too.
					if (lastPos > 0)
					{
						StreamWriter sw = null;
						string _projectFileName = project.FileName;
						try 
						{
							// The project is removed before the file is truncated, and the finally
							// block adds it back from disk, so the project is reloaded whether or
							// not the write succeeded.
							application.Solution.Remove(project);
							// FileMode.Truncate empties the existing file, and the full text with
							// the inserted block is then written back.
							fStream = new FileStream(_projectFileName, FileMode.Truncate, FileAccess.ReadWrite);
							sw = new StreamWriter(fStream, Encoding.Default);
							sw.Write(orgProject.Insert(lastPos, templateData));
							sw.Flush();
						}
						finally 
						{
							if (sw != null)
								sw.Close();
							if (fStream != null)
								fStream.Close();
							project = application.Solution.AddFromFile(_projectFileName, false);
						}
					}
				}
			}
			return project;
		}

		/// <summary>
		/// Makes sure the project references the ObroVik.IE library plus MSHTML and SHDocVw. It
		/// first tries the late-bound References collection of the language-specific project object
		/// and adds any that are missing.
		/// </summary>
		private bool CheckReferences(EnvDTE.Project project)
		{
			bool _checkNeeded = false;

			object projAsObject = null;
			object refAsObject = null;

			bool _ieExists = false;
			bool _mshtmlExists = false;
			bool _shdocvwExists = false;

			try 
			{
				// References lives on the language-specific project object rather than on
				// EnvDTE.Project, so it is read by reflection.
				projAsObject = project.Object;

				refAsObject = projAsObject.GetType().InvokeMember(
					"References",
					BindingFlags.GetProperty,
					null,
					projAsObject,
					null);
				// A null References collection skips both the late-bound path and the fallback,
				// and the method returns false.
				if (refAsObject != null)
				{
					object itemAsObject = null;

					string refName;
					// The collection is enumerated through its own GetEnumerator by reflection.
					// Each reference name is checked by substring, and the else-if chain counts
					// one reference toward at most one of the three flags.
					System.Collections.IEnumerator _iEnum = refAsObject.GetType().InvokeMember(
						"GetEnumerator",
						BindingFlags.InvokeMethod,
						null,
						refAsObject,
						null) as System.Collections.IEnumerator;
					while (_iEnum.MoveNext()) 
					{
						itemAsObject = _iEnum.Current;
						if (itemAsObject != null) 
						{
							refName = (string)itemAsObject.GetType().InvokeMember(
								"Name",
								BindingFlags.GetProperty,
								null,
								itemAsObject,
								null);
							if (Common.Utilities.IndexOfOBDELIXString(refName, "ObroVik.IE") != -1)
								_ieExists = true;
							else if (Common.Utilities.IndexOfOBDELIXString(refName, "MSHTML") != -1)
								_mshtmlExists = true;
							else if (Common.Utilities.IndexOfOBDELIXString(refName, "SHDocVw") != -1)
								_shdocvwExists = true;
						}
					}

					if (!_ieExists)
					{
						// The library comes from the product bin folder and is added with
						// CopyLocal false; SpecificVersion is also set to false except for C++
						// projects.
						string sPath = System.IO.Path.Combine(Common.Utilities.GetOBDELIXProductBinDirectory(), "ObroVik.IE.dll");
						object refItem = refAsObject.GetType().InvokeMember("Add", 
							BindingFlags.InvokeMethod, 
							null, refAsObject, new object[] {sPath});
						refItem.GetType().InvokeMember("CopyLocal", BindingFlags.SetProperty, 
							null, refItem, new object[] {false});
						if (!Common.Utilities.CompareOBDELIXStrings(project.Kind, "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}"))
						{
							refItem.GetType().InvokeMember("SpecificVersion", BindingFlags.SetProperty,
								null, refItem, new object[] {false});
						}
					}
					if (!_mshtmlExists)
					{
						// The interops come from an "Interop Assemblies" folder next to the bin
						// folder, e.g. bin "C:\P\Bin" gives "C:\P\Interop
						// Assemblies\Microsoft.MSHTML.dll".
						string sPath = Path.GetFullPath(
							Path.Combine(Common.Utilities.GetOBDELIXProductBinDirectory(), @"..\Interop Assemblies"));
						sPath = Path.Combine(sPath, "Microsoft.MSHTML.dll");
						refAsObject.GetType().InvokeMember("Add",
							BindingFlags.InvokeMethod, null,
							refAsObject, new object[] {sPath});
					}
					if (!_shdocvwExists)
					{
						string sPath = Path.GetFullPath(
							Path.Combine(Common.Utilities.GetOBDELIXProductBinDirectory(), @"..\Interop Assemblies"));
						sPath = Path.Combine(sPath, "Interop.SHDocVw.dll");
						refAsObject.GetType().InvokeMember("Add",
							BindingFlags.InvokeMethod, null,
							refAsObject, new object[] {sPath});
					}
					// Reaching this line means every needed Add succeeded, because any exception
					// jumps to the catch and into the fallback below.
					return true;
				}
			}
			catch {_checkNeeded = true;}
			// Fallback when reflection fails. It only inspects the saved project's reference list,
			// returns true if all three are present, and otherwise shows a message and returns
			// false without adding anything.
			if (_checkNeeded)
			{
				SaveSolution();
				ArrayList projectReferences = Common.Utilities.GetReferenceList(project);
				foreach (string referenceFile in projectReferences)
				{
					string refFileName = Path.GetFileNameWithoutExtension(referenceFile);
					if (Common.Utilities.IndexOfOBDELIXString(refFileName, "ObroVik.IE") != -1)
					{
						_ieExists = true;
					} 
					else if (Common.Utilities.IndexOfOBDELIXString(refFileName, "MSHTML") != -1)
					{
						_mshtmlExists = true;
					} 
					else if (Common.Utilities.IndexOfOBDELIXString(refFileName, "SHDocVw") != -1)
					{
						_shdocvwExists = true;
					}
				}
				if (_ieExists && _mshtmlExists && _shdocvwExists)
					return true;

				MessageBox.Show("need to add ObroVik.IE.dll Interop.MSHTML.dll Interop.SHDocVw.dll");
			}
			return false;
		}
		
		/// <summary>
		/// Adds one template item to a C# project, which must first pass CheckProjectType and
		/// CheckReferences. customParams[0] picks one of four templates; the namespace, a new class
		/// GUID and the class name are filled in, the file is saved to newItemLocation and added
		/// through AddProjectItem. An unknown wizard name or any exception ends in the failure
		/// result.
		/// </summary>
		private EnvDTE.wizardResult AddItemToCSharpProject(string projectName, EnvDTE.ProjectItems projectItems,
			string newItemLocation, string newItemName, string productInstallDirectory, bool runSilent,
			Object[] customParams, string sdkRoot)
		{
			EnvDTE.Project project = null;
			string vsVersion = ((EnvDTE._DTE)application).RegistryRoot;
			vsVersion = Path.GetFileName(vsVersion);
			project = projectItems.Parent as EnvDTE.Project;

			if (!CheckProjectType(project))
				return EnvDTE.wizardResult.wizardResultFailure;
			if (!CheckReferences(project))
				return EnvDTE.wizardResult.wizardResultFailure;

			try 
			{
				string customParam = ((string)customParams[0]).Trim();
				string _fileContents;
				if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IEMODULEWIZ"))
				{
					// add item (IE Module) wizard
					_fileContents = NewItemTemplates.MyIEModule_cs;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					// Format "D" gives the 36-character hyphenated form, upper-cased, so each new
					// item gets its own class GUID.
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					// The class name is the item file name without extension, e.g. "MyBar.cs"
					// gives "MyBar".
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					// project.ProjectItems is the project's root collection, which may be the one
					// Execute substituted.
					return AddProjectItem(Path.Combine(newItemLocation, newItemName), project.ProjectItems);				
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IETOOLBARWIZ"))
				{
					// add item (IE Toolbar) wizard
					_fileContents = NewItemTemplates.MyIEToolbar_cs;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddProjectItem(Path.Combine(newItemLocation, newItemName), project.ProjectItems);				
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IEBARWIZ"))
				{
					// add item (IE Bar) wizard
					_fileContents = NewItemTemplates.MyIEBar_cs;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddProjectItem(Path.Combine(newItemLocation, newItemName), project.ProjectItems);				
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IESHAREDMEMORYWIZ"))
				{
					// add item (Shared Memory) wizard
					_fileContents = NewItemTemplates.SharedData_cs;
					// The shared-data template gets no class GUID, only the namespace and the
					// class name.
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddProjectItem(Path.Combine(newItemLocation, newItemName), project.ProjectItems);				
				}
			} 
			catch (Exception x) 
			{
				Common.OBDELIXExceptionManager.ShowError(this, x);
			}
			return EnvDTE.wizardResult.wizardResultFailure;
		}

		/// <summary>
		/// Same flow as the C# method with VB templates. $RootNamespace$ is not replaced here, and
		/// the type check goes through ContainingProject, the owning project of the collection.
		/// </summary>
		private EnvDTE.wizardResult AddItemToVBProject(string projectName, EnvDTE.ProjectItems projectItems,
			string newItemLocation, string newItemName, string productInstallDirectory, bool runSilent,
			Object[] customParams, string sdkRoot)
		{
			EnvDTE.Project project = null;
			string vsVersion = ((EnvDTE._DTE)application).RegistryRoot;
			vsVersion = Path.GetFileName(vsVersion);
			project = projectItems.Parent as EnvDTE.Project;

			if (!CheckProjectType(projectItems.ContainingProject))
				return EnvDTE.wizardResult.wizardResultFailure;
			if (!CheckReferences(project))
				return EnvDTE.wizardResult.wizardResultFailure;

			try 
			{
				string customParam = ((string)customParams[0]).Trim();
				string _fileContents;
				if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IEMODULEWIZ"))
				{
					// add item (IE Module) wizard
					_fileContents = NewItemTemplates.MyIEModule_vb;
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddProjectItem(Path.Combine(newItemLocation, newItemName), project.ProjectItems);
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IETOOLBARWIZ"))
				{
					// add item (IE Toolbar) wizard
					_fileContents = NewItemTemplates.MyIEToolbar_vb;
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddProjectItem(Path.Combine(newItemLocation, newItemName), project.ProjectItems);
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IEBARWIZ"))
				{
					// add item (IE Bar) wizard
					_fileContents = NewItemTemplates.MyIEBar_vb;
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddProjectItem(Path.Combine(newItemLocation, newItemName), project.ProjectItems);
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IESHAREDMEMORYWIZ"))
				{
					// add item (Shared Memory) wizard
					_fileContents = NewItemTemplates.SharedData_vb;
					// Unlike the other languages, the VB shared-data template also receives a
					// class GUID.
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddProjectItem(Path.Combine(newItemLocation, newItemName), project.ProjectItems);
				}
			} 
			catch (Exception x) 
			{
				Common.OBDELIXExceptionManager.ShowError(this, x);
			}
			return EnvDTE.wizardResult.wizardResultFailure;
		}

		/// <summary>
		/// C++ items are two files, a .cpp and a .h named after the item's base name, e.g. item
		/// "Toolbar1.h" gives Toolbar1.cpp and Toolbar1.h. The class GUID goes only into the
		/// header. Both files are handed to AddVCProjectItem with design support on.
		/// </summary>
		private EnvDTE.wizardResult AddItemToCppProject(string projectName, EnvDTE.ProjectItems projectItems,
			string newItemLocation, string newItemName, string productInstallDirectory,
			Object[] customParams, string sdkRoot)
		{
			EnvDTE.Project project = null;
			string vsVersion = ((EnvDTE._DTE)application).RegistryRoot;
			vsVersion = Path.GetFileName(vsVersion);
			project = projectItems.Parent as EnvDTE.Project;

			if (!CheckProjectType(project))
				return EnvDTE.wizardResult.wizardResultFailure;
			if (!CheckReferences(project))
				return EnvDTE.wizardResult.wizardResultFailure;

			try 
			{
				// The extension of newItemName is dropped so the fixed .cpp and .h extensions can
				// be appended.
				string _className = Path.GetFileNameWithoutExtension(newItemName);
			
				string customParam = ((string)customParams[0]).Trim();
				string _fileContents;
				if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IEMODULEWIZ"))
				{
					// add item (IE Module) wizard
					_fileContents = NewItemTemplates.MyIEModule_cpp;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassName$", _className);

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, _className + ".cpp"), _fileContents);

					_fileContents = NewItemTemplates.MyIEModule_h;
					// GetProjectNamespace is called again for the header and returns the same
					// value as for the .cpp file.
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", _className);

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, _className + ".h"), _fileContents);

					// vsVersion is passed on because AddVCProjectItem sets the header's FileType
					// differently for 10.0.
					return AddVCProjectItem(Path.Combine(newItemLocation, _className + ".h"),
						Path.Combine(newItemLocation, _className + ".cpp"), project.ProjectItems, vsVersion, true);
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IETOOLBARWIZ"))
				{
					// add item (IE Toolbar) wizard
					_fileContents = NewItemTemplates.MyIEToolbar_cpp;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassName$", _className);

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, _className + ".cpp"), _fileContents);

					_fileContents = NewItemTemplates.MyIEToolbar_h;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", _className);

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, _className + ".h"), _fileContents);

					return AddVCProjectItem(Path.Combine(newItemLocation, _className + ".h"),
						Path.Combine(newItemLocation, _className + ".cpp"), project.ProjectItems, vsVersion, true);
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IEBARWIZ"))
				{
					// add item (IE Bar) wizard
					_fileContents = NewItemTemplates.MyIEBar_cpp;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassName$", _className);

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, _className + ".cpp"), _fileContents);

					_fileContents = NewItemTemplates.MyIEBar_h;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", _className);

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, _className + ".h"), _fileContents);

					return AddVCProjectItem(Path.Combine(newItemLocation, _className + ".h"),
						Path.Combine(newItemLocation, _className + ".cpp"), project.ProjectItems, vsVersion, true);
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IESHAREDMEMORYWIZ"))
				{
					// add item (Shared Memory) wizard
					_fileContents = NewItemTemplates.SharedData_cpp;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassName$", _className);

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, _className + ".cpp"), _fileContents);

					_fileContents = NewItemTemplates.SharedData_h;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassName$", _className);

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, _className + ".h"), _fileContents);

					return AddVCProjectItem(Path.Combine(newItemLocation, _className + ".h"),
						Path.Combine(newItemLocation, _className + ".cpp"), project.ProjectItems, vsVersion, true);
				}
			} 
			catch (Exception x) 
			{
				Common.OBDELIXExceptionManager.ShowError(this, x);
			}
			return EnvDTE.wizardResult.wizardResultFailure;
		}
		
		/// <summary>
		/// Same flow as the C# method with J# templates, using ContainingProject for the type
		/// check.
		/// </summary>
		private EnvDTE.wizardResult AddItemToJSharpProject(string projectName, EnvDTE.ProjectItems projectItems,
			string newItemLocation, string newItemName, string productInstallDirectory, bool runSilent,
			Object[] customParams, string sdkRoot)
		{
			EnvDTE.Project project = null;
			string vsVersion = ((EnvDTE._DTE)application).RegistryRoot;
			vsVersion = Path.GetFileName(vsVersion);
			project = projectItems.Parent as EnvDTE.Project;

			if (!CheckProjectType(projectItems.ContainingProject))
				return EnvDTE.wizardResult.wizardResultFailure;
			if (!CheckReferences(project))
				return EnvDTE.wizardResult.wizardResultFailure;

			try 
			{
				string customParam = ((string)customParams[0]).Trim();
				string _fileContents;
				if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IEMODULEWIZ"))
				{
					// add item (IE Module) wizard
					_fileContents = NewItemTemplates.MyIEModule_js;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddProjectItem(Path.Combine(newItemLocation, newItemName), project.ProjectItems);				
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IETOOLBARWIZ"))
				{
					// add item (IE Toolbar) wizard
					_fileContents = NewItemTemplates.MyIEToolbar_js;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddProjectItem(Path.Combine(newItemLocation, newItemName), project.ProjectItems);				
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IEBARWIZ"))
				{
					// add item (IE Bar) wizard
					_fileContents = NewItemTemplates.MyIEBar_js;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddProjectItem(Path.Combine(newItemLocation, newItemName), project.ProjectItems);
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IESHAREDMEMORYWIZ"))
				{
					// add item (Shared Memory) wizard
					_fileContents = NewItemTemplates.SharedData_js;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddProjectItem(Path.Combine(newItemLocation, newItemName), project.ProjectItems);
				}
			} 
			catch (Exception x) 
			{
				Common.OBDELIXExceptionManager.ShowError(this, x);
			}
			return EnvDTE.wizardResult.wizardResultFailure;
		}

		/// <summary>
		/// Same flow with .pas templates, but items are added through AddChromeProjectItem on the
		/// original projectItems collection, and the project is not saved afterwards.
		/// </summary>
		private EnvDTE.wizardResult AddItemToChromeProject(string projectName, EnvDTE.ProjectItems projectItems,
			string newItemLocation, string newItemName, string productInstallDirectory, bool runSilent,
			Object[] customParams, string sdkRoot)
		{
			EnvDTE.Project project = null;
			string vsVersion = ((EnvDTE._DTE)application).RegistryRoot;
			vsVersion = Path.GetFileName(vsVersion);
			project = projectItems.Parent as EnvDTE.Project;

			if (!CheckProjectType(projectItems.ContainingProject))
				return EnvDTE.wizardResult.wizardResultFailure;
			if (!CheckReferences(project))
				return EnvDTE.wizardResult.wizardResultFailure;

			try 
			{
				string customParam = ((string)customParams[0]).Trim();
				string _fileContents;
				if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IEMODULEWIZ"))
				{
					// add item (IE Module) wizard
					_fileContents = NewItemTemplates.MyIEModule_pas;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddChromeProjectItem(Path.Combine(newItemLocation, newItemName), projectItems);				
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IETOOLBARWIZ"))
				{
					// add item (IE Toolbar) wizard
					_fileContents = NewItemTemplates.MyIEToolbar_pas;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddChromeProjectItem(Path.Combine(newItemLocation, newItemName), projectItems);				
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IEBARWIZ"))
				{
					// add item (IE Bar) wizard
					_fileContents = NewItemTemplates.MyIEBar_pas;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpperInvariant());
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddChromeProjectItem(Path.Combine(newItemLocation, newItemName), projectItems);
				}
				else if (Common.Utilities.CompareOBDELIXStrings(customParam, "WIZARD_NAME = IESHAREDMEMORYWIZ"))
				{
					// add item (Shared Memory) wizard
					_fileContents = NewItemTemplates.SharedData_pas;
					_fileContents = _fileContents.Replace("$RootNamespace$", GetProjectNamespace(projectName, project));
					_fileContents = _fileContents.Replace("$ClassName$", Path.GetFileNameWithoutExtension(newItemName));

					Common.Utilities.SaveItem(Path.Combine(newItemLocation, newItemName), _fileContents);

					return AddChromeProjectItem(Path.Combine(newItemLocation, newItemName), projectItems);
				}
			} 
			catch (Exception x) 
			{
				Common.OBDELIXExceptionManager.ShowError(this, x);
			}
			return EnvDTE.wizardResult.wizardResultFailure;
		}

		/// <summary>
		/// Adds an existing file to the collection, opens and activates it in code view and saves
		/// the containing project. Any exception is shown and turned into the failure result; the
		/// file already written to disk stays where it is.
		/// </summary>
		private EnvDTE.wizardResult AddProjectItem(string fileName, EnvDTE.ProjectItems projectItems)
		{
			EnvDTE.ProjectItem newItem;
			EnvDTE.wizardResult rst;
			try 
			{
				newItem = projectItems.AddFromFile(fileName);
				newItem.Open(EnvDTE.Constants.vsViewKindCode).Activate();
				// Saving under FullName writes the project file in place, so the new item is
				// persisted right away.
				projectItems.ContainingProject.Save(projectItems.ContainingProject.FullName);
				rst = EnvDTE.wizardResult.wizardResultSuccess;
			} 
			catch (Exception x) 
			{
				Common.OBDELIXExceptionManager.ShowError(this, x);
				rst = EnvDTE.wizardResult.wizardResultFailure;
			}
			return rst;
		}

		/// <summary>
		/// Same as AddProjectItem without the project save.
		/// </summary>
		private EnvDTE.wizardResult AddChromeProjectItem(string fileName, EnvDTE.ProjectItems projectItems)
		{
			EnvDTE.ProjectItem newItem;
			EnvDTE.wizardResult rst;
			try 
			{
				newItem = projectItems.AddFromFile(fileName);
				newItem.Open(EnvDTE.Constants.vsViewKindCode).Activate();
				rst = EnvDTE.wizardResult.wizardResultSuccess;
			} 
			catch (Exception x) 
			{
				Common.OBDELIXExceptionManager.ShowError(this, x);
				rst = EnvDTE.wizardResult.wizardResultFailure;
			}
			return rst;
		}

		/// <summary>
		/// For IDE versions 7.1 to 10.0 with designSupport, the .cpp (if given) and then the header
		/// are added, the header's FileType is set by reflection and the header is opened. In every
		/// case the C++ project object is then saved through its Save method, called by reflection.
		/// </summary>
		private EnvDTE.wizardResult AddVCProjectItem(string fileNameH, string fileNameCpp, EnvDTE.ProjectItems projectItems, string vsVersion, bool designSupport)
		{
			EnvDTE.ProjectItem newItem;
			EnvDTE.wizardResult rst;

			try 
			{
				if ((Common.Utilities.CompareOBDELIXStrings(vsVersion, "7.1") || 
					Common.Utilities.CompareOBDELIXStrings(vsVersion, "8.0") || 
					Common.Utilities.CompareOBDELIXStrings(vsVersion, "9.0") ||
					Common.Utilities.CompareOBDELIXStrings(vsVersion, "10.0")) &&
					designSupport)
				{
					// The .cpp is optional; the header is added even when the .cpp path is null or
					// empty.
					if (fileNameCpp != string.Empty && fileNameCpp != null)
						newItem = projectItems.AddFromFile(fileNameCpp);

					newItem = projectItems.AddFromFile(fileNameH);
					if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "10.0"))
					{
						// For 10.0 the FileType property is looked up first and skipped if absent;
						// older versions set it directly through InvokeMember, which throws if the
						// property is missing.
						object _nakedObject = newItem.Object;
						System.Reflection.PropertyInfo _pInfo = _nakedObject.GetType().GetProperty("FileType");
						if (_pInfo != null)
							_pInfo.SetValue(_nakedObject, 4, null);
					}
					else 
					{
						newItem.Object.GetType().InvokeMember(
							"FileType",
							BindingFlags.SetProperty,
							null,
							newItem.Object,
							new object[] {1});
					}
					newItem.Open(EnvDTE.Constants.vsViewKindCode).Activate();
				}

				// The save runs outside the version check, so it also happens when no file was
				// added.
				object projAsObject = projectItems.ContainingProject.Object;
				projAsObject.GetType().InvokeMember(
					"Save",
					BindingFlags.InvokeMethod,
					null, projAsObject, null);

				rst = EnvDTE.wizardResult.wizardResultSuccess;
			} 
			catch (Exception x) 
			{
				Common.OBDELIXExceptionManager.ShowError(this, x);
				rst =  EnvDTE.wizardResult.wizardResultFailure;
			}
			return rst;
		}

		/// <summary>
		/// Treats a language as installed when its key under the given IDE version exists and names
		/// an existing ProjectTemplatesDir or, failing that, an existing ItemTemplatesDir, e.g.
		/// version "9.0" reads Software\Microsoft\VisualStudio\9.0\Projects\ followed by the
		/// language GUID.
		/// </summary>
		private bool IsLanguageInstalled(string vsVersion, string language)
		{
			using (Common.OBDELIXRegistry rKey = Common.OBDELIXRegistry.LocalMachine.OpenKey(
					   @"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\" + language, false)) 
			{
				if (rKey.CurrentKey != null) 
				{
					// A missing value comes back empty, Directory.Exists on an empty string is
					// false, and so the next value is tried.
					string prjTemplatesDir = (string)rKey.CurrentKey.GetValue("ProjectTemplatesDir", string.Empty);
					if (Directory.Exists(prjTemplatesDir))
						return true;
					prjTemplatesDir = (string)rKey.CurrentKey.GetValue("ItemTemplatesDir", string.Empty);
					if (Directory.Exists(prjTemplatesDir))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks the C++ project key and requires a non-empty ProjectTemplatesDir that exists;
		/// registry errors give false.
		/// </summary>
		private bool IsVCInstalled(string vsVersion)
		{
			try 
			{
				using (Common.OBDELIXRegistry rKey = Common.OBDELIXRegistry.LocalMachine.OpenKey(
						   @"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}", false)) 
				{
					if (rKey.CurrentKey != null) 
					{
						string prjTemplatesDir = (string)rKey.CurrentKey.GetValue("ProjectTemplatesDir", string.Empty);
						if (prjTemplatesDir != string.Empty && Directory.Exists(prjTemplatesDir))
							return true;
					}
				}
			}
			catch {}
			return false;
		}

		/// <summary>
		/// The Chrome project key counts only if its Package value equals the one GUID compared
		/// here; errors give false. NewProject uses the result to enable the Chrome option.
		/// </summary>
		private bool IsChromeInstalled(string vsVersion)
		{
			try 
			{
				using (Common.OBDELIXRegistry rKey = Common.OBDELIXRegistry.LocalMachine.OpenKey(
						   @"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{656346D9-4656-40DA-A068-22D5425D4639}", false)) 
				{
					if (rKey.CurrentKey != null) 
					{
						string package = (string)rKey.CurrentKey.GetValue("Package", string.Empty);
						if (Common.Utilities.CompareOBDELIXStrings(package, "{5133A728-E83E-4C0D-BCB9-AB02B9C172C0}"))
							return true;
					}
				}
			}
			catch {}
			return false;
		}

		/// <summary>
		/// Only requires the key under that project GUID to carry a non-empty Package value; errors
		/// give false.
		/// </summary>
		private bool IsDeploymentAvailable(string vsVersion)
		{
			try 
			{
				using (Common.OBDELIXRegistry rKey = Common.OBDELIXRegistry.LocalMachine.OpenKey(
						   @"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{54435603-DBB4-11D2-8724-00A0C9A8B90C}", false)) 
				{
					if (rKey.CurrentKey != null) 
					{
						string package = (string)rKey.CurrentKey.GetValue("Package", string.Empty);
						if (!string.IsNullOrEmpty(package))
							return true;
					}
				}
			}
			catch {}
			return false;
		}

		/// <summary>
		/// Reads the CurVer default value of the first ProgID key, then the second, and returns the
		/// number after the last dot, e.g. "X.Application.12" gives 12. The method returns 9 when
		/// neither key exists, and the fallback strings for a missing value also end in 9. A
		/// non-numeric suffix throws, shows an error and gives 9.
		/// </summary>
		private int GetOfficeVersion()
		{
			try 
			{
				using (Common.OBDELIXRegistry rKey = Common.OBDELIXRegistry.ClassesRoot.OpenKey(@"Excel.Application\CurVer", false)) 
				{
					if (rKey.CurrentKey != null) 
					{
						string version = rKey.CurrentKey.GetValue("", "Excel.Application.9").ToString();
						int _pos = version.LastIndexOf(".");
						if (_pos >= 0)                        
						{
							// Remove(0, _pos + 1) drops everything up to and including the last
							// dot.
							version = version.Remove(0, _pos + 1);
							return Convert.ToInt32(version);
						}
					}
				}
				using (Common.OBDELIXRegistry rKey = Common.OBDELIXRegistry.ClassesRoot.OpenKey(@"Word.Application\CurVer", false)) 
				{
					if (rKey.CurrentKey != null) 
					{
						string version = rKey.CurrentKey.GetValue("", "Word.Application.9").ToString();
						int _pos = version.LastIndexOf(".");
						if (_pos >= 0)                        
						{
							version = version.Remove(0, _pos + 1);
							return Convert.ToInt32(version);
						}
					}
				}
			}
			catch (Exception x)
			{
				Common.OBDELIXExceptionManager.ShowError(this, x);
			}
			return 9;
		}

		private void WriteToLog(string text)
		{
		}

		/// <summary>
		/// Returns the version suffix of a ProgID's CurVer value. -1 means the key, its CurVer
		/// subkey or the value is missing, or the dot is at the start or end or absent; 0 means the
		/// suffix is not a number.
		/// </summary>
		private int GetAppVersion(string progID)
		{
			string curVerProgID = string.Empty;
			using (Common.OBDELIXRegistry rKey = Common.OBDELIXRegistry.ClassesRoot.OpenKey(
					   progID, false)) 
			{
				if (rKey.CurrentKey != null) 
				{
					using (Common.OBDELIXRegistry rsub = Common.OBDELIXRegistry.OpenSubKey(rKey, "CurVer", false)) 
					{
						if (rsub.CurrentKey != null) 
						{
							curVerProgID = (string)rsub.CurrentKey.GetValue(string.Empty, string.Empty);
						}
					}
				}
			}
			if (curVerProgID != string.Empty)
			{
				int _pos = curVerProgID.LastIndexOf('.');
				if (_pos > 0 && curVerProgID.Length > _pos + 1) 
				{
					// Takes the characters after the last dot: for "X.Application.15" (length 16,
					// last dot at 13) it takes 2 characters from index 14, giving "15".
					curVerProgID = curVerProgID.Substring(_pos + 1, curVerProgID.Length - (_pos + 1));
					int _retVal=0;
					try 
					{
						_retVal = Convert.ToInt32(curVerProgID);
					} 
					catch {}
					return _retVal;
				}
			}
			return -1;
		}

		/// <summary>
		/// Writes Loader\adxloader.dll.manifest for a new project, replacing any old one. The XML
		/// has a configuration root holding an assemblyIdentity that names the project assembly and
		/// a loaderSettings element with logging and shadow copy on, a privileges level chosen by
		/// project type and a config file name. Errors are shown, and the writer is closed in the
		/// finally block.
		/// </summary>
		private void CreateLoaderManifest(string loaderDir, string assemblyName, OBDELIXNewProjectType prjType)
		{
			XmlTextWriter manifestWriter = null;
			try
			{
                // loaderAssemblyName keeps the plain name, because assemblyName may get a public
                // key token appended below.
                string loaderAssemblyName = assemblyName;
                string assemblyFolder = Path.Combine(loaderDir, @"..\");
				string manifestFileName = Path.Combine(loaderDir, @"adxloader.dll.manifest");

				if (File.Exists(manifestFileName))
					File.Delete(manifestFileName);

				manifestWriter = new XmlTextWriter(manifestFileName, System.Text.Encoding.UTF8);

				manifestWriter.Formatting = Formatting.Indented;
				manifestWriter.WriteStartDocument();
				manifestWriter.WriteStartElement("configuration");
				manifestWriter.WriteStartElement("assemblyIdentity");
				
				// The public key token is read from the project's key one folder above Loader, i.e.
				// the project folder: "<assemblyName>.snk" or the chosen key copied there under its
				// own name. If no token comes back, the identity is written without a token, e.g.
				// "MyBar" rather than "MyBar, PublicKeyToken=...".
				string[] _keyFiles = Directory.GetFiles(assemblyFolder, "*.snk");
				string _keyToken = _keyFiles.Length > 0 ? Common.Utilities.ExtractPublicKeyToken(_keyFiles[0]) : string.Empty;
				if (_keyToken != string.Empty)
					assemblyName = assemblyName + ", PublicKeyToken=" + _keyToken;

				manifestWriter.WriteAttributeString("name", assemblyName);
				manifestWriter.WriteEndElement();

				manifestWriter.WriteStartElement("loaderSettings");
				manifestWriter.WriteAttributeString("generateLogFile", "true");
				manifestWriter.WriteAttributeString("shadowCopyEnabled", "true");
				// IE bar projects get "user"; every other type, toolbars and modules included,
				// gets "administrator".
				if (prjType == OBDELIXNewProjectType.IEBar)
					manifestWriter.WriteAttributeString("privileges", "user");
				else 
					manifestWriter.WriteAttributeString("privileges", "administrator");
                // Built from the plain name, so "MyBar" gives "MyBar.dll.config" even when the
                // identity carries a token.
                manifestWriter.WriteAttributeString("configFileName", loaderAssemblyName + ".dll.config");
				manifestWriter.WriteEndElement();
			
				manifestWriter.WriteEndElement();
				manifestWriter.Flush();
			}
			catch (Exception x)
			{
				Common.OBDELIXExceptionManager.ShowError(this, x);
			}
			finally 
			{
				if (manifestWriter != null)
					manifestWriter.Close();
			}
		}

		/// <summary>
		/// Creates a new project of the requested type. It fills and shows the dialog when
		/// wizard_UI is set, resolves the key file, prepares the folder and solution and generates
		/// the two interop assemblies. It then writes the language-specific project file, module
		/// source, icons, assembly info and Loader folder, adds the project to the solution and
		/// opens the main module file. Cancel and Retry map to cancel and back-out results; setup
		/// errors show a message and return failure.
		/// </summary>
		private EnvDTE.wizardResult NewProject(OBDELIXNewProjectType prjType, string newProjectName, string newProjectLocation, 
			string vsInstallDiretory, bool exclusiveProject, string newSolutionName, bool runSilent,
			Object[] customParams, string assembliesFolder, string sdkRoot)
		{
			OBDELIXProjectLang prjLang = OBDELIXProjectLang.CSharp;
			string snkFileName = string.Empty;
			string templateData = string.Empty;

			bool _snExists = false;
			bool _chromeExists = false;
			bool _neutralInterops = false;

            string vsVersion = ((EnvDTE._DTE)application).RegistryRoot;
            vsVersion = Path.GetFileName(vsVersion);

			string _OBDELIXPath = Common.Utilities.GetOBDELIXProductBinDirectory();
			DialogResult _diagRslt = DialogResult.Cancel;
			// Signing needs sn.exe from the SDK; without it both interop choices are disabled and
			// no key file is generated later.
			_snExists = File.Exists(Path.Combine(sdkRoot, @"Bin\sn.exe"));
			_chromeExists = IsChromeInstalled(vsVersion);

			OBDELIXWizUI wizUI = new OBDELIXWizUI(vsVersion);
			wizUI.ProjectType = prjType;
			// Title and note depend on the project type; no case sets text for IEModule, so the
			// dialog keeps its defaults there.
			switch (prjType)
			{
				case OBDELIXNewProjectType.IECommand:
					wizUI.Text = "New Internet Explorer Command Wizard";
					break;
				case OBDELIXNewProjectType.IEBar:
					wizUI.Text = "New Internet Explorer Bar Wizard";
					wizUI.LbNote.Text = "This will create an explorer bar project for Microsoft Internet Explorer.";
					break;
				case OBDELIXNewProjectType.IEToolBand:
					wizUI.Text = "New Internet Explorer Toolbar Wizard";
					wizUI.LbNote.Text = "This will create a toolbar project for Microsoft Internet Explorer.";
					break;
			}
			wizUI.Chrome.Enabled = _chromeExists;
			// Neutral interops start checked, but both interop choices are disabled when sn.exe is
			// missing.
			wizUI.NeutralInterops.Checked =  true;
			wizUI.NeutralInterops.Enabled = _snExists;
			wizUI.CurrentInterops.Enabled = _snExists;
			
			if (wizard_UI)
			{
				// Each language option is enabled only when IsLanguageInstalled finds its
				// templates, and the first enabled one in the order C#, VB, C++, J#, Chrome is
				// pre-checked.
				wizUI.CSharp.Enabled = IsLanguageInstalled(vsVersion, "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}");
				wizUI.VB.Enabled = IsLanguageInstalled(vsVersion, "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}");
				wizUI.CPP.Enabled = IsLanguageInstalled(vsVersion, "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}");
				wizUI.JSharp.Enabled = IsLanguageInstalled(vsVersion, "{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}");

				if (wizUI.CSharp.Enabled)
					wizUI.CSharp.Checked = true;
				else if(wizUI.VB.Enabled)
					wizUI.VB.Checked = true;
				else if(wizUI.CPP.Enabled)
					wizUI.CPP.Checked = true;
				else if(wizUI.JSharp.Enabled)
					wizUI.JSharp.Checked = true;
				else if(wizUI.Chrome.Enabled)
					wizUI.Chrome.Checked = true;
		
				// The default key name is the project name plus ".snk", e.g. "MyBar.snk", replaced
				// when the user chooses an existing key file.
				snkFileName = newProjectName + ".snk";

				try 
				{
					_diagRslt = wizUI.ShowDialog(this);
					// Cancel and Retry return here, before anything is written to disk.
					if (_diagRslt == DialogResult.Cancel)
						return EnvDTE.wizardResult.wizardResultCancel;
					else if (_diagRslt == DialogResult.Retry)
						return EnvDTE.wizardResult.wizardResultBackOut;
				}
				finally 
				{
					wizUI.Dispose();
				}
				_neutralInterops = wizUI.NeutralInterops.Checked;
				if (wizUI.RBChooseSNK.Checked)
				{
					snkFileName = wizUI.tbExistingSNKFile.Text.Trim();
					// This throw is outside the try blocks below, so it leaves NewProject and
					// reaches Execute, whose finally restores SuppressUI.
					if (!File.Exists(snkFileName))
						throw new FileNotFoundException("The '" + snkFileName + "' file doesn't exist.");
				}
				if (!string.IsNullOrEmpty(snkFileName))
				{
					// The extension check ignores case, and a name without it gets ".snk"
					// appended, e.g. "keys\my" becomes "keys\my.snk".
					if (!snkFileName.ToLowerInvariant().EndsWith(".snk"))
						snkFileName = snkFileName + ".snk";
				}
			}
			else 
			{
				// Without the UI flag the wizard creates nothing and reports cancel.
				return EnvDTE.wizardResult.wizardResultCancel;
			}

			// generating interop assemblies
			ArrayList interopFiles = null;
			string _path = string.Empty;

            EnvDTE.Project project = null;
            EnvDTE.Solution solution = application.Solution;

			// A non-empty solution name from the host means a new solution is wanted; otherwise
			// the current solution's name is used, or the project name when no solution is open.
			bool _exclusiveSLN = !string.IsNullOrEmpty(newSolutionName);
			try 
			{
				// creating solution
				if (!_exclusiveSLN)
				{	
					if (solution.FullName != string.Empty)
						newSolutionName = Path.GetFileNameWithoutExtension(solution.FullName);
					else 
						newSolutionName = newProjectName;
				}
				// The recursive delete removes everything already in the target folder; errors are
				// swallowed, and the folder is then reused as it is.
				if (Directory.Exists(newProjectLocation))
				{
					// deleting target directory
					// we need to get rid of redundant snk and cs files
					try 
					{
						Directory.Delete(newProjectLocation, true);
					} 
					catch {}
				}
				if (!Directory.Exists(newProjectLocation))
					Directory.CreateDirectory(newProjectLocation);
				// With no open solution the project must go into a new one, so exclusiveProject is
				// forced on.
				if (!exclusiveProject && string.IsNullOrEmpty(solution.FullName))
					exclusiveProject = true;
				if (exclusiveProject)
				{
					// A new solution named by the host goes one folder above the project, e.g.
					// project "C:\Work\Sln\MyBar" gives "C:\Work\Sln\<name>.sln"; otherwise the
					// solution file sits in the project folder itself.
					if (_exclusiveSLN)
					{
						string slnPath = Path.GetFullPath(Path.Combine(newProjectLocation, @"..\"));
						solution.Create(slnPath, newSolutionName);
						solution.SaveAs(Path.Combine(slnPath, newSolutionName + ".sln"));
					}
					else 
					{
						solution.Create(newProjectLocation, newSolutionName);
						solution.SaveAs(Path.Combine(newProjectLocation, newSolutionName + ".sln"));
					}
				}

				// modify snk
				_path = solution.FileName;
                if (string.IsNullOrEmpty(snkFileName))
                    snkFileName = newProjectName + ".snk";

                // A rooted key path is copied into the project folder under its own name,
                // replacing any file there, and the copy is used. A relative one is resolved
                // against the project folder and copied only if it exists outside it, e.g.
                // "..\keys\a.snk" is copied in as "a.snk".
                if (Path.IsPathRooted(snkFileName))
				{
					// It's fully qualified path
					if (File.Exists(snkFileName))
					{
						string prjPath = Path.Combine(newProjectLocation, Path.GetFileName(snkFileName));
						File.Copy(snkFileName, prjPath, true);
						snkFileName = prjPath;
					}
				}
				else 
				{
					snkFileName = Path.GetFullPath(Path.Combine(newProjectLocation, snkFileName));
					if (File.Exists(snkFileName))
					{
						if (!Common.Utilities.CompareOBDELIXStrings(newProjectLocation, Path.GetDirectoryName(snkFileName)))
						{
							string prjPath = Path.Combine(newProjectLocation, Path.GetFileName(snkFileName));
							File.Copy(snkFileName, prjPath, true);
							snkFileName = prjPath;
						}
					}
				}
				// If no key exists at the resolved path and sn.exe is present, a new key pair is
				// generated there.
				if (_snExists && !File.Exists(snkFileName))
					Common.Utilities.CreateSNKFile(Path.Combine(sdkRoot, @"Bin\sn.exe"), snkFileName);

				// Both type libraries are imported in one call; the neutral option changes the
				// MSHTML output name from "Interop.MSHTML.dll" to "Microsoft.mshtml.dll". The
				// returned list feeds ProcessTemplate, which looks files up by "SHDocVw" and
				// "mshtml".
				interopFiles = Common.Utilities.CreateInterops(newProjectLocation, _OBDELIXPath,
					Path.Combine(sdkRoot, @"Bin\tlbimp.exe"), _neutralInterops,
					new string[] {"{EAB22AC0-30C1-11CF-A7EB-0000C05BAE0B}", "{3050F1C5-98B5-11CF-BB82-00AA00BDCE0B}"},
					new string[] {"Interop.SHDocVw", "mshtml"},
					_neutralInterops?new string[] {"Interop.SHDocVw.dll", "Microsoft.mshtml.dll"}:
					new string[] {"Interop.SHDocVw.dll", "Interop.MSHTML.dll"},
					snkFileName, _snExists);
			} 
			catch (Exception x) 
			{
				Common.OBDELIXExceptionManager.ShowError(this, x);
				return EnvDTE.wizardResult.wizardResultFailure;
			}

			// The dialog result picks the branch; inside OK, the checked language option decides
			// the project format and file set.
			switch (_diagRslt)
			{
				case DialogResult.OK:
					if (wizUI.CSharp.Checked)
					{
						prjLang = OBDELIXProjectLang.CSharp;

						// creating csproj (c#)
						string _projectFileName = Path.Combine(newProjectLocation, newProjectName + ".csproj");
						// Each type writes a project file and a module source whose base name
						// (IEModule, IEBarModule or IEToolbarModule) must match openFileName at
						// the end, where the module is opened.
						switch (prjType)
						{
							case OBDELIXNewProjectType.IEModule:
								templateData = NewProjectTemplates.MyIEAddon_cs;
								// ProcessTemplate runs on each template separately, so each call
								// draws new project and class GUIDs.
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEModule_cs;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEModule.cs"), templateData);
								break;
							case OBDELIXNewProjectType.IEBar:
								templateData = NewProjectTemplates.MyIEBar_cs;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEBarModule_cs;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEBarModule.cs"), templateData);
								break;
							case OBDELIXNewProjectType.IEToolBand:
								templateData = NewProjectTemplates.MyIEToolbar_cs;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEToolBarModule_cs;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEToolbarModule.cs"), templateData);
								break;
						}

						// creating Icons.resx
						templateData = NewProjectTemplates.Icons;
						// Icons.resx and the two sample icons are written as they are, with no
						// placeholder processing.
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "Icons.resx"), templateData);	

						// creating Resources
						if (!Directory.Exists(Path.Combine(newProjectLocation, "Resources"))) 
							Directory.CreateDirectory(Path.Combine(newProjectLocation, "Resources"));

						byte[] dataFile = NewProjectTemplates.SampleIcon1;
						Common.Utilities.SaveDataItem(Path.Combine(newProjectLocation, @"Resources\SampleIcon1.ico"), dataFile);

						dataFile = NewProjectTemplates.SampleIcon2;
						Common.Utilities.SaveDataItem(Path.Combine(newProjectLocation, @"Resources\SampleIcon2.ico"), dataFile);

						// creating Properties
						if (!Directory.Exists(Path.Combine(newProjectLocation, "Properties"))) 
							Directory.CreateDirectory(Path.Combine(newProjectLocation, "Properties"));
						templateData = NewProjectTemplates.AssemblyInfo_cs;
						ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, @"Properties\AssemblyInfo.cs"), templateData);

						// creating Loader folder
						string _loaderDir = Path.Combine(newProjectLocation, "Loader");
						if (!Directory.Exists(_loaderDir)) 
							Directory.CreateDirectory(_loaderDir);
						// Both loader DLLs are copied from the Redistributables folder next to the
						// product bin folder, without overwrite.
						File.Copy(Path.Combine(_OBDELIXPath, @"..\Redistributables\adxloader.dll"), Path.Combine(newProjectLocation, @"Loader\adxloader.dll"));
						File.Copy(Path.Combine(_OBDELIXPath, @"..\Redistributables\adxloader64.dll"), Path.Combine(newProjectLocation, @"Loader\adxloader64.dll"));
						// The manifest written here is what CheckProjectType later requires before
						// items can be added to the project.
						CreateLoaderManifest(_loaderDir, newProjectName, prjType);

						//open project
						project = solution.AddFromFile(_projectFileName, exclusiveProject);
						// The solution is saved to the path captured before the project was added;
						// SaveSolutionSafely ignores any error.
						SaveSolutionSafely(solution, _path);
					}
					else if (wizUI.VB.Checked)
					{
						prjLang  = OBDELIXProjectLang.VB;

						// creating vbproj (vb)
						string _projectFileName = Path.Combine(newProjectLocation, newProjectName + ".vbproj");
						// VB follows the C# layout, but assembly info and the application,
						// resources and settings files go into "My Project".
						switch (prjType)
						{
							case OBDELIXNewProjectType.IEModule:
								templateData = NewProjectTemplates.MyIEAddon_vb;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEModule_vb;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEModule.vb"), templateData);
								break;
							case OBDELIXNewProjectType.IEBar:
								templateData = NewProjectTemplates.MyIEBar_vb;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEBarModule_vb;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEBarModule.vb"), templateData);
								break;
							case OBDELIXNewProjectType.IEToolBand:
								templateData = NewProjectTemplates.MyIEToolbar_vb;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEToolBarModule_vb;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEToolbarModule.vb"), templateData);
								break;
						}

						// creating Icons.resx
						templateData = NewProjectTemplates.Icons;
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "Icons.resx"), templateData);
											
						// creating Resources
						if (!Directory.Exists(Path.Combine(newProjectLocation, "Resources"))) 
							Directory.CreateDirectory(Path.Combine(newProjectLocation, "Resources"));

						byte[] dataFile = NewProjectTemplates.SampleIcon1;
						Common.Utilities.SaveDataItem(Path.Combine(newProjectLocation, @"Resources\SampleIcon1.ico"), dataFile);
						
						dataFile = NewProjectTemplates.SampleIcon2;
						Common.Utilities.SaveDataItem(Path.Combine(newProjectLocation, @"Resources\SampleIcon2.ico"), dataFile);

						// creating My Project folder
						if (!Directory.Exists(Path.Combine(newProjectLocation, "My Project"))) 
							Directory.CreateDirectory(Path.Combine(newProjectLocation, "My Project"));
						templateData = NewProjectTemplates.AssemblyInfo_vb;
						ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, @"My Project\AssemblyInfo.vb"), templateData);

						// Application.myapp is written from bytes, and Resources.resx and
						// Settings.settings as text, none of them through ProcessTemplate.
						dataFile = NewProjectTemplates.Application;
						Common.Utilities.SaveDataItem(Path.Combine(newProjectLocation, @"My Project\Application.myapp"), dataFile);
						templateData = NewProjectTemplates.Resources;
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, @"My Project\Resources.resx"), templateData);
						templateData = NewProjectTemplates.Settings;
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, @"My Project\Settings.settings"), templateData);
						
						// creating Loader folder
						string _loaderDir = Path.Combine(newProjectLocation, "Loader");
						if (!Directory.Exists(_loaderDir)) 
							Directory.CreateDirectory(_loaderDir);
						File.Copy(Path.Combine(_OBDELIXPath, @"..\Redistributables\adxloader.dll"), Path.Combine(newProjectLocation, @"Loader\adxloader.dll"));
						File.Copy(Path.Combine(_OBDELIXPath, @"..\Redistributables\adxloader64.dll"), Path.Combine(newProjectLocation, @"Loader\adxloader64.dll"));
						CreateLoaderManifest(_loaderDir, newProjectName, prjType);

						//open project
						project = solution.AddFromFile(_projectFileName, exclusiveProject);
						SaveSolutionSafely(solution, _path);
					}
					else if (wizUI.CPP.Checked)
					{						
						prjLang  = OBDELIXProjectLang.CPP;

						// creating vcproj (cpp)
						string _projectFileName;
						// On 10.0 the project file is a .vcxproj with a separate .filters file and
						// the target framework is forced to "4.0"; older versions write a .vcproj.
						if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "10.0"))
						{
							runtimeVersion = "4.0";
							_projectFileName = Path.Combine(newProjectLocation, newProjectName + ".vcxproj");
						} 
						else 
						{
							_projectFileName = Path.Combine(newProjectLocation, newProjectName + ".vcproj");
						}
						switch (prjType)
						{
							case OBDELIXNewProjectType.IEModule:
								if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "10.0"))
								{
									// The filters file is saved straight away without template
									// processing.
									templateData = NewProjectTemplates.MyIEAddon_filters_vcx;
									Common.Utilities.SaveItem(Path.Combine(newProjectLocation, newProjectName + ".vcxproj.filters"), templateData);

									templateData = NewProjectTemplates.MyIEAddon_vcx;
								}
								else 
								{
									templateData = NewProjectTemplates.MyIEAddon_vc;
								}
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEModule_vc;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEModule.cpp"), templateData);
								// C++ modules also get a header, and its ".h" name is what the
								// opening loop looks for inside items that have children.
								templateData = NewProjectTemplates.IEModule_h_vc;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEModule.h"), templateData);
								break;
							case OBDELIXNewProjectType.IEBar:
								if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "10.0"))
								{
									templateData = NewProjectTemplates.MyIEBar_filters_vcx;
									Common.Utilities.SaveItem(Path.Combine(newProjectLocation, newProjectName + ".vcxproj.filters"), templateData);

									templateData = NewProjectTemplates.MyIEBar_vcx;
								}
								else 
								{
									templateData = NewProjectTemplates.MyIEBar_vc;
								}
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEBarModule_vc;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEBarModule.cpp"), templateData);
								templateData = NewProjectTemplates.IEBarModule_h_vc;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEBarModule.h"), templateData);
								break;
							case OBDELIXNewProjectType.IEToolBand:
								if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "10.0"))
								{
									templateData = NewProjectTemplates.MyIEToolbar_filters_vcx;
									Common.Utilities.SaveItem(Path.Combine(newProjectLocation, newProjectName + ".vcxproj.filters"), templateData);

									templateData = NewProjectTemplates.MyIEToolbar_vcx;
								}
								else 
								{
									templateData = NewProjectTemplates.MyIEToolbar_vc;
								}
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEToolbarModule_vc;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEToolbarModule.cpp"), templateData);
								templateData = NewProjectTemplates.IEToolbarModule_h_vc;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEToolbarModule.h"), templateData);
								break;
						}

						// creating Icons.resx
						templateData = NewProjectTemplates.Icons;
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "Icons.resx"), templateData);					
					
						// creating Resources
						if (!Directory.Exists(Path.Combine(newProjectLocation, "Resources"))) 
							Directory.CreateDirectory(Path.Combine(newProjectLocation, "Resources"));

						byte[] dataFile = NewProjectTemplates.SampleIcon1;
						Common.Utilities.SaveDataItem(Path.Combine(newProjectLocation, @"Resources\SampleIcon1.ico"), dataFile);
						
						dataFile = NewProjectTemplates.SampleIcon2;
						Common.Utilities.SaveDataItem(Path.Combine(newProjectLocation, @"Resources\SampleIcon2.ico"), dataFile);

						// creating files
						templateData = NewProjectTemplates.AssemblyInfo_vc;
						ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "AssemblyInfo.cpp"), templateData);

						templateData = NewProjectTemplates.Stdafx_vc;
						ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "Stdafx.cpp"), templateData);
						// Stdafx.cpp goes through ProcessTemplate, while Stdafx.h is saved as it
						// is.
						templateData = NewProjectTemplates.Stdafx_h_vc;
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "Stdafx.h"), templateData);

						// creating Loader folder
						string _loaderDir = Path.Combine(newProjectLocation, "Loader");
						if (!Directory.Exists(_loaderDir)) 
							Directory.CreateDirectory(_loaderDir);
						File.Copy(Path.Combine(_OBDELIXPath, @"..\Redistributables\adxloader.dll"), Path.Combine(newProjectLocation, @"Loader\adxloader.dll"));
						File.Copy(Path.Combine(_OBDELIXPath, @"..\Redistributables\adxloader64.dll"), Path.Combine(newProjectLocation, @"Loader\adxloader64.dll"));
						CreateLoaderManifest(_loaderDir, newProjectName, prjType);

						//open project
						project = solution.AddFromFile(_projectFileName, exclusiveProject);
						// On 10.0 in its own solution, the solution is saved, closed and reopened,
						// and project becomes the first project of the reopened solution. On 10.0
						// added to an existing solution nothing is saved here; older versions just
						// save.
						if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "10.0"))
						{
							if (exclusiveProject)
							{
								SaveSolutionSafely(solution, _path);
								solution.Close(false);
								solution.Open(_path);
								project = solution.Projects.Item(1);
							}
						} 
						else 
						{
							SaveSolutionSafely(solution, _path);
						}
					}
					else if (wizUI.JSharp.Checked)
					{
						prjLang = OBDELIXProjectLang.JSharp;

						// creating vjsproj (j#)
						string _projectFileName = Path.Combine(newProjectLocation, newProjectName + ".vjsproj");
						// J# writes a .vjsproj and .jsl sources in the C# layout.
						switch (prjType)
						{
							case OBDELIXNewProjectType.IEModule:
								templateData = NewProjectTemplates.MyIEAddon_js;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEModule_js;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEModule.jsl"), templateData);
								break;
							case OBDELIXNewProjectType.IEBar:
								templateData = NewProjectTemplates.MyIEBar_js;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEBarModule_js;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEBarModule.jsl"), templateData);
								break;
							case OBDELIXNewProjectType.IEToolBand:
								templateData = NewProjectTemplates.MyIEToolbar_js;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEToolBarModule_js;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEToolbarModule.jsl"), templateData);
								break;
						}

						// creating Icons.resx
						templateData = NewProjectTemplates.Icons;
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "Icons.resx"), templateData);	
					
						// creating Resources
						if (!Directory.Exists(Path.Combine(newProjectLocation, "Resources"))) 
							Directory.CreateDirectory(Path.Combine(newProjectLocation, "Resources"));

						byte[] dataFile = NewProjectTemplates.SampleIcon1;
						Common.Utilities.SaveDataItem(Path.Combine(newProjectLocation, @"Resources\SampleIcon1.ico"), dataFile);
						
						dataFile = NewProjectTemplates.SampleIcon2;
						Common.Utilities.SaveDataItem(Path.Combine(newProjectLocation, @"Resources\SampleIcon2.ico"), dataFile);
					
						// creating Properties
						if (!Directory.Exists(Path.Combine(newProjectLocation, "Properties"))) 
							Directory.CreateDirectory(Path.Combine(newProjectLocation, "Properties"));
						templateData = NewProjectTemplates.AssemblyInfo_js;
						ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, @"Properties\AssemblyInfo.jsl"), templateData);

						// creating Loader folder
						string _loaderDir = Path.Combine(newProjectLocation, "Loader");
						if (!Directory.Exists(_loaderDir)) 
							Directory.CreateDirectory(_loaderDir);
						File.Copy(Path.Combine(_OBDELIXPath, @"..\Redistributables\adxloader.dll"), Path.Combine(newProjectLocation, @"Loader\adxloader.dll"));
						File.Copy(Path.Combine(_OBDELIXPath, @"..\Redistributables\adxloader64.dll"), Path.Combine(newProjectLocation, @"Loader\adxloader64.dll"));
						CreateLoaderManifest(_loaderDir, newProjectName, prjType);

						//open project
						project = solution.AddFromFile(_projectFileName, exclusiveProject);
						SaveSolutionSafely(solution, _path);
					}
					else if (wizUI.Chrome.Checked)
					{						
						prjLang = OBDELIXProjectLang.Chrome;

						// creating oxygene project
						string _projectFileName = Path.Combine(newProjectLocation, newProjectName + ".oxygene");
						// The Chrome project is an .oxygene file with .pas sources, and Properties
						// also gets Resources.resx and Settings.settings.
						switch (prjType)
						{
							case OBDELIXNewProjectType.IEModule:
								templateData = NewProjectTemplates.MyIEAddon_pas;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEModule_pas;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEModule.pas"), templateData);
								break;
							case OBDELIXNewProjectType.IEBar:
								templateData = NewProjectTemplates.MyIEBar_pas;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEBarModule_pas;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEBarModule.pas"), templateData);
								break;
							case OBDELIXNewProjectType.IEToolBand:
								templateData = NewProjectTemplates.MyIEToolbar_pas;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(_projectFileName, templateData);

								templateData = NewProjectTemplates.IEToolbarModule_pas;
								ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
								Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "IEToolbarModule.pas"), templateData);
								break;
						}

						// creating Icons.resx
						templateData = NewProjectTemplates.Icons;
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, "Icons.resx"), templateData);					

						// creating Resources
						if (!Directory.Exists(Path.Combine(newProjectLocation, "Resources"))) 
							Directory.CreateDirectory(Path.Combine(newProjectLocation, "Resources"));

						byte[] dataFile = NewProjectTemplates.SampleIcon1;
						Common.Utilities.SaveDataItem(Path.Combine(newProjectLocation, @"Resources\SampleIcon1.ico"), dataFile);
						
						dataFile = NewProjectTemplates.SampleIcon2;
						Common.Utilities.SaveDataItem(Path.Combine(newProjectLocation, @"Resources\SampleIcon2.ico"), dataFile);

						// creating Properties
						if (!Directory.Exists(Path.Combine(newProjectLocation, "Properties"))) 
							Directory.CreateDirectory(Path.Combine(newProjectLocation, "Properties"));

						templateData = NewProjectTemplates.AssemblyInfo_pas;
						ProcessTemplate(prjLang, runtimeVersion, vsVersion, snkFileName, interopFiles, ref templateData);
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, @"Properties\AssemblyInfo.pas"), templateData);

						templateData = NewProjectTemplates.Resources;
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, @"Properties\Resources.resx"), templateData);
						templateData = NewProjectTemplates.Settings;
						Common.Utilities.SaveItem(Path.Combine(newProjectLocation, @"Properties\Settings.settings"), templateData);
	
						// creating Loader folder
						string _loaderDir = Path.Combine(newProjectLocation, "Loader");
						if (!Directory.Exists(_loaderDir)) 
							Directory.CreateDirectory(_loaderDir);
						File.Copy(Path.Combine(_OBDELIXPath, @"..\Redistributables\adxloader.dll"), Path.Combine(newProjectLocation, @"Loader\adxloader.dll"));
						File.Copy(Path.Combine(_OBDELIXPath, @"..\Redistributables\adxloader64.dll"), Path.Combine(newProjectLocation, @"Loader\adxloader64.dll"));
						CreateLoaderManifest(_loaderDir, newProjectName, prjType);

						//open project
						project = solution.AddFromFile(_projectFileName, exclusiveProject);
						SaveSolutionSafely(solution, _path);
					}
					// Solution Explorer is shown and activated on every OK outcome, before the
					// main file is opened.
					EnvDTE.Window windowObject = application.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer);
					windowObject.Visible = true;
					windowObject.Activate();

					if (project != null)
					{
						string openFileName = string.Empty;
						EnvDTE.ProjectItem _mainItem = null;
						EnvDTE.ProjectItems _mainItems = null;

						switch (prjType)
						{
							case OBDELIXNewProjectType.IEBar:
								openFileName = "IEBarModule";
								break;
							case OBDELIXNewProjectType.IEToolBand:
								openFileName = "IEToolbarModule";
								break;
							case OBDELIXNewProjectType.IEModule:
								openFileName = "IEModule";
								break;
						}

						// Scans the top-level items with a 1-based index. An item with children is
						// treated as a folder or filter, and only a child named exactly
						// "<module>.h" is opened; an item without children is opened when its name
						// without extension equals the module name, e.g. "IEBarModule.cs" for an
						// IE bar.
						for (int t=1; t<=project.ProjectItems.Count;t++)
						{
							_mainItem = project.ProjectItems.Item(t);
							_mainItems = _mainItem.ProjectItems;
							if (_mainItems != null && _mainItems.Count > 0) 
							{
								for (int l=1; l<=_mainItems.Count; l++) 
								{
									if (Common.Utilities.CompareOBDELIXStrings(_mainItems.Item(l).Name, openFileName + ".h")) 
									{
										_mainItem = _mainItems.Item(l);
										EnvDTE.Window codeWindow = _mainItem.Open(EnvDTE.Constants.vsViewKindCode);
										codeWindow.Activate();
										// This break leaves only the inner loop, so the outer scan
										// goes on with the next top-level item.
										break;
									}
								}
							} 
							else 
							{
								if (Common.Utilities.CompareOBDELIXStrings(Path.GetFileNameWithoutExtension(project.ProjectItems.Item(t).Name), openFileName))
								{
									_mainItem = project.ProjectItems.Item(t);
									EnvDTE.Window codeWindow = _mainItem.Open(EnvDTE.Constants.vsViewKindCode);
									codeWindow.Activate();
									break;
								}
							}
						}
					}
					return EnvDTE.wizardResult.wizardResultSuccess;
				case DialogResult.Retry:
					wizUI.Dispose();
					return EnvDTE.wizardResult.wizardResultBackOut;
				case DialogResult.Cancel:
					wizUI.Dispose();
					return EnvDTE.wizardResult.wizardResultCancel;
			}
			// Any other dialog result disposes the dialog and reports failure.
			wizUI.Dispose();
			return EnvDTE.wizardResult.wizardResultFailure;
		}

		/// <summary>
		/// Runs File.SaveAll only if the command exists and is currently available; a failed lookup
		/// leaves commandObj null, and nothing is saved.
		/// </summary>
		private void SaveSolution()
		{
			EnvDTE.Command commandObj = null;
			try 
			{
				commandObj = application.Commands.Item("File.SaveAll", -1);
			}
			catch {}
			if (commandObj != null && commandObj.IsAvailable) 
			{
				application.ExecuteCommand("File.SaveAll", "");
			}
		}

		/// <summary>
		/// Saves the solution under fileName and ignores any exception, so a failed save does not
		/// stop project creation.
		/// </summary>
		private void SaveSolutionSafely(EnvDTE._Solution solution, string fileName)
		{
			try 
			{
				solution.SaveAs(fileName);
			} 
			catch {}
		}

		/// <summary>
		/// Returns the file name of the first interop whose name contains searchPath, compared
		/// through IndexOfOBDELIXString, e.g. "mshtml" matches "Microsoft.mshtml.dll". Returns an empty
		/// string when none matches.
		/// </summary>
		private string FindInteropFileName(ArrayList interops, string searchPath)
		{
			string fileName;
			for(int l=0; l<interops.Count; l++)
			{
				// Only the file name part is compared, so a folder name containing the search text
				// does not cause a match.
				fileName = System.IO.Path.GetFileName((string)interops[l]);
				if (Common.Utilities.IndexOfOBDELIXString(fileName, searchPath) > -1)
				{
					return fileName;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Builds reference markup for one interop file with a path relative to the project's
		/// Interops folder, e.g. "Interop.SHDocVw.dll" for C# gives Include "Interop.SHDocVw.dll",
		/// HintPath "Interops\Interop.SHDocVw.dll" and Private True. An empty name gives an empty
		/// string, which removes the placeholder from the template.
		/// </summary>
		private string GetInteropSection(OBDELIXProjectLang prjLang, string vsVersion, string interopFile)
		{
			string rst = string.Empty;

			switch(prjLang)
			{
				case OBDELIXProjectLang.CSharp:
				case OBDELIXProjectLang.VB:
				case OBDELIXProjectLang.JSharp:
					if (!string.IsNullOrEmpty(interopFile))
					{
						rst = "<Reference Include=\"" + interopFile + "\" >\r\n";
						rst += "      <HintPath>Interops\\" + interopFile + "</HintPath>\r\n";
						rst += "      <Private>True</Private>\r\n";
						rst += "    </Reference>";
					}
					break;
				case OBDELIXProjectLang.Chrome:
					if (!string.IsNullOrEmpty(interopFile))
					{
						rst = "<Reference Include=\"" + Path.GetFileNameWithoutExtension(interopFile) + "\" >\r\n";
						rst += "      <Name>" + Path.GetFileNameWithoutExtension(interopFile) + "</Name>\r\n";
						rst += "      <AssemblyName>" + interopFile + "</AssemblyName>\r\n";
						rst += "      <Private>True</Private>\r\n";
						rst += "      <HintPath>Interops\\" + interopFile + "</HintPath>\r\n";
						rst += "    </Reference>";
					}
					break;
				// For C++ the form depends on the IDE version: 10.0 uses an MSBuild Reference,
				// older versions an AssemblyReference with a ".\Interops\" relative path.
				case OBDELIXProjectLang.CPP:
					if (!string.IsNullOrEmpty(interopFile))
					{
						if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "10.0"))
						{
							rst = "<Reference Include=\"" + Path.GetFileNameWithoutExtension(interopFile) + "\">\r\n";
							rst += "<HintPath>Interops\\" + interopFile + "</HintPath>\r\n";
							rst += "<CopyLocalSatelliteAssemblies>true</CopyLocalSatelliteAssemblies>\r\n";
							rst += "<ReferenceOutputAssembly>true</ReferenceOutputAssembly>\r\n";
							rst += "</Reference>";
						} 
						else 
						{
							rst = "<AssemblyReference\r\n";
							rst += "\t\t\tRelativePath=\".\\Interops\\" + interopFile + "\"\r\n";
							rst += "\t\t\tAssemblyName=\"" + Path.GetFileNameWithoutExtension(interopFile) + "\"\r\n";
							rst += "\t\t/>";
						}
					}
					break;
			}
			return rst;
		}

		/// <summary>
		/// Replaces the $...$ placeholders of a project or source template in place. The managed
		/// languages and Chrome share one branch; C++ has its own because its formats differ per
		/// IDE version. The name comes from Context[1], GUIDs are new on each call, library and
		/// interop reference blocks are generated, and the key is inserted by file name only.
		/// Placeholders a template lacks are simply not found.
		/// </summary>
		private void ProcessTemplate(OBDELIXProjectLang prjLang, string runtimeVersion, string vsVersion, string snkFileName, ArrayList interops, ref string templateData)
		{
			string rst = string.Empty;
			switch(prjLang)
			{
				case OBDELIXProjectLang.CSharp:
				case OBDELIXProjectLang.VB:
				case OBDELIXProjectLang.JSharp:
				case OBDELIXProjectLang.Chrome:
					// 9.0 maps to ToolsVersion 3.5 and 10.0 to 4.0; for other versions the
					// placeholder is removed.
					if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "9.0"))
						templateData = templateData.Replace("$ToolsVersion$", "ToolsVersion=\"3.5\"");
					else if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "10.0"))
						templateData = templateData.Replace("$ToolsVersion$", "ToolsVersion=\"4.0\"");
					else 
						templateData = templateData.Replace("$ToolsVersion$", string.Empty);

					// Format "B" gives the braced form for the project GUID and "D" the bare
					// hyphenated form for the class GUID, both upper-cased.
					templateData = templateData.Replace("$ProjectGuid$", Guid.NewGuid().ToString("B").ToUpper());
					templateData = templateData.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpper());
					templateData = templateData.Replace("$RootNamespace$", (string)Context[1]);
					templateData = templateData.Replace("$AssemblyName$", (string)Context[1]);
					// With runtimeVersion "3.5" this inserts
					// <TargetFrameworkVersion>v3.5</TargetFrameworkVersion>; an empty value
					// removes the placeholder.
					if (!string.IsNullOrEmpty(runtimeVersion))
						templateData = templateData.Replace("$TargetFrameworkVersion$", "<TargetFrameworkVersion>v" + runtimeVersion + "</TargetFrameworkVersion>");
					else 
						templateData = templateData.Replace("$TargetFrameworkVersion$", string.Empty);
					// Chrome references the library by assembly name only; the other languages get
					// a HintPath into the product bin folder with Private False, so the library is
					// not copied to the output folder.
					if (prjLang == OBDELIXProjectLang.Chrome)
					{
						rst = "<Reference Include=\"ObroVik.IE\" >\r\n";
						rst += "      <Name>ObroVik.IE</Name>\r\n";
						rst += "      <AssemblyName>ObroVik.IE.dll</AssemblyName>\r\n";
						rst += "    </Reference>";
					}
					else 
					{
						rst = "<Reference Include=\"ObroVik.IE.dll\" >\r\n";
						rst += "      <HintPath>" + Path.Combine(Common.Utilities.GetOBDELIXProductBinDirectory(), "ObroVik.IE.dll") + "</HintPath>\r\n";
						rst += "      <Private>False</Private>\r\n";
						rst += "    </Reference>";
					}
					templateData = templateData.Replace("$OBDELIXLibrary$", rst);
					templateData = templateData.Replace("$SHDocVw$", 
						GetInteropSection(prjLang, vsVersion, FindInteropFileName(interops, "SHDocVw")));
					templateData = templateData.Replace("$mshtml$", 
						GetInteropSection(prjLang, vsVersion, FindInteropFileName(interops, "mshtml")));
					// Only the file name is inserted, e.g. "C:\Work\MyBar\MyBar.snk" gives
					// "MyBar.snk", matching the key that NewProject placed in the project folder.
					templateData = templateData.Replace("$SNKName$", Path.GetFileName(snkFileName));
					break;
				case OBDELIXProjectLang.CPP:
					// For C++ only 10.0 sets ToolsVersion and only 8.0 and 9.0 set $Version$;
					// other versions leave those placeholders in the text.
					if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "10.0"))
						templateData = templateData.Replace("$ToolsVersion$", "ToolsVersion=\"4.0\"");

					if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "8.0"))
						templateData = templateData.Replace("$Version$", "8.00");
					else if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "9.0")) 
						templateData = templateData.Replace("$Version$", "9.00");

					templateData = templateData.Replace("$ProjectGuid$", Guid.NewGuid().ToString("B").ToUpper());
					templateData = templateData.Replace("$ClassGuid$", Guid.NewGuid().ToString("D").ToUpper());
					templateData = templateData.Replace("$RootNamespace$", (string)Context[1]);
					templateData = templateData.Replace("$AssemblyName$", (string)Context[1]);
					if (!string.IsNullOrEmpty(runtimeVersion))
					{
						// 10.0 uses the MSBuild element form. Older formats write an attribute
						// with a fixed value for "2.0", "3.0" or "3.5" and leave the placeholder
						// unreplaced for any other runtime string.
						if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "10.0"))
						{
							if (!string.IsNullOrEmpty(runtimeVersion))
								templateData = templateData.Replace("$TargetFrameworkVersion$", "<TargetFrameworkVersion>v" + runtimeVersion + "</TargetFrameworkVersion>");
							else 
								templateData = templateData.Replace("$TargetFrameworkVersion$", string.Empty);
						} 
						else 
						{
							if (Common.Utilities.CompareOBDELIXStrings(runtimeVersion, "2.0"))
								templateData = templateData.Replace("$TargetFrameworkVersion$", "TargetFrameworkVersion=\"131072\"");
							else if (Common.Utilities.CompareOBDELIXStrings(runtimeVersion, "3.0"))
								templateData = templateData.Replace("$TargetFrameworkVersion$", "TargetFrameworkVersion=\"196608\"");
							else if (Common.Utilities.CompareOBDELIXStrings(runtimeVersion, "3.5"))
								templateData = templateData.Replace("$TargetFrameworkVersion$", "TargetFrameworkVersion=\"196613\"");
						}
					}
					else 
						templateData = templateData.Replace("$TargetFrameworkVersion$", string.Empty);

					// The 10.0 C++ reference names the library without a path, while older formats
					// give the relative path "ObroVik.IE.dll".
					if (Common.Utilities.CompareOBDELIXStrings(vsVersion, "10.0"))
					{
						rst = "<Reference Include=\"ObroVik.IE\">\r\n";
						rst += "  <CopyLocalSatelliteAssemblies>true</CopyLocalSatelliteAssemblies>\r\n";
						rst += "  <ReferenceOutputAssembly>true</ReferenceOutputAssembly>\r\n";
						rst += "</Reference>";
					} 
					else 
					{
						rst = "<AssemblyReference\r\n";
						rst += "\t\t\tRelativePath=\"ObroVik.IE.dll\"\r\n";
						rst += "\t\t\tAssemblyName=\"ObroVik.IE\"\r\n";
						rst += "\t\t/>";
					}
					templateData = templateData.Replace("$OBDELIXLibrary$", rst);
					templateData = templateData.Replace("$SHDocVw$", 
						GetInteropSection(prjLang, vsVersion, FindInteropFileName(interops, "SHDocVw")));
					templateData = templateData.Replace("$mshtml$", 
						GetInteropSection(prjLang, vsVersion, FindInteropFileName(interops, "mshtml")));
					templateData = templateData.Replace("$SNKName$", Path.GetFileName(snkFileName));
					break;
			}
		}

		/// <summary>
		/// Reads the file through a copy named temp.dll in the same folder, which replaces an
		/// existing one and is deleted afterwards. If copying fails and no such file exists, null
		/// is returned.
		/// </summary>
		byte[] LoadFile(string filename)
		{
			string _tempDLL = string.Empty;
			FileStream fStream = null;
			byte[] retVal = null;
			try 
			{
				_tempDLL = Path.Combine(Path.GetDirectoryName(filename), "temp.dll");
				try 
				{
					File.Copy(filename, _tempDLL, true);
				} 
				catch {}
				if (File.Exists(_tempDLL))
				{
					// The whole file is read with a single Read call into an array sized from the
					// stream length.
					fStream = new FileStream(_tempDLL, FileMode.Open);
					retVal = new byte[(int)fStream.Length];
					fStream.Read(retVal, 0, retVal.Length);
				}
			}
			finally 
			{
				if (fStream != null)
				{
					// temp.dll is deleted only when it was opened, and a failed delete is ignored.
					fStream.Close();
					try 
					{
						File.Delete(_tempDLL);
					} 
					catch {}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Patches a brace-structured key/value text file at fullPath with entries for one interop
		/// assembly. It picks the first value in piaList whose file name contains template after
		/// position 0 and reads the file. It inserts a pair of hierarchy entries keyed by a new
		/// GUID and then a file entry with the assembly's display name, source path and folder key.
		/// Finally it rewrites the file.
		/// </summary>
		private void AddPIALib(string fullPath, SortedList piaList, string template)
		{
			StringBuilder sb = null;
			string newPath = string.Empty;
			if (piaList != null)
			{
				string curPia = string.Empty;
				for (int i=0; i<piaList.GetValueList().Count; i++)
				{
					curPia = (string)piaList.GetValueList()[i];
					// The check is > 0, so a name that starts with template is not matched; e.g.
					// "SHDocVw" matches "Interop.SHDocVw.dll" at position 8.
					if (Common.Utilities.IndexOfOBDELIXString(Path.GetFileName(curPia), template) > 0)
					{
						newPath = curPia;
						break;
					}
				}
			}
			if (!string.IsNullOrEmpty(newPath) && File.Exists(newPath))
			{
				FileStream fs = new FileStream(fullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
				try 
				{
					if (fs != null)
					{
						StringWriter sw = new StringWriter();
						StreamReader sr = new StreamReader(fs, Encoding.Default);
						try 
						{
							sr.BaseStream.Seek(0, SeekOrigin.Begin);
							// Lines are copied one at a time through WriteLine, so every line ends
							// with the environment's newline in the rebuilt text.
							while (sr.Peek() > -1)
							{
								sw.WriteLine(sr.ReadLine());
							}
							sb = sw.GetStringBuilder();
						} 
						finally 
						{
							if (sr != null)
								sr.Close();
							if (sw != null)
								sw.Close();
						}
					}
				} 
				finally 
				{
					if (fs != null)
						fs.Close();
				}

				// An empty file is left unchanged.
				if (sb.Length > 0) 
				{
					string projectContent = sb.ToString();
					// Format "N" gives 32 hex digits without hyphens, used after "_" as the entry
					// key in both inserted blocks.
					string _guid = System.Guid.NewGuid().ToString("N").ToUpper();

					StringBuilder sbE = new StringBuilder();
					StringBuilder sbFile = new StringBuilder();
					sbFile.Append("\r\n\"Entry\"");
					sbFile.Append("\r\n{");
					sbFile.Append("\r\n\"MsmKey\" = \"8:_" + _guid + "\"");
					sbFile.Append("\r\n\"OwnerKey\" = \"8:_UNDEFINED\"");
					sbFile.Append("\r\n\"MsmSig\" = \"8:_UNDEFINED\"");
					sbFile.Append("\r\n}");
					sbFile.Append("\r\n\"Entry\"");
					sbFile.Append("\r\n{");
					sbFile.Append("\r\n\"MsmKey\" = \"8:_UNDEFINED\"");
					sbFile.Append("\r\n\"OwnerKey\" = \"8:_" + _guid + "\"");
					sbFile.Append("\r\n\"MsmSig\" = \"8:_UNDEFINED\"");
					sbFile.Append("\r\n}");

					//create file entry
					int _direcEnd = Common.Utilities.IndexOfOBDELIXString(projectContent, "\"Hierarchy\"");
					// The overload with a start index finds the first "{" after the "Hierarchy"
					// marker, and inserting at +1 places the entries just inside that block.
					int baseEnd = Common.Utilities.IndexOfOBDELIXString(projectContent, _direcEnd, "{"); 
					sb.Insert(baseEnd + 1, sbFile.ToString());

					// projectContent is refreshed after the first insert, so the "Folder" and
					// "File" positions found below refer to the same text that sb now holds.
					projectContent = sb.ToString();
					string publicToken = string.Empty;
					newPath = Path.GetFullPath(newPath);
					// LoadFile reads a copy, and Assembly.Load with a byte array loads from memory
					// rather than from the file path.
					byte[] fileContent = LoadFile(newPath);
					if (fileContent != null && fileContent.Length > 0)
					{
						Assembly currentAsm = Assembly.Load(fileContent);

						string assemblyAsString = currentAsm.GetName().Name + ", Version=";
						assemblyAsString += currentAsm.GetName().Version.ToString(4) + ", Culture=neutral, PublicKeyToken=";
						byte[] tokenAsBytes = currentAsm.GetName().GetPublicKeyToken();
						// Each token byte becomes two lowercase hex digits, with a leading zero
						// for values up to 15, e.g. 0x0A gives "0a" and 0xB7 gives "b7".
						for(int i=0; i<tokenAsBytes.Length; i++)
						{
							if (tokenAsBytes[i] >15)
								publicToken += tokenAsBytes[i].ToString("x");
							else 
								publicToken = publicToken + "0" + tokenAsBytes[i].ToString("x");
						}
						assemblyAsString += publicToken;

						//fix path
						newPath = newPath.Replace("\\", "\\\\");

						// get directory 
						string sGUID = "{3C67513D-01DD-4637-8A68-80971EB9504F}";
						_direcEnd = Common.Utilities.IndexOfOBDELIXString(projectContent, "\"Folder\"");
						int direcBegin = Common.Utilities.IndexOfOBDELIXString(projectContent, _direcEnd, sGUID); 
						// The start moves past the GUID and one more character, and then
						// _guid.Length + 1, that is 33, characters are taken as the folder key.
						direcBegin += sGUID.Length + 1;

						string folder = projectContent.Substring(direcBegin, _guid.Length + 1);

						sbE.Append("\r\n\"{9F6F8455-1EF1-4B85-886A-4223BCC8E7F7}:_" + _guid + "\"");
						sbE.Append("\r\n{");
						sbE.Append("\r\n\"AssemblyRegister\" = \"3:1\"");
						sbE.Append("\r\n\"AssemblyIsInGAC\" = \"11:FALSE\"");
						sbE.Append("\r\n\"AssemblyAsmDisplayName\" = \"8:" + assemblyAsString + "\"");
						sbE.Append("\r\n    \"ScatterAssemblies\"");
						sbE.Append("\r\n    {");
						sbE.Append("\r\n        \"_" + _guid + "\"");
						sbE.Append("\r\n        {");
						sbE.Append("\r\n        \"Name\" = \"8:adxregaddin.exe\"");
						sbE.Append("\r\n        \"Attributes\" = \"3:512\"");
						sbE.Append("\r\n        }");
						sbE.Append("\r\n    }");
						sbE.Append("\r\n\"SourcePath\" = \"8:" + newPath + "\"");
						sbE.Append("\r\n\"TargetName\" = \"8:\"");
						sbE.Append("\r\n\"Tag\" = \"8:\"");
						sbE.Append("\r\n\"Folder\" = \"8:" + folder + "\"");
						sbE.Append("\r\n\"Condition\" = \"8:\"");
						sbE.Append("\r\n\"Transitive\" = \"11:FALSE\"");
						sbE.Append("\r\n\"Vital\" = \"11:TRUE\"");
						sbE.Append("\r\n\"ReadOnly\" = \"11:FALSE\"");
						sbE.Append("\r\n\"Hidden\" = \"11:FALSE\"");
						sbE.Append("\r\n\"System\" = \"11:FALSE\"");
						sbE.Append("\r\n\"Permanent\" = \"11:FALSE\"");
						sbE.Append("\r\n\"SharedLegacy\" = \"11:FALSE\"");
						sbE.Append("\r\n\"PackageAs\" = \"3:1\"");
						sbE.Append("\r\n\"Register\" = \"3:1\"");
						sbE.Append("\r\n\"Exclude\" = \"11:FALSE\"");
						sbE.Append("\r\n\"IsDependency\" = \"11:FALSE\"");
						sbE.Append("\r\n\"IsolateTo\" = \"8:\"");
						sbE.Append("\r\n}");

						//create file entry
						_direcEnd = Common.Utilities.IndexOfOBDELIXString(projectContent, "\"File\"");
						baseEnd = Common.Utilities.IndexOfOBDELIXString(projectContent, _direcEnd, "{"); 
						// Same insertion pattern as for the hierarchy entries: just inside the
						// first "{" that follows the "File" marker.
						sb.Insert(baseEnd + 1, sbE.ToString());

						// save file
						fs = new FileStream(fullPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
						try 
						{
							StreamWriter sw = new StreamWriter(fs, Encoding.Default);
							sw.Write(sb.ToString());
							sw.Close();
						} 
						finally 
						{
							if (fs != null)
								fs.Close();
						}
					}
				}
			}
		}
		// -------------------------------------------------------
		#endregion
	}
}

/*
 * Registers or unregisters the output of a project open in the EnvDTE automation model: it sets
 * the COM registration setting, refreshes the loader manifests and writes the add-in, smart tag
 * and XLL registry entries. RegisterOBDELIXProject and UnregisterOBDELIXProject set buildMode,
 * switch the project's register-output setting in a way chosen by project kind, and start a
 * rebuild. DoBeforeBuild and DoAfterBuild take a build's scope and action. The first resolves the
 * primary output, stages loader files and stores manifest data in fields. The second, after a
 * successful solution build, creates a child AppDomain, unwraps a Registrator proxy there, passes
 * it those values through RegisterAssembly, and then resets them. ExamineAssembly uses the same
 * child-domain technique to read assembly metadata through GetAssemblyInfo.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Xml;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Security.Policy;
using System.Windows.Forms;

namespace ObroVik.Projects.Common
{
	/// <summary>
	///  OBDELIX IEWizard - Registrator class
	/// </summary>

	[ComVisible(false)]
	public partial class Registrator : MarshalByRefObject, IDisposable
	{
		#region DTEWindow class
		/// <summary>
		/// Wraps the IDE main window handle as an IWin32Window so MessageBox.Show in DoAfterBuild
		/// can be parented to it. The handle is read once, when GetHandle builds the wrapper.
		/// </summary>
		private class DTEWindow : IWin32Window
		{
			private IntPtr handle = IntPtr.Zero;

			private DTEWindow(EnvDTE.DTE dte)
			{
				this.handle = dte.MainWindow.HWnd;
			}

			public IntPtr Handle
			{
				get {return this.handle;}
			}

			public static IWin32Window GetHandle(EnvDTE.DTE dte)
			{
				return new DTEWindow(dte);
			}
		}
	
		#endregion

		#region OBDELIXOfficeHostApp

		/// <summary>
		/// Each host value is a distinct power of two, so several hosts combine into one bit mask
		/// such as SupportedApps, and RegisterAddinModule can test them one flag at a time.
		/// </summary>
		private enum OBDELIXOfficeHostApp
		{
			ohaUnknown =	0,
			ohaExcel =		1,
			ohaWord =		2,
			ohaOutlook =	4,
			ohaPowerPoint =	8,
			ohaAccess =		16,
			ohaProject =	32,
			ohaFrontPage =	64,
			ohaMapPoint =	128,
			ohaVisio =		256,
			ohaPublisher =	512,
			ohaInfoPath =	1024
		}
	
		#endregion

		#region BuildMode

		/// <summary>
		/// RebuildProject sets Register or Unregister, and DoAfterBuild's finally sets it back to
		/// Unknown. Unknown marks a build not started through the public register methods: it gets
		/// no progress form, no module registry work and no success message, though manifests and
		/// COM registration are still refreshed.
		/// </summary>
		[ComVisible(false)]
		public enum BuildMode
		{
			Unknown		= 0,
			Register	= 1,
			Unregister	= 2
		}
	
		#endregion

		#region const
		/// <summary>
		/// The *Kind values are compared with EnvDTE.Project.Kind. The switch statements upper-case
		/// Kind with ToUpperOBDELIXString before matching, so these constants must keep upper-case
		/// hex digits for a case label to hit.
		/// </summary>
		public const string CSharpProjectKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		public const string VBProjectKind = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		public const string VCProjectKind = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		public const string JSharpProjectKind = "{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}";
		public const string ChromeProjectKind = "{656346D9-4656-40DA-A068-22D5425D4639}";
		public const string DeploymentProjectKind = "{54435603-DBB4-11D2-8724-00A0C9A8B90C}";
		//
		public const string CSharpProjectType = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		public const string VBProjectType = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		public const string VCProjectType = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		public const string JSharpProjectType = "{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}";
		public const string ChromeProjectType = "{656346D9-4656-40DA-A068-22D5425D4639}";
		#endregion

		/// <summary>
		/// Used in DoBeforeBuild with GWL_HWNDPARENT (-8) to make the IDE main window the owner of
		/// the progress form.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		#region private members
		private bool disposed = false;

		/// <summary>
		/// Instance methods reach the IDE project only through this field. A Registrator created
		/// inside a child AppDomain keeps it null, so there only the arguments passed to
		/// RegisterAssembly or GetAssemblyInfo are available.
		/// </summary>
		private EnvDTE.Project project = null;
		/// <summary>
		/// Connected reports true exactly when this is non-null.
		/// </summary>
		private EnvDTE.BuildEvents dteBuildEvents = null;

		/// <summary>
		/// Full path of the built assembly. DoBeforeBuild computes it, DoAfterBuild tests it with
		/// File.Exists and clears it, and the child instance gets it from RegisterAssembly's
		/// parameter. An empty value makes File.Exists false, so registration is skipped.
		/// </summary>
		private string primaryOutput = string.Empty;
		/// <summary>
		/// These three hold what DoBeforeBuild read from the Loader folder's
		/// adxloader.dll.manifest. RegisterAssembly compares them with the built assembly.
		/// DoAfterBuild's finally clears only manifestXllClass; the token and name keep their
		/// values until a manifest is read again.
		/// </summary>
		private string manifestPublicToken = string.Empty;
		private string manifestAssemblyName = string.Empty;
		private string manifestXllClass = string.Empty;

		/// <summary>
		/// Set only by the two public register methods and cleared after every build, so a build
		/// the user starts alone shows no progress form.
		/// </summary>
		private bool showProgress = false;
		private ProgressForm progressForm = null;
		private BuildMode buildMode = BuildMode.Unknown;
		private string vsVersion = string.Empty;
		/// <summary>
		/// ChromeRebuild sets this. When true, the register choice lives as a marker line in
		/// PostBuildEvent instead of a configuration property, and GetRegisterOutputState,
		/// DoAfterBuild and RegisterAssembly branch on it.
		/// </summary>
		private bool prismBugMode = false; //true for .NET Compact Framework
		private OBDELIXRuntimeType runtimePrjType = OBDELIXRuntimeType.Unknown;
		private int GWL_HWNDPARENT = -8;
		/// <summary>
		/// Names of assemblies ScanDependencies has already descended into. Each reference is
		/// expanded at most once, which also ends reference cycles. The list lives on the instance
		/// and is never cleared.
		/// </summary>
		private SortedList checkList = new SortedList();
		#endregion

		//
		public Registrator()
		{
		}

		#region public properties
		public bool Connected {get {return this.dteBuildEvents != null;}}
		public OBDELIXRuntimeType RuntimePrjType {get {return this.runtimePrjType;}}
		public EnvDTE.Project Project {get {return this.project;}}
		#endregion

		#region public methods
		/// <summary>
		/// Setting showProgress before the rebuild starts lets DoBeforeBuild show the progress
		/// form. Errors while starting the rebuild are shown to the user rather than thrown.
		/// </summary>
		public void RegisterOBDELIXProject()
		{
			try
			{
				this.showProgress = true;
				this.RebuildProject(true);
			}
			catch (Exception ex)
			{
				OBDELIXExceptionManager.ShowError(this, ex);
			}
		}

		/// <summary>
		/// Same path as RegisterOBDELIXProject with register false: the project's register setting
		/// is cleared and buildMode becomes Unregister.
		/// </summary>
		public void UnregisterOBDELIXProject()
		{
			try
			{
				this.showProgress = true;
				this.RebuildProject(false);
			}
			catch (Exception ex)
			{
				OBDELIXExceptionManager.ShowError(this, ex);
			}
		}
		#endregion

		#region static Library methods

		/// <summary>
		/// Reads metadata of an assembly file without loading it into the caller's domain. A child
		/// AppDomain is created with its base at the file's folder, a Registrator is created there
		/// from this assembly's location, and GetAssemblyInfo fills the ref values across the
		/// boundary. Unloading the domain in finally releases what the child loaded, even on
		/// failure.
		/// </summary>
		public static void ExamineAssembly(bool scanDependencies, string assemblyfile, int handle, ref string processor, ref string version, 
			ref string publicToken, ref string culture, ref string dependencies, ref string appName, ref string publisher, ref int apps, ref string imageRuntimeVersion)
		{
			Evidence def = null;
			AppDomain domain = null;
			string domainName = "adxregistrator";
			string fullPath = Path.GetFullPath(assemblyfile);
			Registrator reg = null;
			AppDomain current = null;

			try
			{
				AppDomainSetup setup = new AppDomainSetup();
				{
					// AppDomainSetup takes this setting as a string; "false" makes the child load
					// files from their real location.
					setup.ShadowCopyFiles = "false";
					setup.ApplicationBase = Path.GetDirectoryName(assemblyfile);
					//
					current = AppDomain.CurrentDomain;
					// For the duration of the call, any failed assembly resolution in the caller's
					// domain returns the assembly that defines Registrator. The handler is
					// detached in finally.
					current.AssemblyResolve += new ResolveEventHandler(AssemblyResolveEventHandler);
					//
					domain = AppDomain.CreateDomain(domainName, def, setup);
					if (domain == null)
						throw new ApplicationException("Unable to create an instance of the AppDomain class.");
					// Registrator derives from MarshalByRefObject, so the unwrapped object is a
					// proxy and every call on reg runs inside the child domain.
					reg = domain.CreateInstanceFromAndUnwrap(Assembly.GetAssembly(typeof(Registrator)).Location, typeof(Registrator).FullName) as Registrator;
					if(reg != null)
					{
						// GetAssemblyInfo reports failure by returning an Exception instead of
						// throwing. It is rethrown here in the caller's domain.
						Exception exception = reg.GetAssemblyInfo(scanDependencies, fullPath, 
							ref processor, ref version, ref publicToken, ref culture, ref dependencies, 
							ref appName, ref publisher, ref apps, ref imageRuntimeVersion);
						if(exception != null)
							throw exception;
					}
					else
						throw new ApplicationException("Unable to create proxy for the Registrator class.");
				}
			}
			finally
			{
				//
				if(current != null)
					current.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveEventHandler);
				//
				if(domain != null)
					AppDomain.Unload(domain);
			}
		}
		#endregion

		#region methods for build events
		/// <summary>
		/// For C#, VB and J# kinds. RegisterForComInterop is set on the configuration named like
		/// the active solution configuration, on the project's active platform. The project is
		/// saved so the build sees the change, then rebuilt. Build.RebuildSelection is preferred;
		/// SolutionBuild.BuildProject with WaitForBuildToFinish false is the fallback.
		/// </summary>
		private void VSLangRebuild(bool register) 
		{
			EnvDTE.Command com = null;
			EnvDTE.Configuration config = null;
			EnvDTE.SolutionBuild build = this.project.DTE.Solution.SolutionBuild;
			//
			config = project.ConfigurationManager.Item(build.ActiveConfiguration.Name, project.ConfigurationManager.ActiveConfiguration.PlatformName);
			config.Properties.Item("RegisterForComInterop").Value = register;
			this.project.Save(project.FullName);
			//
			try {com = ((EnvDTE._DTE)this.project.DTE).Commands.Item("Build.RebuildSelection", -1);} catch {build.BuildProject(build.ActiveConfiguration.Name, this.project.UniqueName, false);}
			//
			if (com != null)
			{
				// com is null only when the lookup threw, and the catch has then already started
				// BuildProject. So this block runs only after a successful lookup, and each call
				// starts exactly one build.
				if (com.IsAvailable == true)
					((EnvDTE._DTE)this.project.DTE).ExecuteCommand("Build.RebuildSelection", "");
				else
					build.BuildProject(build.ActiveConfiguration.Name, this.project.UniqueName, false);
			}
		}
		
		/// <summary>
		/// Same rebuild sequence as VSLangRebuild, except for two differences. Where the register
		/// choice is stored depends on whether the configuration exposes Properties. The save goes
		/// through File.SaveAll in SaveSolution instead of Project.Save.
		/// </summary>
		private void ChromeRebuild(bool register)
		{
			EnvDTE.Command com = null;
			EnvDTE.Configuration config = null;

			EnvDTE.SolutionBuild build = this.project.DTE.Solution.SolutionBuild;
			config = project.ConfigurationManager.Item(build.ActiveConfiguration.Name, project.ConfigurationManager.ActiveConfiguration.PlatformName);
			EnvDTE.Properties propsCfg = config.Properties;
			if(propsCfg == null) //bug in the .NET Compact Framework VS.NET 2003
			{
				this.prismBugMode = true;
				string oldValue;
				EnvDTE.Property prop;
				for(int i = 1; i <= this.project.Properties.Count; i++)
				{
					prop = this.project.Properties.Item(i);
					if(Utilities.CompareOBDELIXStrings(prop.Name, "PostBuildEvent"))
					{
						oldValue = prop.Value.ToString();
						// Any earlier marker is removed before a new one is appended, so repeated
						// runs leave exactly one. CRLF-prefixed forms go first so the line break
						// before a marker goes with it; bare forms catch a marker that was the
						// whole value. Example: 'copy a b\r\nrem Registering project...' with
						// register false becomes 'copy a b\r\nrem Unregistering project...'.
						if(!string.IsNullOrEmpty(oldValue))
						{
							//remove my strings
							oldValue = oldValue.Replace("\r\nrem Registering project...", string.Empty);
							oldValue = oldValue.Replace("\r\nrem Unregistering project...", string.Empty);
							oldValue = oldValue.Replace("rem Registering project...", string.Empty);
							oldValue = oldValue.Replace("rem Unregistering project...", string.Empty);
							oldValue = oldValue.Trim();
							//
							if(!string.IsNullOrEmpty(oldValue))
								prop.Value = oldValue + (register ? "\r\nrem Registering project..." : "\r\nrem Unregistering project...");
							else
								prop.Value = (register ? "rem Registering project..." : "rem Unregistering project...");
						}
						else
							prop.Value = (register ? "rem Registering project..." : "rem Unregistering project...");
						// Only the first property named like PostBuildEvent is changed.
						break;
					}
				}
			}
			else
			{
				this.prismBugMode = false;//standard .NET Framework like C#, VB etc.
				config.Properties.Item("RegisterForComInterop").Value = register;
			}

			// Saving all puts the changed property or PostBuildEvent on disk before the rebuild
			// reads the project.
			Registrator.SaveSolution(this.project);
			//
			try {com = ((EnvDTE._DTE)this.project.DTE).Commands.Item("Build.RebuildSelection", -1);} catch {build.BuildProject(build.ActiveConfiguration.Name, this.project.UniqueName, false);}
			//
			if (com != null)
			{
				if (com.IsAvailable == true)
					((EnvDTE._DTE)this.project.DTE).ExecuteCommand("Build.RebuildSelection", "");
				else
					build.BuildProject(build.ActiveConfiguration.Name, this.project.UniqueName, false);
			}
		}

		/// <summary>
		/// The VC objects are reached by late binding on project.Object. The method takes the
		/// configuration named like the active solution configuration, sets one tool property,
		/// saves, and calls Rebuild on that configuration directly. vsVersion picks the property:
		/// '7.1' uses Web Deployment's RegisterOutput, '8.0' uses Linker's RegisterOutput, and any
		/// other value uses Linker's PerUserRedirection.
		/// </summary>
		private void VCRebuild(bool register)
		{
			object objConfigs = this.project.Object.GetType().InvokeMember("Configurations", BindingFlags.GetProperty, null, this.project.Object, null);
			object objConfig = objConfigs.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, objConfigs, new object[] {((EnvDTE._DTE)this.project.DTE).Solution.SolutionBuild.ActiveConfiguration.Name});
			object objTools = objConfig.GetType().InvokeMember("Tools", BindingFlags.GetProperty, null, objConfig, null);
			object objTool;
			// GetRegisterOutputState reads back the same tool property with the same version
			// switch, so the two must stay in step.
			if(Utilities.CompareOBDELIXStrings(this.vsVersion, "7.1"))
			{
				objTool = objTools.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, objTools, new object[] {"Web Deployment"});
				objTool.GetType().InvokeMember("RegisterOutput", BindingFlags.SetProperty, null, objTool, new object[] {register});
			}
			else
			{
				objTool = objTools.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, objTools, new object[] {"Linker"});
				if(Utilities.CompareOBDELIXStrings(this.vsVersion, "8.0"))
					objTool.GetType().InvokeMember("RegisterOutput", BindingFlags.SetProperty, null, objTool, new object[] {register});
				else
					objTool.GetType().InvokeMember("PerUserRedirection", BindingFlags.SetProperty, null, objTool, new object[] {register});
			}
			this.project.Object.GetType().InvokeMember("Save", BindingFlags.InvokeMethod, null, this.project.Object, null);
			//
			objConfig.GetType().InvokeMember("Rebuild", BindingFlags.InvokeMethod, null, objConfig, null);
		}
		#endregion

		#region Static methods

		/// <summary>
		/// Reports whether the project is set to register its output; only the marker-line Chrome
		/// path and VC projects are read, every other case is false.
		/// </summary>
		private bool GetRegisterOutputState()
		{
			if(Utilities.CompareOBDELIXStrings(this.project.Kind, Registrator.ChromeProjectKind))
			{
				if(prismBugMode)
				{
					string oldValue;
					EnvDTE.Property prop;
					for(int i = 1; i <= this.project.Properties.Count; i++)
					{
						prop = this.project.Properties.Item(i);
						if(Utilities.CompareOBDELIXStrings(prop.Name, "PostBuildEvent"))
						{
							oldValue = prop.Value.ToString();
							if(!string.IsNullOrEmpty(oldValue))
							{
								// 'rem Unregistering project...' does not contain this text,
								// because there 'rem ' is followed by 'Un'. Only a register marker
								// yields true.
								if(Utilities.IndexOfOBDELIXString(oldValue, "rem Registering project") != -1)
									return true;
							}
							break;
						}
					}
				}
			}
			else if(Utilities.CompareOBDELIXStrings(this.project.Kind, Registrator.VCProjectKind))
			{
				// Same late-bound lookup and vsVersion switch as VCRebuild, but reading the
				// property instead of setting it.
				object objConfigs = this.project.Object.GetType().InvokeMember("Configurations", BindingFlags.GetProperty, null, this.project.Object, null);
				object objConfig = objConfigs.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, objConfigs, new object[] {((EnvDTE._DTE)this.project.DTE).Solution.SolutionBuild.ActiveConfiguration.Name});
				object objTools = objConfig.GetType().InvokeMember("Tools", BindingFlags.GetProperty, null, objConfig, null);
				object objTool;
				if(Utilities.CompareOBDELIXStrings(this.vsVersion, "7.1"))
				{
					objTool = objTools.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, objTools, new object[] {"Web Deployment"});
					return Convert.ToBoolean(objTool.GetType().InvokeMember("RegisterOutput", BindingFlags.GetProperty, null, objTool, null));
				}
				else
				{
					objTool = objTools.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, objTools, new object[] {"Linker"});
					if(Utilities.CompareOBDELIXStrings(this.vsVersion, "8.0"))
						return Convert.ToBoolean(objTool.GetType().InvokeMember("RegisterOutput", BindingFlags.GetProperty, null, objTool, null));
					else
						return Convert.ToBoolean(objTool.GetType().InvokeMember("PerUserRedirection", BindingFlags.GetProperty, null, objTool, null));
				}
			}
			return false;
		}

		/// <summary>
		/// Loads the manifest with external resolution off and parses the name attribute of the
		/// root's assemblyIdentity child. Example: 'MyAddin, PublicKeyToken=ab12' sets
		/// storedAssemblyName to 'MyAddin' and returns 'ab12'; 'MyAddin' alone returns an empty
		/// token. Any exception is swallowed, so a missing or malformed file gives an empty token.
		/// </summary>
		private static string GetPublicTokenFromManifest(string loaderManifest, string assemblyName, ref string storedAssemblyName, ref string storedXllClass)
		{
			string result = string.Empty;
			XmlTextReader reader = null;
			XmlDocument doc = new XmlDocument();
			try
			{
				try
				{
					reader = new XmlTextReader(loaderManifest);
					reader.XmlResolver = null;
					doc.Load(reader);
				}
				finally
				{
					if(reader != null)
						reader.Close();
				}	
				//
				XmlElement root = doc.DocumentElement;
				if(root != null)
				{
					XmlElement identity = root["assemblyIdentity"];
					if(identity != null)
					{
						XmlAttribute attr = identity.Attributes["name"];
						if(attr != null)
						{
							string[] splitValue;
							splitValue = attr.Value.Split(new char[] {','});
							if(splitValue.Length == 1)
							{
								storedAssemblyName = splitValue[0].Trim();
							}
							else if(splitValue.Length > 1)
							{
								storedAssemblyName = splitValue[0].Trim();
								// The token is the text after the first '=' in the second
								// comma-separated part. Any parts after that are ignored.
								splitValue = splitValue[1].Split(new char[] {'='});
								if(splitValue.Length > 1)
								{
									result = splitValue[1].Trim();
								}
							}
						}
						// The xllClass attribute is optional. storedXllClass changes only when the
						// attribute is present.
						attr = identity.Attributes["xllClass"];
						if(attr != null)
						{
							storedXllClass = attr.Value;
						}
					}
				}
			}
			catch {}
			return result;
		}

		/// <summary>
		/// Streams the project file and returns the text of the first non-empty OutputPath inside a
		/// PropertyGroup whose Condition contains the configuration name past index 0. Example:
		/// configuration 'Release' with Condition "'$(Configuration)' == 'Release'" matches. Each
		/// new PropertyGroup resets the flag, so an OutputPath in an unconditioned group is
		/// skipped. A read error returns an empty string.
		/// </summary>
		private static string GetChromeOutputPath(string fullPath, string configuration)
		{
			bool good = false;
			XmlTextReader xmlReader = null;
			string strXmlVal = string.Empty;

			try
			{
				xmlReader = new XmlTextReader(fullPath);
				xmlReader.XmlResolver = null;

				// These calls step past the prolog and the root start tag before the loop reads
				// child nodes.
				xmlReader.MoveToContent();
				xmlReader.Read();
				while(!xmlReader.EOF)
				{
					xmlReader.Read();
					xmlReader.MoveToContent();
					if(xmlReader.NodeType == XmlNodeType.Element)
					{
						if(Utilities.CompareOBDELIXStrings(xmlReader.Name, "PropertyGroup"))
						{
							good = false;
							if(xmlReader.HasAttributes)
							{
								string val = xmlReader.GetAttribute("Condition");
								if(Utilities.IndexOfOBDELIXString(val, configuration) > 0)
									good = true;
							}
						}
						else if(good && Utilities.CompareOBDELIXStrings(xmlReader.Name, "OutputPath"))
						{
							if(!xmlReader.IsEmptyElement)
								return xmlReader.ReadElementString();
						}
					}
				}
			}
			catch {}
			finally
			{
				if(xmlReader != null) 
					xmlReader.Close();
			}
			return string.Empty;
		}

		/// <summary>
		/// File.SaveAll runs only when the command exists and is available. A failed lookup is
		/// ignored, and nothing is saved then.
		/// </summary>
		private static void SaveSolution(EnvDTE.Project project)
		{
			EnvDTE.Command cmd = null;
			try
			{
				cmd = project.DTE.Commands.Item("File.SaveAll", -1);
			}
			catch {}
			//
			if(cmd != null && cmd.IsAvailable)
			{
				project.DTE.ExecuteCommand("File.SaveAll", "");
			}
		}

		/// <summary>
		/// Works out the full path of the built assembly per project kind. Any kind not listed
		/// throws. SaveSolution runs only on the Chrome branch, because that branch reads the
		/// project file from disk.
		/// </summary>
		public static string GetPrimaryOutput(EnvDTE.Project project)
		{
			string result = string.Empty;
			EnvDTE.SolutionBuild solutionBuild = project.DTE.Solution.SolutionBuild;
			//
			switch (Utilities.ToUpperOBDELIXString(project.Kind))
			{
				case Registrator.CSharpProjectKind:
				case Registrator.VBProjectKind:
				case Registrator.JSharpProjectKind: 
				{
					string folder = string.Empty;
					string name = string.Empty;
					// All project properties are scanned for FULLPATH (the project folder) and
					// OUTPUTFILENAME. Either one stays empty if it is not found.
					for(int i = 1; i <= project.Properties.Count; i++)
					{
						EnvDTE.Property prop = project.Properties.Item(i);
						if(Utilities.CompareOBDELIXStrings(prop.Name, "FULLPATH"))
							folder = (string)prop.Value;
						else if(Utilities.CompareOBDELIXStrings(prop.Name, "OUTPUTFILENAME"))
							name = (string)prop.Value;
					}
					//
					EnvDTE.Configuration activeConfig = project.ConfigurationManager.ActiveConfiguration;
					string path = Convert.ToString(activeConfig.Properties.Item("OutputPath").Value);
					// A rooted OutputPath is used as is; a relative one is resolved against the
					// project folder. Example: folder C:\P\, OutputPath bin\Debug\ and file A.dll
					// give C:\P\bin\Debug\A.dll. An empty OutputPath puts the file directly in the
					// project folder.
					if(path != string.Empty)
					{
						if(Path.IsPathRooted(path)) 
						{
							result = Path.Combine(path, name);
						}
						else 
						{
							result = Path.GetFullPath(Path.Combine(folder, path));
							result = Path.Combine(result, name);
						}
					}
					else
						result = Path.Combine(folder, name);
					break;
				}
				case Registrator.VCProjectKind:
				{
					object objConfigs = project.Object.GetType().InvokeMember("Configurations", BindingFlags.GetProperty, null, project.Object, null);
					//
					int count = Convert.ToInt32(objConfigs.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, objConfigs, null));
					//
					for (int i = 1; i <= count ; i++ )
					{
						object objConfig = objConfigs.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, objConfigs, new object[] {i});
						string name = Convert.ToString(objConfig.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, objConfig, null));
						// Takes the first configuration whose name contains the active solution
						// configuration name; for example, 'Debug' matches 'Debug|Win32'. With no
						// match the result stays empty.
						if(Utilities.IndexOfOBDELIXString(name, solutionBuild.ActiveConfiguration.Name) >= 0)
						{
							result = Convert.ToString(objConfig.GetType().InvokeMember("PrimaryOutput", BindingFlags.GetProperty, null, objConfig, null));
							break;
						}
					}
					break;
				}
				case Registrator.ChromeProjectKind:
				{
					Registrator.SaveSolution(project);
					string folder = string.Empty;
					string name = string.Empty;
					for(int i = 1; i <= project.Properties.Count; i++)
					{
						EnvDTE.Property prop = project.Properties.Item(i);
						if(Utilities.CompareOBDELIXStrings(prop.Name, "FULLPATH"))
							folder = (string)prop.Value;
						else if(Utilities.CompareOBDELIXStrings(prop.Name, "ASSEMBLYNAME"))
							name = (string)prop.Value;
					}
					//
					string path = Registrator.GetChromeOutputPath(project.FullName, project.ConfigurationManager.ActiveConfiguration.ConfigurationName);
					if(path != string.Empty)
					{
						if(Path.IsPathRooted(path)) 
						{
							// The file name is ASSEMBLYNAME with its extension replaced by .dll;
							// for example, MyLib gives MyLib.dll. If no OutputPath is found, the
							// raw ASSEMBLYNAME is joined to the folder without adding .dll.
							result = Path.Combine(path, Path.GetFileNameWithoutExtension(name) + ".dll");
						}
						else 
						{
							result = Path.GetFullPath(Path.Combine(folder, path));
							result = Path.Combine(result, Path.GetFileNameWithoutExtension(name) + ".dll");
						}
					}
					else
						result = Path.Combine(folder, name);
				}
					break;
				default:
					throw new Exception("Unsupported project type.");
			}
			return result;
		}

		/// <summary>
		/// Returns the directory of the project file for managed and Chrome kinds, and the
		/// late-bound ProjectDirectory for VC. Other kinds throw, just as in GetPrimaryOutput.
		/// </summary>
		private string GetProjectFolder()
		{
			string folder = string.Empty;
			switch (Utilities.ToUpperOBDELIXString(project.Kind))
			{
				case Registrator.CSharpProjectKind:
				case Registrator.JSharpProjectKind:
				case Registrator.VBProjectKind:
				{
					folder = Path.GetDirectoryName(this.project.FullName);
					break;
				}
				case Registrator.VCProjectKind:
				{
					object obj = this.project.Object;
					folder = Convert.ToString(obj.GetType().InvokeMember("ProjectDirectory", BindingFlags.GetProperty, null, obj, null));
					break;
				}
				case Registrator.ChromeProjectKind:
				{
					folder = Path.GetDirectoryName(this.project.FullName);
					break;
				}
				default:
					throw new Exception("Unsupported project type.");
			}
			return folder;
		}

		/// <summary>
		/// Rewrites the manifest in place and saves it as indented UTF-8. The assemblyIdentity name
		/// becomes 'assemblyName' when there is no token, or 'assemblyName, PublicKeyToken=token'
		/// when there is one. Every exception is swallowed, so a missing manifest stays missing.
		/// The return value is always empty.
		/// </summary>
		private static string SetPublicTokenInManifest(string loaderManifest, string assemblyName, string publicToken, string xllClass)
		{
			string result = string.Empty;
			XmlTextReader reader = null;
			XmlDocument doc = new XmlDocument();
			try
			{
				try
				{
					reader = new XmlTextReader(loaderManifest);
					reader.XmlResolver = null;
					doc.Load(reader);
				}
				finally
				{
					if(reader != null)
						reader.Close();
				}	
				//
				XmlElement root = doc.DocumentElement;
				if(root != null)
				{
					XmlElement identity = root["assemblyIdentity"];
					if(identity != null)
					{
						XmlAttribute attr = identity.Attributes["name"];
						if(attr != null)
						{
							string[] splitValue;
							splitValue = attr.Value.Split(new char[] {','});
							if(splitValue.Length >= 1)
							{
								if(publicToken == string.Empty)
									attr.Value = assemblyName;
								else
									attr.Value = assemblyName + ", PublicKeyToken=" + publicToken;
							}
						}
						// An existing xllClass attribute gets the new value; when the attribute is
						// absent, none is added.
						attr = identity.Attributes["xllClass"];
						if(attr != null)
						{
							attr.Value = xllClass;
						}
					}
				}
				//
				XmlTextWriter writer = null;
				try
				{
					writer = new XmlTextWriter(loaderManifest, System.Text.Encoding.UTF8);
					writer.Formatting = Formatting.Indented;
					doc.WriteTo(writer);
					writer.Flush();
				}
				finally
				{
					if (writer != null)
						writer.Close();
				}
			}
			catch {}
			return result;
		}

		/// <summary>
		/// Appends the public key token as lowercase hex, two digits per byte. Bytes 0 to 15 get a
		/// leading zero: bytes 0x0A and 0xB3 give '0ab3'. The method appends to publicToken, so
		/// callers pass an empty string. An unsigned assembly has an empty token and leaves
		/// publicToken unchanged.
		/// </summary>
		private static void GetPublicToken(Assembly assembly, bool searchForXll, ref string publicToken, ref string xllClass)
		{
			//public key token
			byte[] token = assembly.GetName().GetPublicKeyToken();
			if(token != null)
			{
				for(int i = 0; i < token.Length; i++)
				{
					if (token[i] > 15)
						publicToken = publicToken + token[i].ToString("x");
					else
						publicToken = publicToken + "0" + token[i].ToString("x");
				}
			}

			//search for XLL class
			if(searchForXll)
			{
				// Only exported classes are checked, and only their direct base type. The first
				// class whose base type name contains ADXXLLModule wins.
				Type[] types = assembly.GetExportedTypes();
				Type type;
				string obdelixBaseType;
				for (int i = 0; i < types.Length; i++)
				{
					type = types[i];
					if(type.IsClass)
					{
						if (type.BaseType == null)
							continue;
						obdelixBaseType = type.BaseType.Name;
						if (Utilities.IndexOfOBDELIXString(obdelixBaseType, "ADXXLLModule") >= 0)
						{
							xllClass = type.FullName;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds a 64-bit loader next to an existing 32-bit loader in the project's Loader folder.
		/// The copy comes from the Redistributables folder beside the product bin directory. The
		/// plain adxloader.dll name is checked first, then adxloader.&lt;assembly&gt;.dll; the
		/// 64-bit copy takes the matching name. An existing 64-bit file is never overwritten.
		/// </summary>
		private void CheckX64Support(string loaderFolder, string assemblyName)
		{
			string redistRoot = Path.GetFullPath(Path.Combine(Utilities.GetOBDELIXProductBinDirectory(), "..\\Redistributables"));
			//
			string loaderPath = Path.Combine(loaderFolder, "adxloader.dll");
			//
			if(File.Exists(loaderPath))
			{
				loaderPath = Path.Combine(loaderFolder, "adxloader64.dll");
				if (!File.Exists(loaderPath))
					File.Copy(Path.Combine(redistRoot, "adxloader64.dll"), loaderPath);
			}
			else
			{
				loaderPath = Path.Combine(loaderFolder, "adxloader." + assemblyName + ".dll");
				if(File.Exists(loaderPath))
				{
					loaderPath = Path.Combine(loaderFolder, "adxloader64." + assemblyName + ".dll");
					if (!File.Exists(loaderPath))
						File.Copy(Path.Combine(redistRoot, "adxloader64.dll"), loaderPath);
				}
			}
		}

		/// <summary>
		/// Renames loaders named '&lt;loaderName&gt;.&lt;x&gt;.dll' whose middle part differs from
		/// the current assembly name: it copies to the new name, then deletes the old file.
		/// Example: with assembly NewAddin, adxloader.OldAddin.dll becomes adxloader.NewAddin.dll.
		/// A failed copy, for example when the target already exists, leaves the old file. The
		/// caller checks that Loader exists, since GetFiles would throw otherwise.
		/// </summary>
		private void CheckRenamedXllAssembly(string projectFolder, string loaderName, string assemblyName)
		{
			string[] loaders = Directory.GetFiles(Path.Combine(projectFolder, "Loader") , loaderName + ".*.dll");
			//
			string item;
			string[] parts;
			foreach(string loader in loaders)
			{
				item = Path.GetFileName(loader);
				parts = item.Split(new char[] {'.'});
				// Names with fewer than three dot-separated parts, such as adxloader.dll, have no
				// assembly part and are left alone.
				if(parts.Length > 2)
				{
					if(!Utilities.CompareOBDELIXStrings(parts[1], assemblyName))
					{
						//rename
						try
						{
							File.Copy(loader, Path.Combine(Path.GetDirectoryName(loader), loaderName + "." + assemblyName + ".dll"));
							File.Delete(loader);
						}
						catch {}
					}
				}
			}
		}

		#endregion

		#region Build Event Handlers
		/// <summary>
		/// Handles only solution-scope builds. Clearing primaryOutput first means an early return
		/// or failure leaves an empty path, so DoAfterBuild's File.Exists check skips registration.
		/// </summary>
		private void DoBeforeBuild(
			EnvDTE.vsBuildScope scope, EnvDTE.vsBuildAction action
			)
		{
			this.primaryOutput = string.Empty;

			if(scope != EnvDTE.vsBuildScope.vsBuildScopeSolution)
				return;
			//
			try
			{
				// For projects that are not VSTOCompatible: resolve the output path, clear old
				// loaders from the output folder, delete VC .tlog files, bring the Loader folder
				// up to date, and copy its files into the output folder.
				if(this.runtimePrjType != OBDELIXRuntimeType.VSTOCompatible)
				{
					string[] files;
					string outputFolder = string.Empty;
					string tempFolder = string.Empty;
					this.primaryOutput = GetPrimaryOutput(this.project);
					outputFolder = Path.GetDirectoryName(this.primaryOutput);
					if(Directory.Exists(outputFolder))
					{
						//remove all old files
						files = Directory.GetFiles(outputFolder, "adxloader*");
						// Every adxloader* file in the output folder is deleted so the copies
						// below start fresh. A file that cannot be deleted stays, and because the
						// copy below never overwrites, that old file is kept.
						foreach(string file in files)
						{
							try
							{
								File.Delete(file);
							}
							catch {}
						}
					}
					string projectFolder = this.GetProjectFolder();
					if(Utilities.CompareOBDELIXStrings(this.project.Kind, Registrator.ChromeProjectKind))
					{
					}
					else if(Utilities.CompareOBDELIXStrings(this.project.Kind, Registrator.VCProjectKind))
					{
						//remove temporary files
						string[] tlogs = Directory.GetFiles(projectFolder, "*.tlog", SearchOption.AllDirectories);
						// The .tlog files are collected from every subfolder of the VC project
						// folder. A failed delete is ignored file by file.
						if(tlogs.Length > 0)
						{
							for(int i = 0; i < tlogs.Length; i++)
							{
								try
								{
									File.Delete(tlogs[i]);
								}
								catch {}
							}
						}
					}
					string primaryAssemblyName;
					primaryAssemblyName = Path.GetFileNameWithoutExtension(this.primaryOutput);
					// Renaming runs before the x64 check, so CheckX64Support finds the 32-bit
					// loader under the current assembly name.
					if(Directory.Exists(Path.Combine(projectFolder, "Loader")))
					{
						//check for renamed xlls
						this.CheckRenamedXllAssembly(projectFolder, "adxloader", primaryAssemblyName);
						this.CheckRenamedXllAssembly(projectFolder, "adxloader64", primaryAssemblyName);
						//check for the x64 support
						this.CheckX64Support(Path.Combine(projectFolder, "Loader"), primaryAssemblyName);
						//
						string projectLoaderFolder = outputFolder;
						// Inside this loop, outputFolder is reused as the target file path, while
						// projectLoaderFolder keeps the real output directory.
						files = Directory.GetFiles(Path.Combine(projectFolder, "Loader"), "adxloader*");
						foreach(string file in files)
						{
							outputFolder = Path.Combine(projectLoaderFolder, Path.GetFileName(file));
							if(Utilities.CompareOBDELIXStrings(Path.GetFileName(file), "adxloader.dll.manifest"))
							{
								// The manifest's token, assembly name and XLL class are kept in
								// fields for RegisterAssembly to compare against the built
								// assembly.
								this.manifestPublicToken = Registrator.GetPublicTokenFromManifest(file, primaryAssemblyName, ref manifestAssemblyName, ref manifestXllClass);
							}
							// Files already in the output folder are not overwritten. The folder
							// is created if the build has not made it yet.
							if(!File.Exists(outputFolder))
							{
								if(!Directory.Exists(projectLoaderFolder))
									Directory.CreateDirectory(projectLoaderFolder);
								//
								File.Copy(file, outputFolder);
							}
						}
					}
				
					// The progress bar advances once here and twice more in DoAfterBuild. The
					// owner set through SetWindowLong ties the form to the IDE window.
					if(this.showProgress && this.buildMode != BuildMode.Unknown)
					{
						this.progressForm = new ProgressForm();
						progressForm.ProgressLabel.Text = "The '" + this.project.Name + "' project is being " + (this.buildMode == BuildMode.Register ? "registered" : "unregistered") + "...";
						Registrator.SetWindowLong(progressForm.Handle, this.GWL_HWNDPARENT, (int)project.DTE.MainWindow.HWnd);
						progressForm.Show();
						progressForm.Progress.Value += 1;
						progressForm.Update();
					}
				}
				else if(this.runtimePrjType == OBDELIXRuntimeType.VSTOCompatible)
				{
				}
			}
			catch(Exception ex)
			{
				// On any failure primaryOutput is cleared, so DoAfterBuild will not register this
				// build.
				this.primaryOutput = string.Empty;
				OBDELIXExceptionManager.ShowError(this, ex);
			}
		}

		/// <summary>
		/// Registration runs only for a solution-scope build with LastBuildInfo 0, meaning no
		/// project failed, and an existing primary output. The assembly is loaded and registered
		/// inside a child AppDomain through a proxy. Unloading that domain in the inner finally
		/// releases what was loaded there.
		/// </summary>
		private void DoAfterBuild(
			EnvDTE.vsBuildScope scope, EnvDTE.vsBuildAction action
			)
		{
			if(scope != EnvDTE.vsBuildScope.vsBuildScopeSolution)
				return;
            //
			try
			{
				if(project.DTE.Solution.SolutionBuild.LastBuildInfo == 0)
				{
					if (this.runtimePrjType != OBDELIXRuntimeType.VSTOCompatible)
					{
						if(File.Exists(primaryOutput))
						{
							if(this.progressForm != null)
							{
								this.progressForm.Progress.Value += 1;
								this.progressForm.Update();
							}
							Evidence def = null;
							AppDomain domain = null;
							AppDomain current = null;
							string domainName = "adxregistrator";
							string projectPath = this.GetProjectFolder();

							try
							{
								//
								string configurationName = this.project.DTE.Solution.SolutionBuild.ActiveConfiguration.Name;
								string outputFileName = Path.GetFileNameWithoutExtension(primaryOutput);
								current = AppDomain.CurrentDomain;
								current.AssemblyResolve += new ResolveEventHandler(AssemblyResolveEventHandler);
								//
								domain = AppDomain.CreateDomain(domainName, def);
								if (domain == null)
									throw new ApplicationException("Unable to create AppDomain for the Primary Output.");
								// The proxy is created from this assembly's location, just as in
								// ExamineAssembly. The child instance starts with empty fields and
								// has no project.
								Registrator reg = domain.CreateInstanceFromAndUnwrap(Assembly.GetAssembly(typeof(Registrator)).Location, typeof(Registrator).FullName) as Registrator;
								if(reg != null)
								{
									// The enums cross the domain boundary as ints.
									// GetRegisterOutputState runs here, in the IDE domain, because
									// it needs the project object, which the child instance lacks.
									Exception exception = reg.RegisterAssembly((int)this.runtimePrjType, (int)this.buildMode, projectPath, configurationName, primaryOutput, this.project.Kind, 
										this.project.FullName, this.manifestXllClass, this.manifestPublicToken, this.manifestAssemblyName, this.GetRegisterOutputState(),
										this.prismBugMode);
									if(exception != null)
										throw exception;
								}
								else
								{
									throw new ApplicationException("Unable to create proxy for the Registrator class.");
								}
							}
							finally
							{
								//
								if(current != null)
									current.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveEventHandler);
								//
								if(domain != null)
									AppDomain.Unload(domain);
								if(this.progressForm != null)
								{
									this.progressForm.Progress.Value += 1;
									this.progressForm.Update();
								}
								// For Chrome projects in marker mode and for VC projects, every
								// DLL in the output folder is copied, with overwrite, into Temp
								// under the project folder. RegisterAssembly unregisters that copy
								// on the next run. This sits in finally, so the copy is made even
								// when registration threw.
								if((Utilities.CompareOBDELIXStrings(this.project.Kind, Registrator.ChromeProjectKind) && this.prismBugMode)
									|| Utilities.CompareOBDELIXStrings(this.project.Kind, Registrator.VCProjectKind))
								{
									//temporary files
									string tempFolder = Path.Combine(projectPath, "Temp");
									if(!Directory.Exists(tempFolder))
										Directory.CreateDirectory(tempFolder);
									//
									if(Directory.Exists(tempFolder))
									{
										string[] dlls;
										string outputFolder = Path.GetDirectoryName(primaryOutput);
										dlls = Directory.GetFiles(outputFolder , "*.dll");
										foreach (string dll in dlls)
										{
											try
											{
												File.Copy(dll, Path.Combine(tempFolder, Path.GetFileName(dll)), true);
											}
											catch {}
										}
									}
								}
								if(this.progressForm != null)
								{
									this.progressForm.Dispose();
									this.progressForm = null;
								}
							}
							// Reached only when the inner try finished without throwing, and shown
							// only for register and unregister runs.
							if(this.buildMode != BuildMode.Unknown)
								MessageBox.Show(	DTEWindow.GetHandle(project.DTE),
									"The OBDELIX project " + (this.buildMode == BuildMode.Register ? "registration" : "unregistration") + " succeeded.", 
									"Add-in Express 2010 for Internet Explorer",
									MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
					}
					else if (this.runtimePrjType == OBDELIXRuntimeType.VSTOCompatible)
					{
					}
				}
			}
			catch(Exception ex)
			{
					OBDELIXExceptionManager.ShowError(this, ex);
			}
			finally
			{
				// Per-build state is reset whatever happened, so the next build the user starts
				// alone counts as Unknown and shows no progress.
				this.showProgress = false;
				this.primaryOutput = string.Empty;
				this.buildMode = BuildMode.Unknown;
				this.manifestXllClass = string.Empty;
				if(this.progressForm != null)
				{
					this.progressForm.Dispose();
					this.progressForm = null;
				}
			}
		}

		#endregion

		#region public methods (those where called in a separate AppDomain)

		/// <summary>
		/// Answers every failed resolution with the assembly that defines Registrator, whatever
		/// name was requested.
		/// </summary>
		public static Assembly AssemblyResolveEventHandler(object sender, ResolveEventArgs args)
		{
			return typeof(Registrator).Assembly;
		}

		/// <summary>
		/// Runs inside the child AppDomain on the proxy. It loads the built assembly, recomputes
		/// the token and XLL class, rewrites both loader manifests if anything differs from what
		/// DoBeforeBuild read, and handles COM registration for VC and marker-mode Chrome projects.
		/// On register and unregister runs it then passes each public class to a Register method
		/// chosen by its base type. Failures come back as a wrapping Exception, not a throw.
		/// </summary>
		public Exception RegisterAssembly(int rtmType, int bMode, string projectFolder,
			string configurationName, string primaryOutput, 
			string projectKind, string projectFullName, string manifestXllClass, string manifestPublicToken, 
			string manifestAssemblyName, bool registerOutputState, bool prismBugMode
			)
		{
			try
			{
				BuildMode mode = (BuildMode)bMode;
				// These go into fields because RegisterXLLModule, RegisterXLL and UnregisterXLL
				// read them from the instance.
				this.primaryOutput = primaryOutput;
				this.manifestAssemblyName = manifestAssemblyName;
				OBDELIXRuntimeType prjRtmType = (OBDELIXRuntimeType)rtmType;
				if(prjRtmType != OBDELIXRuntimeType.VSTOCompatible)
				{
					string publicToken = string.Empty;
					string xllClass = string.Empty;
					string assemblyName;
					assemblyName = Path.GetFileNameWithoutExtension(primaryOutput);
					//
					Assembly assembly = null;
					try
					{
						assembly = Assembly.LoadFile(primaryOutput);
						// The XLL class is searched for only when the manifest named one.
						// Otherwise xllClass stays empty and matches the empty manifest value.
						Registrator.GetPublicToken(assembly, manifestXllClass != string.Empty, ref publicToken, ref xllClass);
						// Example: if the assembly is now signed but the manifest had no token,
						// the tokens differ, and both the output-folder manifest and the Loader
						// folder manifest are rewritten.
						if(!Utilities.CompareOBDELIXStrings(xllClass, manifestXllClass) ||
							!Utilities.CompareOBDELIXStrings(publicToken, manifestPublicToken) ||
							!Utilities.CompareOBDELIXStrings(assemblyName, manifestAssemblyName))
						{
							//update manifests
							Registrator.SetPublicTokenInManifest(Path.Combine(Path.GetDirectoryName(primaryOutput) , "adxloader.dll.manifest"), 
								assemblyName, publicToken, xllClass);
							Registrator.SetPublicTokenInManifest(Path.Combine(projectFolder, "Loader\\adxloader.dll.manifest"), 
								assemblyName, publicToken, xllClass);
						}
						if((Utilities.CompareOBDELIXStrings(projectKind, Registrator.ChromeProjectKind) && prismBugMode) 
							|| Utilities.CompareOBDELIXStrings(projectKind, Registrator.VCProjectKind))
						{
							// The previous build's copy in Temp is unregistered first, so its COM
							// entries are removed. When registerOutputState is set, the new
							// assembly is then registered with SetCodeBase, which records its file
							// location.
							RegistrationServices reg = new RegistrationServices();
							string tempFolder = Path.Combine(Path.GetDirectoryName(projectFullName), "Temp");
							if(Directory.Exists(tempFolder))
							{
								string fullpath = Path.Combine(tempFolder, Path.GetFileName(primaryOutput));
								if(File.Exists(fullpath))
								{
									Assembly tempAssm = Assembly.LoadFile(fullpath);
									//unregister
									reg.UnregisterAssembly(tempAssm);
								}
							}
							if(registerOutputState) //register the managed primary output
							{
								reg.RegisterAssembly(assembly, AssemblyRegistrationFlags.SetCodeBase);
							}
						}
						// Module registration runs only for register and unregister runs. Base
						// types are matched by full name, so only direct subclasses of the listed
						// types are picked up.
						if(mode != BuildMode.Unknown)
						{
							Module mod;
							Type type;
							Module[] modules = assembly.GetModules();
							foreach (Module module in modules)
							{
								mod = module;
								Type[] types = mod.GetTypes();
								foreach (Type type1 in types)
								{
									type = type1;
									if(type.IsPublic && type.IsClass)
									{
										if(Utilities.CompareOBDELIXStrings(type.BaseType.FullName, "ObroVik.MSO.OBDELIXAddinModule"))
										{
											this.RegisterAddinModule(type, mode);
										}
										else if(Utilities.CompareOBDELIXStrings(type.BaseType.FullName, "ObroVik.RTD.ADXRTDServerModule"))
										{
										}
										else if(Utilities.CompareOBDELIXStrings(type.BaseType.FullName, "ObroVik.SmartTag.OBDELIXSmartTagActionImpl"))
										{
											this.RegisterSTAction(type, mode);
										}
										else if(Utilities.CompareOBDELIXStrings(type.BaseType.FullName, "ObroVik.SmartTag.OBDELIXSmartTagRecognizerImpl"))
										{
											this.RegisterSTRecognizer(type, mode);
										}
										else if(Utilities.CompareOBDELIXStrings(type.BaseType.FullName, "ObroVik.MSO.ADXXLLModule"))
										{
											this.RegisterXLLModule(type, mode);
										}
									}
								}
							}
						}
					}
					finally
					{
						assembly = null;
					}
				}
				else if(prjRtmType == OBDELIXRuntimeType.VSTOCompatible)
				{
				}
			}
			catch(Exception ex)
			{
				return new Exception("The 'RegisterAssembly' function failed.", ex);
			}
			return null;
		}

		/// <summary>
		/// Runs in the child AppDomain. It fills the processor architecture, the four-part version,
		/// the runtime version, the token, the culture, and the product and company attribute
		/// values. For each add-in module class it creates an instance, ORs its SupportedApps into
		/// apps and disposes it, so apps accumulates over the caller's starting value. A failure is
		/// returned as a new Exception that carries only the message.
		/// </summary>
		public Exception GetAssemblyInfo(bool scanDependencies, string assemblyfile, ref string processor, ref string version, ref string publicToken, ref string culture, 
			ref string dependencies, ref string appName, ref string publisher, ref int apps, ref string imageRuntimeVersion)
		{
			Exception exception = null;
			System.Reflection.Assembly assembly = null;
			try
			{
				assembly = System.Reflection.Assembly.LoadFile(assemblyfile);
				if(assembly != null)
				{
					processor = Convert.ToString(assembly.GetName().ProcessorArchitecture);
					version = assembly.GetName().Version.ToString(4);
					imageRuntimeVersion = assembly.ImageRuntimeVersion;
					//public key token
					byte[] token = assembly.GetName().GetPublicKeyToken();
					// Same two-digit lowercase hex as GetPublicToken, appended to the caller's
					// publicToken.
					for(int i = 0; i < token.Length; i++)
					{
						if (token[i] > 15)
							publicToken = publicToken + token[i].ToString("x");
						else
							publicToken = publicToken + "0" + token[i].ToString("x");
					}

					//culture
					culture = assembly.GetName().CultureInfo.Name;
					// An empty culture name, which means the invariant culture, is reported as
					// 'neutral'.
					if (Utilities.IsNullOrEmpty(culture))
						culture = "neutral";

					//Get application name property
					object[] info = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
					if(info.Length > 0)
					{
						if (info[0] is System.Reflection.AssemblyProductAttribute)
						{
							appName = (info[0] as System.Reflection.AssemblyProductAttribute).Product;
						}
					}

					//Get company name property
					info = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
					if(info.Length > 0)
					{
						if (info[0] is System.Reflection.AssemblyCompanyAttribute)
						{
							publisher = (info[0] as System.Reflection.AssemblyCompanyAttribute).Company;
						}
					}

					//supported apps
					Type type;
					string obdelixBase;
					object addin = null;
					Type[] types = assembly.GetTypes();
					for(int i = 0; i < types.Length; i++)
					{
						type = types[i];
						if(type.IsClass)
						{
							if(type.BaseType == null)
								continue;
							obdelixBase = type.BaseType.Name;
							// Matches any class whose direct base type name contains
							// OBDELIXAddinModule. Each match is instantiated, and its Dispose is
							// called even if reading SupportedApps fails.
							if(Utilities.IndexOfOBDELIXString(obdelixBase, "OBDELIXAddinModule") >= 0)
							{
								addin = Activator.CreateInstance(type);
								if (addin != null)
								{
									try
									{
										apps = apps | Convert.ToInt32(addin.GetType().InvokeMember("SupportedApps", BindingFlags.GetProperty, null, addin, null));
									}
									finally
									{
										if (addin != null)
											addin.GetType().InvokeMember("Dispose", BindingFlags.InvokeMethod, null, addin, null);
									}
								}
							}
						}
					}

					// The references are collected recursively into a list keyed by assembly name.
					// Their locations are then joined with ';' in key order, after any text the
					// caller passed in; for example, two entries give 'C:\a\X.dll;C:\b\Y.dll'.
					if(scanDependencies == true)
					{
						SortedList dependenciesList = new SortedList();
						AssemblyName[] dependenciesName = assembly.GetReferencedAssemblies();
						for (int i = 0; i < dependenciesName.Length; i++)
						{
							ScanDependencies(dependenciesName[i], dependenciesList);
						}
						for (int i = 0; i < dependenciesList.Count; i++)
						{
							if(dependencies != string.Empty)
								dependencies = dependencies + ";";
							dependencies = dependencies + dependenciesList.GetValueList()[i];
						}
					}
				}
			}
			catch(Exception ex)
			{
				exception = new Exception(ex.Message);
			}
			finally
			{
				assembly = null;
			}
			return exception;
		}

		/// <summary>
		/// Loads each referenced assembly into the current, that is child, domain. A non-GAC
		/// assembly is always listed. A GAC assembly is listed when it carries
		/// PrimaryInteropAssemblyAttribute or a company attribute without the vendor name checked
		/// here. It is skipped, and not descended into, once a company attribute with that name is
		/// met. A GAC assembly with neither attribute is not listed but is still descended into.
		/// </summary>
		private void ScanDependencies(System.Reflection.AssemblyName assembly, System.Collections.SortedList dpnList)
		{
			// Load the assembly into the current appdomain.
			bool skip = false;
			object[] atrs = null;
			Assembly dpnAssembly = System.AppDomain.CurrentDomain.Load(assembly.FullName);
			if(dpnAssembly != null)
			{
				// Attributes are checked in the order returned. A PIA attribute seen before a
				// matching company attribute has already listed the assembly by the time the loop
				// breaks.
				if(dpnAssembly.GlobalAssemblyCache)
				{
					atrs = dpnAssembly.GetCustomAttributes(false);
					for(int i = 0; i < atrs.Length; i++)
					{
						if(atrs[i] is System.Runtime.InteropServices.PrimaryInteropAssemblyAttribute)
						{
							// The ContainsKey guard keeps the first recorded location for a name.
							if (!(dpnList.ContainsKey(dpnAssembly.GetName().Name)))
								dpnList[dpnAssembly.GetName().Name] = dpnAssembly.Location;
						}
						else if(atrs[i] is AssemblyCompanyAttribute)
						{
							if (Utilities.IndexOfOBDELIXString((atrs[i] as AssemblyCompanyAttribute).Company, "Microsoft") == -1)
							{
								if (!(dpnList.ContainsKey(dpnAssembly.GetName().Name)))
									dpnList[dpnAssembly.GetName().Name] = dpnAssembly.Location;
							}
							else
							{
								skip = true;
								break;
							}
						}
					}
				}
				else
				{
					if (!(dpnList.ContainsKey(dpnAssembly.GetName().Name)))
						dpnList[dpnAssembly.GetName().Name] = dpnAssembly.Location;
				}
			}
			if(skip == false)
			{
				// checkList, not dpnList, decides whether to recurse, so an assembly is expanded
				// at most once even when it was not listed.
				if(!(checkList.ContainsKey(dpnAssembly.GetName().Name)))
				{
					checkList[dpnAssembly.GetName().Name] = dpnAssembly.Location;
					//find dependecies recursive, skip for Microsoft assemblies
					// Get the System.Reflection.Assembly.AssemblyName objects for the dependencies.
					AssemblyName[] depend = dpnAssembly.GetReferencedAssemblies();
					for (int i = 0; i < depend.Length; i++)
					{
						ScanDependencies(depend[i], dpnList);
					}
				}
			}
		}
		#endregion

		#region private
		/// <summary>
		/// buildMode is set before the rebuild starts because the build handlers read it. Kind is
		/// upper-cased to match the constants, and an unlisted kind starts no build.
		/// </summary>
		private void RebuildProject(bool register)
		{
			this.buildMode = register ? BuildMode.Register : BuildMode.Unregister;
			//
			switch (Utilities.ToUpperOBDELIXString(this.project.Kind))
			{
				case CSharpProjectKind:
				case JSharpProjectKind:
				case VBProjectKind:	this.VSLangRebuild(register);break;
				case VCProjectKind: this.VCRebuild(register); break;
				case ChromeProjectKind: this.ChromeRebuild(register);break;
			}
		}

		/// <summary>
		/// With an empty pID the result ends in 'AddIns\', the parent key that RegisterAddinModule
		/// opens to delete a ProgID subtree. The host's key name comes from obdelixOfficeAppKeys at
		/// the index IndexOfApp gives for the flag.
		/// </summary>
		private string GetRegKey(OBDELIXOfficeHostApp host, string pID)
		{
			int pos = Utilities.IndexOfApp(host);
			if(host == OBDELIXOfficeHostApp.ohaMapPoint || host == OBDELIXOfficeHostApp.ohaVisio)
				return string.Format("Software\\Microsoft\\{0}\\AddIns\\{1}", OBDELIXConstants.obdelixOfficeAppKeys[pos], pID);
			else
				return string.Format("Software\\Microsoft\\Office\\{0}\\AddIns\\{1}", OBDELIXConstants.obdelixOfficeAppKeys[pos], pID);
		}

		/// <summary>
		/// Creates the module and reads its ProgID; an empty ProgID throws. Old keys for that
		/// ProgID are deleted under every installed host, per user and also machine-wide when
		/// RegisterForAllUsers is true. Register then writes keys only for hosts in SupportedApps,
		/// while Unregister calls UninstallControls instead. The module is disposed in finally
		/// whatever happens.
		/// </summary>
		private void RegisterAddinModule(Type t, BuildMode buildMode)
		{
			object addin = null;
			try
			{
				addin = Activator.CreateInstance(t);
				if(addin != null)
				{
					string pID = Convert.ToString(addin.GetType().InvokeMember("GetProgID", BindingFlags.InvokeMethod, null, addin, null));
					string addinName = Convert.ToString(addin.GetType().InvokeMember("AddinName", BindingFlags.GetProperty, null, addin, null));
					if(pID != string.Empty)
					{
						//Is it for all users?
						bool all = Convert.ToBoolean(addin.GetType().InvokeMember("RegisterForAllUsers", BindingFlags.GetProperty, null, addin, null));
						//Supported apps
						int supportedApps = Convert.ToInt32(addin.GetType().InvokeMember("SupportedApps", BindingFlags.GetProperty, null, addin, null));
						RegistrationServices reg = new RegistrationServices(); 
						// Host flags are powers of two from 1 to 1024, so doubling i walks every
						// OBDELIXOfficeHostApp value once: 1, 2, 4 and so on up to 1024, eleven steps.
						int i=1;
						OBDELIXRegistry regKey;
						//delete the HKEY_CURRENT_USER
						for (;i <= 1024;i *= 2)
						{
							if(Utilities.IsHostAppInstalled((OBDELIXOfficeHostApp)i))
							{
								// The key is opened read-only only to test that it exists. It is
								// then closed, and the parent AddIns key is opened writable so the
								// whole ProgID subtree can be deleted.
								regKey = OBDELIXRegistry.CurrentUser.OpenKey(this.GetRegKey((OBDELIXOfficeHostApp)i, pID), false); 
								try
								{
									if (regKey.CurrentKey != null)
									{
										regKey.CurrentKey.Close();
										using (OBDELIXRegistry h = OBDELIXRegistry.CurrentUser.OpenKey(this.GetRegKey((OBDELIXOfficeHostApp)i, ""), true))
										{
											if (h.CurrentKey != null)
											{
												h.CurrentKey.DeleteSubKeyTree(pID);
											}
										}
									}
								}
								finally
								{
									if(regKey != null)
										regKey.Dispose();
								}
								// Machine-wide keys are removed only for all-users modules, so a
								// machine-wide key left by an earlier all-users registration stays
								// if the flag is now false.
								if(all)
								{
									regKey = OBDELIXRegistry.LocalMachine.OpenKey(this.GetRegKey((OBDELIXOfficeHostApp)i, pID), false); 
									try
									{
										if (regKey.CurrentKey != null)
										{
											regKey.CurrentKey.Close();
											using (OBDELIXRegistry h = OBDELIXRegistry.LocalMachine.OpenKey(this.GetRegKey((OBDELIXOfficeHostApp)i, ""), true))
											{
												if (h.CurrentKey != null)
												{
													h.CurrentKey.DeleteSubKeyTree(pID);
												}
											}
										}
									}
									finally
									{
										if(regKey != null)
											regKey.Dispose();
									}
								}
							}
						}
						if (buildMode == BuildMode.Register)
						{
							string description = Convert.ToString(addin.GetType().InvokeMember("Description", BindingFlags.GetProperty, null, addin, null));
							int loadBehavior = Convert.ToInt32(addin.GetType().InvokeMember("LoadBehavior", BindingFlags.GetProperty, null, addin, null));
							for (i=1;i <= 1024;i *= 2)
							{
								// This tests one host flag: SupportedApps 3 writes keys only for
								// ohaExcel (1) and ohaWord (2), and only if those hosts are
								// installed.
								if((supportedApps & i) == i && Utilities.IsHostAppInstalled((OBDELIXOfficeHostApp)i))
								{
									regKey = OBDELIXRegistry.CurrentUser.CreateKey(this.GetRegKey((OBDELIXOfficeHostApp)i, pID)); 
									try
									{
										if(regKey.CurrentKey != null)
										{
											// FriendlyName falls back to the class name when
											// AddinName is empty.
											regKey.CurrentKey.SetValue("FriendlyName", addinName != string.Empty ? addinName : addin.GetType().Name);
											regKey.CurrentKey.SetValue("Description", description);
											regKey.CurrentKey.SetValue("OBDELIXStartMode", "FIRSTSTART");
											regKey.CurrentKey.SetValue("LoadBehavior", loadBehavior);
											regKey.CurrentKey.SetValue("CommandLineSafe", 0);
										}
									}
									finally
									{
										if(regKey != null)
											regKey.Dispose();
									}
									//
									if(all)
									{
										// The machine-wide key is written without OBDELIXStartMode;
										// only the per-user key carries it.
										regKey = OBDELIXRegistry.LocalMachine.CreateKey(this.GetRegKey((OBDELIXOfficeHostApp)i, pID)); 
										try
										{
											if(regKey.CurrentKey != null)
											{
												regKey.CurrentKey.SetValue("FriendlyName", addinName != string.Empty ? addinName : addin.GetType().Name);
												regKey.CurrentKey.SetValue("Description", description);
												regKey.CurrentKey.SetValue("LoadBehavior", loadBehavior);
												regKey.CurrentKey.SetValue("CommandLineSafe", 0);
											}
										}
										finally
										{
											if(regKey != null)
												regKey.Dispose();
										}
									}
								}
							}
						}
						else
						{
							addin.GetType().InvokeMember("UninstallControls", BindingFlags.InvokeMethod, null, addin, null);
						}
					}
					else
						throw new ApplicationException("The '" + addinName + "' add-in doesn't have the ProgId.");
				}
			}
			finally
			{
				if (addin != null)
					addin.GetType().InvokeMember("Dispose", BindingFlags.InvokeMethod, null, addin, null);
			}
		}

		/// <summary>
		/// Deletes the per-user Smart Tag action key named by the type GUID in braces; a missing
		/// key is ignored. On Register it creates the key again, empty, unless the module reports
		/// UseShim. Registry key names ignore case, so the lower-case GUID deleted here matches the
		/// upper-case one created below.
		/// </summary>
		private void RegisterSTAction(Type actionType, BuildMode buildMode)
		{
			object action = null;
			try
			{
				action = Activator.CreateInstance(actionType);
				if(action != null)
				{
					RegistrationServices reg = new RegistrationServices(); 
					using(OBDELIXRegistry regKey = OBDELIXRegistry.CurrentUser.OpenKey(@"Software\Microsoft\Office\Common\Smart Tag\Actions", true)) 
					{
						if(regKey.CurrentKey != null)
							regKey.CurrentKey.DeleteSubKey(actionType.GUID.ToString("B"), false);
					}
					if (buildMode == BuildMode.Register)
					{
						bool useShim = false;
						//Register for COM interop - the function shouldn't be triggered
						object moduleObj = null;
						moduleObj = action.GetType().InvokeMember("SmartTagModule", BindingFlags.GetProperty, null, action, null);
						if(moduleObj != null)
						{
							useShim = Convert.ToBoolean(moduleObj.GetType().InvokeMember("UseShim", BindingFlags.GetProperty, null, moduleObj, null));
						}
						// With no SmartTagModule, useShim stays false, and the key is created.
						if(!useShim)
						{
							using(OBDELIXRegistry regKey = OBDELIXRegistry.CurrentUser.CreateKey(
									   @"Software\Microsoft\Office\Common\Smart Tag\Actions\" + Utilities.ToUpperOBDELIXString(actionType.GUID.ToString("B")))) 
							{
							}
						}
					}
					else
					{
					}
				}
			}
			finally
			{
				if (action != null)
					action.GetType().InvokeMember("Dispose", BindingFlags.InvokeMethod, null, action, null);
			}
		}

		/// <summary>
		/// Same sequence as RegisterSTAction, under the Recognizers key and using the recognizer's
		/// GUID.
		/// </summary>
		private void RegisterSTRecognizer(Type recognizerType, BuildMode buildMode)
		{
			object recognizer = null;
			try
			{
				recognizer = Activator.CreateInstance(recognizerType);
				if(recognizer != null)
				{
					using(OBDELIXRegistry regKey = OBDELIXRegistry.CurrentUser.OpenKey(@"Software\Microsoft\Office\Common\Smart Tag\Recognizers", true)) 
					{
						if(regKey.CurrentKey != null)
							regKey.CurrentKey.DeleteSubKey(recognizerType.GUID.ToString("B"), false);
					}
					if (buildMode == BuildMode.Register)
					{
						bool useShim = false;
						//Register for COM interop - the function shouldn't be triggered
						object moduleObj = null;
						moduleObj = recognizer.GetType().InvokeMember("SmartTagModule", BindingFlags.GetProperty, null, recognizer, null);
						if(moduleObj != null)
						{
							useShim = Convert.ToBoolean(moduleObj.GetType().InvokeMember("UseShim", BindingFlags.GetProperty, null, moduleObj, null));
						}
						if(!useShim)
						{
							using(OBDELIXRegistry regKey = OBDELIXRegistry.CurrentUser.CreateKey(
									   @"Software\Microsoft\Office\Common\Smart Tag\Recognizers\" + Utilities.ToUpperOBDELIXString(recognizerType.GUID.ToString("B"))))
							{
							}
						}
					}
					else
					{
					}
				}
			}
			finally
			{
				if (recognizer != null)
					recognizer.GetType().InvokeMember("Dispose", BindingFlags.InvokeMethod, null, recognizer, null);
			}
		}

		/// <summary>
		/// Register reads LoadAtStartup, removes earlier Excel entries under the manifest's
		/// assembly name, then adds entries for the current loader. Unregister calls UninstallXLL,
		/// a non-public method looked up on the direct base type, then removes the entries. Both
		/// use primaryOutput and manifestAssemblyName as set by RegisterAssembly.
		/// </summary>
		private void RegisterXLLModule(Type t, BuildMode buildMode)
		{
			object xll = null;
			try
			{
				xll = Activator.CreateInstance(t);
				if(xll != null)
				{
					if (buildMode == BuildMode.Register)
					{
						//AutoLoad in XLAutomation 
						bool autoLoad = Convert.ToBoolean(xll.GetType().InvokeMember("LoadAtStartup", BindingFlags.GetProperty, null, xll, null));
						// Removing first means a renamed assembly does not leave its old entry
						// beside the new one.
						this.UnregisterXLL(this.primaryOutput, this.manifestAssemblyName);
						this.RegisterXLL(this.primaryOutput, autoLoad);
					}
					else
					{
						xll.GetType().BaseType.InvokeMember("UninstallXLL", BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.NonPublic, null, xll, null);
						this.UnregisterXLL(this.primaryOutput, this.manifestAssemblyName);
					}
				}
			}
			finally
			{
				if (xll != null)
					xll.GetType().InvokeMember("Dispose", BindingFlags.InvokeMethod, null, xll, null);
			}
		}

		/// <summary>
		/// For each installed Excel version, writes one entry for the loader at &lt;output
		/// folder&gt;\adxloader.&lt;assembly&gt;.dll. With autoLoad the entry is an OPEN value
		/// under Options; without it, a value named by the loader path goes under Add-in Manager.
		/// </summary>
		private void RegisterXLL(string primaryOutput, bool autoLoad)
		{
			string adxloaderPath = Path.GetDirectoryName(primaryOutput);
			string appName = Path.GetFileNameWithoutExtension(primaryOutput);
			int key;
			ArrayList keys = Utilities.GetInstalledExcelVersions();
			for (int k = 0; k < keys.Count; k++)
			{
				key = (int)keys[k];
				if(autoLoad)
				{
					using(OBDELIXRegistry regKey = OBDELIXRegistry.CurrentUser.OpenKey(string.Format(@"Software\Microsoft\Office\{0}.0\Excel\Options", key), true))
					{
						if(regKey.CurrentKey != null)
						{
							// Value names are sorted, and the last name that starts with OPEN
							// decides the new name. Example: OPEN, OPEN1 and OPEN2 give OPEN3;
							// OPEN alone gives OPEN1; no OPEN value gives OPEN.
							string[] names = regKey.CurrentKey.GetValueNames();
							Array.Sort(names);
							int pos = -1;
							for(int i = 0; i < names.Length; i++)
								if(Utilities.IndexOfOBDELIXString(names[i], "OPEN") == 0)
									pos = i;
							if(pos == -1)
							{
								// The value is '/R' followed by the quoted loader path, for
								// example /R "C:\out\adxloader.MyAddin.dll".
								regKey.CurrentKey.SetValue("OPEN", "/R \"" + Path.Combine(adxloaderPath, "adxloader." + appName + ".dll") + "\"");
							}
							else
							{
								if(Utilities.CompareOBDELIXStrings(names[pos], "OPEN"))
								{
									regKey.CurrentKey.SetValue("OPEN1", "/R \"" + Path.Combine(adxloaderPath, "adxloader." + appName + ".dll") + "\"");
								}
								else
								{
									// Remove(0, 4) strips 'OPEN' and leaves the number: OPEN2
									// becomes 2, and the new name is OPEN3.
									string s = names[pos].Remove(0, 4);
									int num = Convert.ToInt32(s);
									regKey.CurrentKey.SetValue("OPEN" + (num + 1).ToString(), "/R \"" + Path.Combine(adxloaderPath, "adxloader." + appName + ".dll") + "\"");
								}
							}
						}
					}
				}
				else
				{
					using(OBDELIXRegistry regKey = OBDELIXRegistry.CurrentUser.OpenKey(string.Format(@"Software\Microsoft\Office\{0}.0\Excel\Add-in Manager", key), true))
					{
						if(regKey.CurrentKey != null)
						{
							regKey.CurrentKey.SetValue(Path.Combine(adxloaderPath, "adxloader." + appName + ".dll"), string.Empty);
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the assembly name stored in the manifest, so entries written under an earlier name
		/// are found. It falls back to the output file name when that is empty. Entries are cleared
		/// for every installed Excel version.
		/// </summary>
		private void UnregisterXLL(string primaryOutput, string manifestAssemblyName)
		{
			string adxloaderPath = Path.GetDirectoryName(primaryOutput);
			//
			string appName = manifestAssemblyName;
			if(appName == string.Empty)
				appName = Path.GetFileNameWithoutExtension(primaryOutput);
			//
			int key;
			ArrayList keys = Utilities.GetInstalledExcelVersions();
			for (int k = 0; k < keys.Count; k++)
			{
				key = (int)keys[k];
				using(OBDELIXRegistry regKey = OBDELIXRegistry.CurrentUser.OpenKey(string.Format(@"Software\Microsoft\Office\{0}.0\Excel\Options", key), true))
				{
					if(regKey.CurrentKey != null)
					{
						string[] names = regKey.CurrentKey.GetValueNames();
						Array.Sort(names);
						// Every OPEN value is deleted. Those that do not point at this loader are
						// rewritten afterwards as a gapless sequence in sorted order. Example:
						// OPEN=X, OPEN1=this loader, OPEN2=Y ends as OPEN=X, OPEN1=Y.
						ArrayList vals = new ArrayList();
						string val;
						for(int i = 0; i < names.Length; i++)
							if(Utilities.IndexOfOBDELIXString(names[i], "OPEN") == 0)
							{
								// The test is '> 0' because a stored value starts with '/R "', so
								// the path begins at index 4, never at 0.
								if(Utilities.IndexOfOBDELIXString(regKey.CurrentKey.GetValue(names[i]).ToString(), Path.Combine(adxloaderPath, "adxloader." + appName + ".dll")) > 0)
								{
									regKey.CurrentKey.DeleteValue(names[i]);
								}
								else
								{
									vals.Add(regKey.CurrentKey.GetValue(names[i]).ToString());
									regKey.CurrentKey.DeleteValue(names[i]);
								}
							}
						if(vals.Count > 0)
						{
							for(int i = 0; i < vals.Count; i++)
							{
								if(i == 0)
									val = "OPEN";
								else
									val = "OPEN" + i.ToString();
								regKey.CurrentKey.SetValue(val, vals[i].ToString());
							}
						}
					}
				}
				// Under Add-in Manager, only the value named exactly by this loader's path is
				// removed.
				using(OBDELIXRegistry regKey = OBDELIXRegistry.CurrentUser.OpenKey(string.Format(@"Software\Microsoft\Office\{0}.0\Excel\Add-in Manager", key), true))
				{
					if(regKey.CurrentKey != null)
					{
						string[] names = regKey.CurrentKey.GetValueNames();
						Array.Sort(names);
						for(int i = 0; i < names.Length; i++)
							if(Utilities.CompareOBDELIXStrings(names[i], Path.Combine(adxloaderPath, "adxloader." + appName + ".dll")))
							{
								regKey.CurrentKey.DeleteValue(names[i]);
							}
					}
				}
			}
		}

		#endregion
	}
}

// Stand-in for Visual Studio: the shell. It finds packages and wizards through what their
// registration wrote (the Packages\{guid} key, the .vsz files, the ProgId's CLSID key), creates
// them, sites packages with a service provider that hands out the DTE, offers their menu
// commands and the New Project / Add Item choices, and reads the About box's product data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace VisualStudio
{
	public class Shell : IDisposable, IOleServiceProvider
	{
		/// <summary>
		/// The commands of the product's menu resource (its satellite library is Windows code, so
		/// the stand-in holds the command table): Project menu 1536–1539, context menu 1540–1543.
		/// </summary>
		public static readonly Guid ProductCommandSet = new Guid("{B52D81E6-35F6-4a0e-85A3-5C333A8933A9}");
		public static readonly string[] ProductCommands = {"Register", "Unregister", "Publish", "CreateSetup"};
		public const uint FirstProductCommand = 1536;

		private readonly Form mainForm;
		private readonly Dte dte;
		private readonly List<string> packageFolders = new List<string>();
		private readonly Dictionary<Guid, IVsPackage> packages = new Dictionary<Guid, IVsPackage>();

		public Shell(string version)
		{
			this.mainForm = new Form();
			this.mainForm.Text = "Microsoft Visual Studio " + version;
			this.mainForm.ShowInTaskbar = false;
			this.mainForm.StartPosition = FormStartPosition.CenterScreen;
			this.mainForm.Size = new System.Drawing.Size(800, 600);
			this.mainForm.Show();
			this.dte = new Dte(version, this.mainForm);
			AppDomain.CurrentDomain.AssemblyResolve += this.ResolveFromPackageFolders;
		}

		public Dte Dte { get { return this.dte; } }

		public void Dispose()
		{
			foreach (IVsPackage package in this.packages.Values)
				package.Close();
			this.packages.Clear();
			AppDomain.CurrentDomain.AssemblyResolve -= this.ResolveFromPackageFolders;
			this.mainForm.Dispose();
		}

		/// <summary>
		/// Visual Studio resolves a package's own assemblies from the package's folder.
		/// </summary>
		private Assembly ResolveFromPackageFolders(object sender, ResolveEventArgs args)
		{
			string name = new AssemblyName(args.Name).Name + ".dll";
			foreach (string folder in this.packageFolders)
				if (File.Exists(Path.Combine(folder, name)))
					return Assembly.LoadFrom(Path.Combine(folder, name));
			return null;
		}

		private Assembly LoadFrom(string codeBase)
		{
			string path = codeBase.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(codeBase).LocalPath : codeBase;
			if (!this.packageFolders.Contains(Path.GetDirectoryName(path)))
				this.packageFolders.Add(Path.GetDirectoryName(path));
			return Assembly.LoadFrom(path);
		}

		/// <summary>
		/// Creates the package that Packages\{guid} names (its class and code base) and sites it.
		/// </summary>
		public IVsPackage LoadPackage(Guid guid)
		{
			if (this.packages.ContainsKey(guid))
				return this.packages[guid];
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(this.dte.RegistryRoot + @"\Packages\" + guid.ToString("B")))
			{
				if (key == null)
					throw new InvalidOperationException("The package " + guid.ToString("B") + " is not registered for Visual Studio " + this.dte.Version + ".");
				Assembly assembly = this.LoadFrom((string)key.GetValue("CodeBase"));
				IVsPackage package = (IVsPackage)assembly.CreateInstance((string)key.GetValue("Class"), true);
				this.packages[guid] = package;
				package.SetSite(this);
				return package;
			}
		}

		/// <summary>
		/// The packages whose menus the Menus key registers, loaded as Visual Studio loads them for
		/// their commands.
		/// </summary>
		public List<IVsPackage> MenuPackages()
		{
			List<IVsPackage> menuPackages = new List<IVsPackage>();
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(this.dte.RegistryRoot + @"\Menus"))
				if (key != null)
					foreach (string guid in key.GetValueNames())
						menuPackages.Add(this.LoadPackage(new Guid(guid)));
			return menuPackages;
		}

		/// <summary>
		/// The packages that InstalledProducts registers, loaded: each one that answers for itself
		/// (UseInterface) gives its product data.
		/// </summary>
		public List<IVsInstalledProduct> InstalledProducts()
		{
			List<IVsInstalledProduct> products = new List<IVsInstalledProduct>();
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(this.dte.RegistryRoot + @"\InstalledProducts"))
			{
				if (key == null)
					return products;
				foreach (string name in key.GetSubKeyNames())
					using (RegistryKey product = key.OpenSubKey(name))
						if (Convert.ToInt32(product.GetValue("UseInterface", 0)) == 1)
							products.Add((IVsInstalledProduct)this.LoadPackage(new Guid((string)product.GetValue("Package"))));
			}
			return products;
		}

		public void OpenSolution(string file)
		{
			this.dte.OpenSolution.Open(file);
		}

		/// <summary>
		/// Selects these projects in the Solution Explorer.
		/// </summary>
		public void Select(params string[] projectNames)
		{
			this.dte.Selection.Clear();
			foreach (string name in projectNames)
				this.dte.Selection.Add((Project)this.dte.Solution.Projects.Item(name));
		}

		/// <summary>
		/// What a menu shows for the command: the flags its package's QueryStatus gives.
		/// </summary>
		public OLECMDF QueryStatus(IVsPackage package, uint command)
		{
			OLECMD[] commands = {new OLECMD()};
			commands[0].cmdID = command;
			Guid set = ProductCommandSet;
			int hr = ((IOleCommandTarget)package).QueryStatus(ref set, 1, commands, IntPtr.Zero);
			if (hr < 0)
				Marshal.ThrowExceptionForHR(hr);
			return (OLECMDF)commands[0].cmdf;
		}

		/// <summary>
		/// The user picks the command in the menu: the menu asks its status first and runs only
		/// an enabled command.
		/// </summary>
		public bool Pick(IVsPackage package, uint command)
		{
			if ((this.QueryStatus(package, command) & OLECMDF.OLECMDF_ENABLED) == 0)
				return false;
			Guid set = ProductCommandSet;
			int hr = ((IOleCommandTarget)package).Exec(ref set, command, 0, IntPtr.Zero, IntPtr.Zero);
			if (hr < 0)
				Marshal.ThrowExceptionForHR(hr);
			return true;
		}

		/// <summary>
		/// Visual Studio's InstallDir, from the registry.
		/// </summary>
		public string InstallDir
		{
			get
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(this.dte.RegistryRoot))
					return (string)key.GetValue("InstallDir");
			}
		}

		/// <summary>
		/// File, New Project: the wizard of Extensibility Projects\&lt;wizard&gt;.vsz makes the
		/// project in location\name, in a new solution of that name beside it.
		/// </summary>
		public EnvDTE.wizardResult NewProject(string wizard, string name, string location)
		{
			string vsz = Path.Combine(Path.Combine(this.InstallDir, "Extensibility Projects"), wizard + ".vsz");
			List<object> context = new List<object>(new object[] {
				"{0F90E1D0-4999-11D1-B6D1-00A0C90F2744}", name, Path.Combine(Path.GetFullPath(location), name), this.InstallDir, true, name, false});
			if (this.dte.Version != "8.0")
				context.Add(this.dte.Version == "9.0" ? "3.5" : "4.0");
			return this.RunWizard(vsz, context.ToArray());
		}

		/// <summary>
		/// Project, Add New Item: the wizard of the .vsz in the product's folder of the project
		/// language's item templates adds the item (a file name) to the project.
		/// </summary>
		public EnvDTE.wizardResult AddItem(string projectName, string wizard, string itemName)
		{
			Project project = (Project)this.dte.Solution.Projects.Item(projectName);
			string templates;
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(this.dte.RegistryRoot + @"\Projects\" + project.Kind))
				templates = (string)key.GetValue("ItemTemplatesDir");
			string vsz = Path.Combine(Path.Combine(templates, "ObroVikItems"), wizard + ".vsz");
			if (!File.Exists(vsz))
				vsz = Path.Combine(Path.Combine(templates, "Add-in Express Items"), wizard + ".vsz");
			return this.RunWizard(vsz, new object[] {
				"{0F90E1D1-4999-11D1-B6D1-00A0C90F2744}", project.Name, project.ProjectItems, project.Folder + Path.DirectorySeparatorChar, itemName, this.InstallDir, false});
		}

		/// <summary>
		/// Creates the wizard that the .vsz names by its ProgId (the class and code base its CLSID
		/// key holds) and runs it with the .vsz's parameters.
		/// </summary>
		private EnvDTE.wizardResult RunWizard(string vsz, object[] context)
		{
			if (!File.Exists(vsz))
				throw new FileNotFoundException("There is no wizard " + vsz + ".");
			string progId = null;
			List<object> parameters = new List<object>();
			foreach (string line in File.ReadAllLines(vsz))
			{
				if (line.StartsWith("Wizard=", StringComparison.OrdinalIgnoreCase))
					progId = line.Substring(7).Trim();
				else if (line.StartsWith("Param=", StringComparison.OrdinalIgnoreCase))
					parameters.Add(line.Substring(6).Trim().Trim('"'));
			}
			string clsid;
			using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(progId + @"\CLSID"))
			{
				if (key == null)
					throw new InvalidOperationException("The wizard " + progId + " is not registered.");
				clsid = (string)key.GetValue(string.Empty);
			}
			EnvDTE.IDTWizard wizard;
			using (RegistryKey server = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid + @"\InprocServer32"))
				wizard = (EnvDTE.IDTWizard)this.LoadFrom((string)server.GetValue("CodeBase")).CreateInstance((string)server.GetValue("Class"));
			object[] custom = parameters.ToArray();
			EnvDTE.wizardResult result = EnvDTE.wizardResult.wizardResultFailure;
			wizard.Execute(this.dte, this.mainForm.Handle, ref context, ref custom, ref result);
			return result;
		}

		int IOleServiceProvider.QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			ppvObject = IntPtr.Zero;
			if (guidService != typeof(EnvDTE.DTE).GUID && guidService != typeof(EnvDTE._DTE).GUID)
				return unchecked((int)0x80004002);
			ppvObject = Marshal.GetIUnknownForObject(this.dte);
			return 0;
		}
	}
}

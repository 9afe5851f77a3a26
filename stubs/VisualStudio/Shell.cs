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

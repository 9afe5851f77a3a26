/*
 * Tests check four things about the package. Installing registers it only under the chosen Visual
 * Studio version and uninstalling removes it, and its registration attributes write and remove the
 * matching registry keys. A shell loads and sites it, and its menu commands are enabled only for a
 * single selected project that references ObroVik.IE.dll. It also answers the about-box queries.
 * Each test first prepares registry state in the Sandbox root, either with a machine setup or with
 * InstallFor, and then, where needed, opens a VisualStudio.Shell for one version number, which the
 * using block disposes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using ObroVik.IE.Wizard;
using Xunit;

namespace Security.Tests
{
	public class PackageTests : Sandbox
	{
		/// <summary>
		/// The braced GUID is used as a subkey name under Packages, and through new
		/// Guid(Package).ToString("B") as the value name under Menus and AutoLoadPackages.
		/// </summary>
		const string Package = "{5553163E-0342-415f-BB96-6068F4F44CA7}";
		const string Product = "Add-in Express 2010 for Internet Explorer";

		/// <summary>
		/// Opens HKLM Software\Microsoft\VisualStudio\&lt;version&gt;\&lt;name&gt; read-only.
		/// OpenSubKey returns null for a missing key, and the Assert.Null checks rely on that.
		/// </summary>
		static RegistryKey VisualStudioKey(string version, string name)
		{
			return Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\VisualStudio\" + version + @"\" + name);
		}

		[Fact]
		public void InstallRegistersThePackageForTheChosenVersionAndUninstallRemovesIt()
		{
			// Setting up 8.0 gives an installed version that is not chosen, so the test can show
			// that install writes only under 9.0. Version 10.0 is not set up at all.
			VisualStudio.Machine.Setup("8.0", Path.Combine(Root, "VS8.0"));
			string product = InstallFor("9.0");
			string projects = Path.Combine(Root, "VS9.0/Common7/IDE/Extensibility Projects");
			string items = Path.Combine(Root, "VS9.0/CSharp/ItemTemplates/Add-in Express Items");

			using (RegistryKey package = VisualStudioKey("9.0", @"Packages\" + Package))
			{
				Assert.Equal("ObroVik.IE.Wizard.ADXIEPackage", package.GetValue("Class"));
				Assert.True(File.Exists((string)package.GetValue("CodeBase")));
			}
			Assert.NotNull(VisualStudioKey("9.0", @"InstalledProducts\" + Product));
			Assert.True(File.Exists(Path.Combine(projects, "ADXIEBar.vsz")));
			Assert.True(File.Exists(Path.Combine(items, "Internet Explorer/ieitems.vsdir")));
			// The package key must be absent both for the set-up but unchosen 8.0 and for the
			// missing 10.0.
			Assert.Null(VisualStudioKey("8.0", @"Packages\" + Package));
			Assert.Null(VisualStudioKey("10.0", @"Packages\" + Package));

			// The three flags follow the order VS2005, VS2008, VS2010, the same order
			// PelteLorTests checks after Install. So "0","1","0" selects only 9.0, the version
			// installed above.
			Assert.Equal(0, RunPelteLor("Uninstall", product, "0", "1", "0"));

			Assert.Null(VisualStudioKey("9.0", @"Packages\" + Package));
			Assert.Null(VisualStudioKey("9.0", @"InstalledProducts\" + Product));
			Assert.False(File.Exists(Path.Combine(projects, "ADXIEBar.vsz")));
			// The whole item template folder must be gone, not only its files.
			Assert.False(Directory.Exists(items));
		}

		[Fact]
		public void TheAttributesWriteTheVisualStudioKeysAndRemoveThemAgain()
		{
			VisualStudio.Machine.Setup("10.0", Path.Combine(Root, "VS10.0"));
			// A foreign value is seeded under Menus before registering so the unregister step can
			// show that values it did not write survive. Only the 10.0 hive is set up and flagged,
			// so every check below looks there.
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Add-in Express\InstalledProducts\" + Product).SetValue("VS2010", 1);
			Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\VisualStudio\10.0\Menus").SetValue("{00000000-0000-0000-0000-000000000001}", ", 1, 1");

			// PackageRegister is called directly with the package type, without going through the
			// installer.
			ADXIEPackage.PackageRegister(typeof(ADXIEPackage));

			using (RegistryKey package = VisualStudioKey("10.0", @"Packages\" + Package))
			{
				Assert.Equal(new Uri(typeof(ADXIEPackage).Assembly.CodeBase).LocalPath, package.GetValue("CodeBase"));
				// mscoree.dll as InprocServer32 is the usual entry for a managed COM in-process
				// server, and CodeBase must be the local path of the loaded assembly.
				Assert.EndsWith("mscoree.dll", (string)package.GetValue("InprocServer32"));
				Assert.Equal(Product, package.GetValue("ProductName"));
				Assert.Equal(207, package.GetValue("ID"));
			}
			using (RegistryKey menus = VisualStudioKey("10.0", "Menus"))
				Assert.Equal(", 1000, 1", menus.GetValue(new Guid(Package).ToString("B")));
			using (RegistryKey autoLoad = VisualStudioKey("10.0", @"AutoLoadPackages\{F1536EF8-92EC-443C-9ED7-FDADF150DA82}"))
				Assert.Equal(0, autoLoad.GetValue(new Guid(Package).ToString("B")));
			using (RegistryKey installed = VisualStudioKey("10.0", @"InstalledProducts\" + Product))
				Assert.Equal(1, installed.GetValue("UseInterface"));

			// After unregistering, the Packages and InstalledProducts subkeys are removed. The
			// seeded menu value is the only value name left, and the AutoLoadPackages key remains
			// but holds no values.
			ADXIEPackage.PackageUnregister(typeof(ADXIEPackage));

			Assert.Null(VisualStudioKey("10.0", @"Packages\" + Package));
			Assert.Null(VisualStudioKey("10.0", @"InstalledProducts\" + Product));
			using (RegistryKey menus = VisualStudioKey("10.0", "Menus"))
				Assert.Equal(new[] {"{00000000-0000-0000-0000-000000000001}"}, menus.GetValueNames());
			using (RegistryKey autoLoad = VisualStudioKey("10.0", @"AutoLoadPackages\{F1536EF8-92EC-443C-9ED7-FDADF150DA82}"))
				Assert.Empty(autoLoad.GetValueNames());
		}

		[Fact]
		public void VisualStudioLoadsAndSitesThePackageWhichTakesItsDte()
		{
			InstallFor("9.0");
			using (VisualStudio.Shell shell = new VisualStudio.Shell("9.0"))
			{
				IVsPackage package = shell.LoadPackage(new Guid(Package));

				// After siting, the package takes the DTE and exposes the DTE main window's HWnd
				// as its IWin32Window handle.
				Assert.Equal(shell.Dte.MainWindow.HWnd, ((IWin32Window)package).Handle);
			}
		}

		[Fact]
		public void TheCommandsAreEnabledForOneSelectedProjectOfTheProductOnly()
		{
			InstallFor("9.0");
			string solution = Solutions.Write(Root, "Both",
				Solutions.CSharpProject(Root, "Addon", "<Reference Include=\"ObroVik.IE.dll\" />"),
				Solutions.CSharpProject(Root, "Plain", "<Reference Include=\"System\" />"));
			using (VisualStudio.Shell shell = new VisualStudio.Shell("9.0"))
			{
				shell.OpenSolution(solution);
				// The first package that serves menu commands in the opened solution is used for
				// every QueryStatus below.
				IVsPackage package = shell.MenuPackages()[0];

				shell.Select("Addon");
				// Eight command IDs, 1536 through 1543, must be supported and enabled when only
				// Addon, the project that references ObroVik.IE.dll, is selected.
				for (uint command = 1536; command <= 1543; command++)
					Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED, shell.QueryStatus(package, command));
				shell.Select("Plain");
				// A project without that reference makes the command invisible but still
				// supported.
				Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE, shell.QueryStatus(package, 1536));
				shell.Select("Addon", "Plain");
				// Selecting two projects hides the command even though one of them qualifies.
				Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE, shell.QueryStatus(package, 1539));
			}
		}

		[Fact]
		public void TheAboutBoxAsksThePackageForItsProduct()
		{
			InstallFor("9.0");
			using (VisualStudio.Shell shell = new VisualStudio.Shell("9.0"))
			{
				// Assert.Single fails unless exactly one installed product is reported. Both
				// resource IDs must be 108, and the official name must be empty.
				IVsInstalledProduct product = Assert.Single(shell.InstalledProducts());
				uint bitmap, icon;
				string name;
				product.IdBmpSplash(out bitmap);
				product.IdIcoLogoForAboutbox(out icon);
				product.OfficialName(out name);

				Assert.Equal(108u, bitmap);
				Assert.Equal(108u, icon);
				Assert.Equal(string.Empty, name);
			}
		}
	}
}

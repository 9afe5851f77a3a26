/*
 * Tests run the PelteLor helper through RunPelteLor with a verb, a product folder and three
 * version flags, then check the registry keys and files it leaves behind. A second class checks
 * how the OBDELIXRegistry wrapper handles missing and newly created keys. The constructor runs
 * before each test, since xUnit builds a new instance per test. It makes sure the
 * AssemblyFoldersEx key exists and creates a fresh product folder from ProductSources.
 */
extern alias PelteLorExe;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using ObroVik.Projects.Common;
using Xunit;

namespace Security.Tests
{
	public class PelteLorTests : Sandbox
	{
		const string Products = @"SOFTWARE\Add-in Express\InstalledProducts";
		/// <summary>
		/// Product is a subkey of Products, so deleting it can be checked while a sibling under
		/// Products is kept.
		/// </summary>
		const string Product = Products + @"\Add-in Express 2010 for Internet Explorer";
		/// <summary>
		/// This is the .NET 2.0 AssemblyFoldersEx key. The uninstall test expects the product's
		/// subkey under it to be removed and a sibling to survive.
		/// </summary>
		const string Folders = @"SOFTWARE\Microsoft\.NETFramework\v2.0.50727\AssemblyFoldersEx";

		string product;

		public PelteLorTests()
		{
			Registry.LocalMachine.CreateSubKey(Folders).Close();
			product = MakeProductFolder(ProductSources);
		}

		[Fact]
		public void InstallSetsTheChosenVersionsAndRegistersTheBinFolder()
		{
			// The product path is passed inside quotes to show that quoted paths are accepted.
			// Flags "1","0","1" set VS2005 and VS2010 to 1 and leave VS2008 unset, which reads as
			// null rather than 0.
			Assert.Equal(0, RunPelteLor("Install", "\"" + product + "\"", "1", "0", "1"));

			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Product))
			{
				Assert.Equal(1, key.GetValue("VS2005"));
				Assert.Null(key.GetValue("VS2008"));
				Assert.Equal(1, key.GetValue("VS2010"));
			}
			string bin = Path.Combine(product, "Bin");
			Assert.True(File.Exists(Path.Combine(bin, "ObroVik.IE.dll")));
			// Install must leave ObroVik.IE.dll in Bin and must not leave extract.exe or
			// adxie.crypt there.
			Assert.False(File.Exists(Path.Combine(bin, "extract.exe")));
			Assert.False(File.Exists(Path.Combine(bin, "adxie.crypt")));
			// The Bin folder becomes what GetOBDELIXProductBinDirectory reports. After uninstall
			// it reports an empty string instead.
			Assert.Equal(bin, Utilities.GetOBDELIXProductBinDirectory());
		}

		[Fact]
		public void UninstallRemovesTheProductAndKeepsOtherProducts()
		{
			Assert.Equal(0, RunPelteLor("Install", product, "1", "0", "1"));
			// Install registers the ADXNET.ADXIEWizard ProgID with a CLSID subkey.
			Assert.NotNull(Registry.ClassesRoot.OpenSubKey(@"ADXNET.ADXIEWizard\CLSID"));
			// Siblings named Other are seeded under the product list, the assembly folders and the
			// user settings, so uninstall is shown to remove only the product's own entries.
			Registry.LocalMachine.CreateSubKey(Products + @"\Other").Close();
			Registry.LocalMachine.CreateSubKey(Folders + @"\Other").Close();
			Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Add-in Express\User Settings\Add-in Express 2010 for Internet Explorer").Close();
			Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Add-in Express\User Settings\Other").Close();

			// The flags here are passed as quoted "#1" and "#0" strings, and uninstall still
			// returns 0.
			Assert.Equal(0, RunPelteLor("Uninstall", product, "\"#1\"", "\"#0\"", "\"#1\""));

			Assert.Null(Registry.LocalMachine.OpenSubKey(Product));
			Assert.Null(Registry.ClassesRoot.OpenSubKey("ADXNET.ADXIEWizard"));
			// Uninstall removes the ProgID and also leaves the CLSID key with no subkeys.
			Assert.Empty(Registry.ClassesRoot.OpenSubKey("CLSID").GetSubKeyNames());
			Assert.NotNull(Registry.LocalMachine.OpenSubKey(Products + @"\Other"));
			Assert.Null(Registry.LocalMachine.OpenSubKey(Folders + @"\Add-in Express 2010 for Internet Explorer"));
			Assert.NotNull(Registry.LocalMachine.OpenSubKey(Folders + @"\Other"));
			Assert.Null(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Add-in Express\User Settings\Add-in Express 2010 for Internet Explorer"));
			Assert.NotNull(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Add-in Express\User Settings\Other"));
			Assert.Equal(string.Empty, Utilities.GetOBDELIXProductBinDirectory());
		}

		[Fact]
		public void TooFewArgumentsShowTheErrorAndAnUnknownVerbDoesNothing()
		{
			int result = 0;
			// User.Answering runs the call, clicks OK on each form that appears and returns those
			// forms. With only two arguments, the helper shows one box whose message contains
			// "outside the bounds" and returns 1.
			List<Form> boxes = User.Answering(() => result = RunPelteLor("Install", product), box => User.Click(box, "OK"));
			Assert.Equal(1, result);
			Assert.Single(boxes);
			Assert.Contains("outside the bounds", User.MessageOf(boxes[0]));

			// An unknown verb returns 0 and writes nothing, so the Products key is never created.
			Assert.Equal(0, RunPelteLor("Repair", product, "1", "1", "1"));
			Assert.Null(Registry.LocalMachine.OpenSubKey(Products));
		}
	}

	public class RegistryWrapperTests : Sandbox
	{
		[Fact]
		public void AMissingKeyGivesNoKeyAndCreateMakesIt()
		{
			// Opening a missing path gives a wrapper whose CurrentKey is null instead of throwing.
			// OpenSubKey on that wrapper, even when asked to be writable, also gives a null
			// CurrentKey.
			using (OBDELIXRegistry missing = OBDELIXRegistry.LocalMachine.OpenKey(@"SOFTWARE\Nowhere", false))
			{
				Assert.Null(missing.CurrentKey);
				using (OBDELIXRegistry below = OBDELIXRegistry.OpenSubKey(missing, "Deeper", true))
					Assert.Null(below.CurrentKey);
			}
			// CreateKey and CreateSubKey create the path. A value set through the child can be
			// read back through a new OpenKey on the full path.
			using (OBDELIXRegistry created = OBDELIXRegistry.LocalMachine.CreateKey(@"SOFTWARE\Somewhere"))
			using (OBDELIXRegistry child = OBDELIXRegistry.CreateSubKey(created, "Child"))
				child.CurrentKey.SetValue("Value", 7);
			using (OBDELIXRegistry found = OBDELIXRegistry.LocalMachine.OpenKey(@"SOFTWARE\Somewhere\Child", false))
				Assert.Equal(7, found.CurrentKey.GetValue("Value"));
		}
	}
}

/*
 * Runs as a command-line helper for a setup program. args[0] selects Install or Uninstall, args[1]
 * is the product folder, and args[2] to args[4] are three flags. Install records the flags in the
 * local-machine hive, unpacks two embedded resources into the Bin folder, and runs the unpacked
 * extract.exe to turn adxie.crypt into ObroVik.IE.dll. It then calls AfterInstall, registers Bin
 * under each framework version's AssemblyFoldersEx, and passes each source file back through
 * extract.exe. Uninstall runs the same steps in reverse and then prunes empty registry keys
 * bottom-up in both hives. The exit code is 1 only when an exception reaches the outer handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Security.Principal;
using System.Globalization;
using ObroVik.Projects.Common;


namespace PelteLor
{
	public class MainClass : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;

		public MainClass()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Name = "MainClass";
			this.Text = "Form1";
		}

		#endregion

		/// <summary>
		/// Windows Forms and MessageBox need a single-threaded apartment. The int return value
		/// becomes the process exit code.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			try
			{
				string obdelixInstallDir = string.Empty;
				string productInstallDir = string.Empty;

				// The match on args[0] is exact and case-sensitive. Any other verb does nothing
				// and returns 0, while an empty args array throws IndexOutOfRangeException, which
				// the outer catch turns into exit code 1.
				switch (args[0])
				{
					case "Install":
						try
						{
							// The setup program may pass quoted paths, so every quote character is
							// removed. For example, "a\b" (with quotes) becomes a\b, and Bin
							// becomes a\b\Bin.
							productInstallDir = args[1].Replace("\"", string.Empty);
							obdelixInstallDir = Path.Combine(args[1].Replace("\"", string.Empty), "Bin");
							args[2] = args[2].Replace("\"", string.Empty);
							args[3] = args[3].Replace("\"", string.Empty);
							args[4] = args[4].Replace("\"", string.Empty);
							using (OBDELIXRegistry InstKey = (OBDELIXRegistry.LocalMachine).CreateKey(
								OBDELIXConstants.obdelixProductInstRegKey))
							{
								// A flag writes its value (1) only when it compares equal to "1".
								// An unset flag leaves no value at all, which is why uninstall
								// deletes all three values with throwOnMissingValue false.
								if (InstKey.CurrentKey != null)
								{
									if (InstallWorkflow.CompareOBDELIXStrings(args[2], "1"))
										InstKey.CurrentKey.SetValue("VS2005", 1);
									if (InstallWorkflow.CompareOBDELIXStrings(args[3], "1"))
										InstKey.CurrentKey.SetValue("VS2008", 1);
									if (InstallWorkflow.CompareOBDELIXStrings(args[4], "1"))
										InstKey.CurrentKey.SetValue("VS2010", 1);
								}
							}
							// extract.exe must be unpacked before anything below runs, because it
							// is the tool that processes every encrypted file.
							InstallWorkflow.ExtractResource("PelteLor.encryptexe", "encrypt", Path.Combine(obdelixInstallDir, "extract.exe"));

							InstallWorkflow.ExtractResource("PelteLor.adxie", "ie", Path.Combine(obdelixInstallDir, "adxie.crypt"));

							#region Extract issue
							// If either unpacked file is missing, the install throws before
							// AfterInstall or any registration runs. The finally block still
							// removes whichever temporary file exists.
							if (!File.Exists(Path.Combine(obdelixInstallDir, "extract.exe")))
								throw new ApplicationException("The extract.exe file doesn't exist in the target directory.");
							string adxieCrypt = Path.Combine(obdelixInstallDir, "adxie.crypt");
							string adxieDll = Path.Combine(obdelixInstallDir, "ObroVik.IE.dll");
							
							if (File.Exists(adxieCrypt))
							{
								// Each path is wrapped in quotes so that a folder containing
								// spaces still reaches extract.exe as a single argument.
								InstallWorkflow.ProcessFile("\"" + Path.Combine(obdelixInstallDir, "extract.exe") + "\"",
									"\"" + adxieCrypt + "\" \"" + adxieDll + "\"");
							}
							else
								throw new ApplicationException("The adxie.crypt file doesn't exist in the target directory.");
							#endregion

							// Runs only after ObroVik.IE.dll has been produced.
							InstallWorkflow.AfterInstall(productInstallDir, args[2], args[3], args[4]);

							// Registration follows AfterInstall, so the folder is advertised only
							// after that step has returned without throwing.
							RegisterAssemblyLocation(obdelixInstallDir);

							string sourceInstallPath = Path.Combine(productInstallDir, @"Sources\ADXIE");
							// Each source file is passed as both input and output, so extract.exe
							// rewrites it in place under Sources\ADXIE.
							for (int j = 0; j < InstallWorkflow.obdelixSourceFiles.Length; j++)
								InstallWorkflow.ProcessFile("\"" + Path.Combine(obdelixInstallDir, "extract.exe") + "\"",
									"\"" + Path.Combine(sourceInstallPath, InstallWorkflow.obdelixSourceFiles[j]) + "\" " + "\"" + Path.Combine(sourceInstallPath, InstallWorkflow.obdelixSourceFiles[j]) + "\"");
						}
						finally
						{
							// This runs whether the install succeeded or threw, so neither
							// extract.exe nor adxie.crypt is left in Bin.
							if (File.Exists(Path.Combine(obdelixInstallDir, "adxie.crypt")))
								File.Delete(Path.Combine(obdelixInstallDir, "adxie.crypt"));
							if (File.Exists(Path.Combine(obdelixInstallDir, "extract.exe")))
								File.Delete(Path.Combine(obdelixInstallDir, "extract.exe"));
						}
						break;

					case "Uninstall":
						try
						{
							productInstallDir = args[1].Replace("\"", string.Empty);

							obdelixInstallDir = Path.Combine(args[1].Replace("\"", string.Empty), "Bin");
							args[2] = args[2].Replace("\"", string.Empty);
							// Unlike Install, Uninstall also strips '#' from the flags, so "#1"
							// reaches BeforeUninstall as "1".
							args[2] = args[2].Replace("#", string.Empty);
							args[3] = args[3].Replace("\"", string.Empty);
							args[3] = args[3].Replace("#", string.Empty);
							args[4] = args[4].Replace("\"", string.Empty);
							args[4] = args[4].Replace("#", string.Empty);

							// BeforeUninstall runs while the flag values and assembly-folder
							// entries still exist.
							InstallWorkflow.BeforeUninstall(productInstallDir, args[2], args[3], args[4]);

							UnregisterAssemblyLocation();


							// Each block below follows the same pattern: delete a child, count
							// what remains, and remove the parent only if it has no subkeys left.
							// If a key cannot be opened, isEmpty stays true, and the following
							// delete passes false so that a missing key does not throw.
							bool isEmpty = true;
							using (OBDELIXRegistry InstKey = (OBDELIXRegistry.LocalMachine).OpenKey(
								OBDELIXConstants.obdelixInstRegKey
										+ OBDELIXConstants.obdelixProductName, true))
								{
									if (InstKey.CurrentKey != null)
									{
										InstKey.CurrentKey.DeleteValue("VS2005", false);
										InstKey.CurrentKey.DeleteValue("VS2008", false);
										InstKey.CurrentKey.DeleteValue("VS2010", false);
										if (InstKey.CurrentKey.SubKeyCount > 0) isEmpty = false;
									}
								}

							if (isEmpty)
								using (OBDELIXRegistry InstKey = (OBDELIXRegistry.LocalMachine).OpenKey(
									OBDELIXConstants.obdelixInstRegKey, true))
								{
									if (InstKey.CurrentKey != null)
									{
										InstKey.CurrentKey.DeleteSubKey(OBDELIXConstants.obdelixProductName, false);
									}
								}

							isEmpty = true;
							// The parent key is reopened read-only only to count the products
							// still installed. When none remain, the whole vendor tree under
							// SOFTWARE is removed, and any failure there is ignored.
							using (OBDELIXRegistry InstKey = (OBDELIXRegistry.LocalMachine).OpenKey(
								OBDELIXConstants.obdelixInstRegKey, false))
								{
									if (InstKey.CurrentKey != null)
									{
										if (InstKey.CurrentKey.SubKeyCount > 0) isEmpty = false;
									}
								}
							if (isEmpty)
								using (OBDELIXRegistry HKLMKey = (OBDELIXRegistry.LocalMachine).OpenKey(
									@"SOFTWARE", true))
								{
									if (HKLMKey.CurrentKey != null)
									{
										try
										{
											HKLMKey.CurrentKey.DeleteSubKeyTree(@"Add-in Express");
										}
										catch
										{
										}
									}
								}


							isEmpty = true;
							// Current-user cleanup: remove this product's settings subtree, then
							// remove User Settings once it has no other subkeys.
							using (OBDELIXRegistry HKCUKey = (OBDELIXRegistry.CurrentUser).OpenKey(
								@"SOFTWARE\Add-in Express\User Settings", true))
							{
								if (HKCUKey.CurrentKey != null)
								{
									try
									{
										HKCUKey.CurrentKey.DeleteSubKeyTree(OBDELIXConstants.obdelixProductName);
									}
									catch
									{
									}
									if (HKCUKey.CurrentKey.SubKeyCount > 0) isEmpty = false;
								}
							}
							if (isEmpty)
								using (OBDELIXRegistry HKCUKey = (OBDELIXRegistry.CurrentUser).OpenKey(
									@"SOFTWARE\Add-in Express", true))
								{
									if (HKCUKey.CurrentKey != null)
									{
										HKCUKey.CurrentKey.DeleteSubKey(@"User Settings", false);
									}
								}

							// A second fixed subkey is removed before the vendor key is tested.
							// The vendor key goes only if nothing else lives under it.
							isEmpty = true;
							using (OBDELIXRegistry HKCUKey = (OBDELIXRegistry.CurrentUser).OpenKey(
								@"SOFTWARE\Add-in Express", true))
							{
								if (HKCUKey.CurrentKey != null)
								{
									HKCUKey.CurrentKey.DeleteSubKey(@"OBDELIX IE NET 2010 Professional", false);
									if (HKCUKey.CurrentKey.SubKeyCount > 0) isEmpty = false;
								}
							}
							if (isEmpty)
								using (OBDELIXRegistry HKCUKey = (OBDELIXRegistry.CurrentUser).OpenKey(
									@"SOFTWARE", true))
								{
									if (HKCUKey.CurrentKey != null)
									{
										HKCUKey.CurrentKey.DeleteSubKey(@"Add-in Express", false);
									}
								}
						}
						catch (Exception err)
						{
							// Uninstall errors are reported here and not rethrown, so a failed
							// uninstall still exits with 0.
							MessageBox.Show(err.Message, err.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						break;
				}
			}
			catch (Exception err)
			{
                // Reached by install failures and by argument errors such as missing args; the
                // exit code is 1.
                MessageBox.Show(err.Message, err.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 1;
			}

			return 0;
		}

		/// <summary>
		/// Visits every subkey of the framework key whose name starts with "v" or "V", for example
		/// v4.0.30319. Only versions that already have AssemblyFoldersEx get a product-name subkey,
		/// and it is created if absent.
		/// </summary>
		private static void RegisterAssemblyLocation(string assembliesDir)
		{
			using (RegistryKey hklm = Registry.LocalMachine.OpenSubKey(
				@"SOFTWARE\Microsoft\.NETFramework", false))
			{
				if (hklm != null)
				{
					string[] hklmSubKeys = hklm.GetSubKeyNames();
					for (int j = 0; j < hklmSubKeys.Length; j++)
					{
						if (hklmSubKeys[j].StartsWith("v", true, CultureInfo.InvariantCulture))
						{
							using (RegistryKey verKey = hklm.OpenSubKey(hklmSubKeys[j], false))
							{
								if (verKey != null)
								{
									using (RegistryKey assembliesKey =
										verKey.OpenSubKey("AssemblyFoldersEx", true))
									{
										if (assembliesKey != null)
										{
											using (RegistryKey currKey =
												assembliesKey.CreateSubKey(OBDELIXConstants.obdelixProductName))
											{
												if (currKey != null)
												{
													// An empty value name sets the key's default value,
													// which holds the folder path.
													currKey.SetValue(string.Empty, assembliesDir);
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
		/// Mirrors RegisterAssemblyLocation across the same version keys. Passing false makes a
		/// missing product subkey a no-op instead of an error.
		/// </summary>
		private static void UnregisterAssemblyLocation()
		{
			using (RegistryKey hklm = Registry.LocalMachine.OpenSubKey(
				@"SOFTWARE\Microsoft\.NETFramework", false))
			{
				if (hklm != null)
				{
					string[] hklmSubKeys = hklm.GetSubKeyNames();
					for (int j = 0; j < hklmSubKeys.Length; j++)
					{
						if (hklmSubKeys[j].StartsWith("v", true, CultureInfo.InvariantCulture))
						{
							using (RegistryKey verKey = hklm.OpenSubKey(hklmSubKeys[j], false))
							{
								if (verKey != null)
								{
									using (RegistryKey assembliesKey =
										verKey.OpenSubKey("AssemblyFoldersEx", true))
									{
										if (assembliesKey != null)
										{
											assembliesKey.DeleteSubKey(OBDELIXConstants.obdelixProductName, false);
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

	internal class AccessDenideException : Exception
	{
		System.Exception appException;
		/// <summary>
		/// The wrapped exception is not passed to the base constructor, so Message and
		/// InnerException do not carry it; it is reachable only through AppException.
		/// </summary>
		public AccessDenideException(Exception err)
		{
			appException = err;
		}
		public System.Exception AppException
		{
			get { return appException; }
		}
	}
	internal class GuidList
	{
		/// <summary>
		/// Parsed once, on first use of the type, like the other static readonly GUIDs.
		/// </summary>
		public static readonly Guid guidOBDELIXPackagePkg = new Guid("{5553163E-0342-415f-BB96-6068F4F44CA7}"),
			guidOBDELIXPackageCmdSet = new Guid("{B52D81E6-35F6-4a0e-85A3-5C333A8933A9}");
	}
	internal class Consts
	{
	}
}

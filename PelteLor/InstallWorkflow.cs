using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using ObroVik.Projects.Common;

namespace PelteLor
{
	/// <summary>
	/// The steps of Install and Uninstall that MainClass runs around its registry work.
	/// </summary>
	internal static class InstallWorkflow
	{
		/// <summary>
		/// The product's sources, relative to &lt;product&gt;\Sources\ADXIE.
		/// </summary>
		public static readonly string[] obdelixSourceFiles = new string[] {
			@"IE\Wizard\ADXIEPackage.cs",
			@"IE\Wizard\ADXIEWizard.cs",
			@"IE\Wizard\CAPI.cs",
			@"IE\Wizard\Certificate.cs",
			@"IE\Wizard\Crypto.cs",
			@"IE\Wizard\GuidList.cs",
			@"IE\Wizard\MsiInterop.cs",
			@"IE\Wizard\NewItemTemplates.Designer.cs",
			@"IE\Wizard\NewItemWizards.Designer.cs",
			@"IE\Wizard\NewProjectTemplates.Designer.cs",
			@"IE\Wizard\NewProjectWizards.Designer.cs",
			@"IE\Wizard\OBDELIXNewProjectType.cs",
			@"IE\Wizard\OBDELIXProjectLang.cs",
			@"IE\Wizard\OBDELIXUnknownAppTypeException.cs",
			@"IE\Wizard\OBDELIXWizUI.cs",
			@"IE\Wizard\PreferencesForm.cs",
			@"IE\Wizard\PrerequisitesForm.cs",
			@"IE\Wizard\PublishForm.cs",
			@"Projects\Common\OBDELIXExceptionManager.cs",
			@"Projects\Common\OBDELIXRegistry.cs",
			@"Projects\Common\OBDELIXRegistryKey.cs",
			@"Projects\Common\OBDELIXRuntimeType.cs",
			@"Projects\Common\PackageRegistration.cs",
			@"Projects\Common\ProgressForm.cs",
			@"Projects\Common\Registrator.Connection.cs",
			@"Projects\Common\Registrator.cs",
			@"Projects\Common\Utilities.Interops.cs",
			@"Projects\Common\Utilities.cs",
			@"Projects\Common\VSPackage.cs",
			@"Projects\Common\WinAPI.cs",
			@"SetupWizard\SetupProject.Designer.cs",
			@"SetupWizard\SetupWizardForm.Designer.cs",
			@"SetupWizard\SetupWizardForm.cs"
		};

		public static bool CompareOBDELIXStrings(string str1, string str2)
		{
			return Utilities.CompareOBDELIXStrings(str1, str2);
		}

		/// <summary>
		/// Writes the byte[] entry name of this program's resource set resource to file.
		/// </summary>
		public static void ExtractResource(string resource, string name, string file)
		{
			Utilities.ExtractResource(typeof(InstallWorkflow).Assembly, resource, name, file);
		}

		/// <summary>
		/// Runs the program and waits for it; a failure throws with the program's error output.
		/// </summary>
		public static void ProcessFile(string exe, string cmdLine)
		{
			using(Process process = new Process())
			{
				process.StartInfo.FileName = exe.Trim('"');
				process.StartInfo.Arguments = cmdLine;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.RedirectStandardError = true;
				process.Start();
				string errors = process.StandardError.ReadToEnd();
				process.WaitForExit();
				if(process.ExitCode != 0)
					throw new ApplicationException(Path.GetFileName(process.StartInfo.FileName) + " failed (" + process.ExitCode + "): " + errors.Trim());
			}
		}

		/// <summary>
		/// Registers the product's Visual Studio assembly for COM, which runs its registration
		/// functions; they read the version choices that Install has already written.
		/// </summary>
		public static void AfterInstall(string dir, string vs2005, string vs2008, string vs2010)
		{
			Utilities.RegisterAssembly(LoadWizardAssembly(dir), true, true, OBDELIXTargetRegistryHive.trh32Bits, true);
		}

		/// <summary>
		/// Unregisters it while the version choices are still in the registry.
		/// </summary>
		public static void BeforeUninstall(string dir, string vs2005, string vs2008, string vs2010)
		{
			Utilities.UnregisterAssembly(LoadWizardAssembly(dir), true, OBDELIXTargetRegistryHive.trh32Bits, true);
		}

		private static Assembly LoadWizardAssembly(string dir)
		{
			return Assembly.LoadFrom(Path.Combine(Path.Combine(dir, "Bin"), "ObroVik.IE.Wizard.dll"));
		}
	}
}

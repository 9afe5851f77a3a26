// Stand-in for bootstrapper.exe, the product's launcher that Publish copies as <project>.exe with
// its resources rewritten (product, installation URL, language, version, privileges, ...). The
// launcher downloads and installs the product on Windows; this stand-in tells what it would
// install, from those resources.
using System;
using System.Resources;

namespace ObroVik.IE.Bootstrapper
{
	static class Program
	{
		static readonly string[] keys = {"Title", "ProgressLabel", "CancelButton", "InstallationUrl", "ProjectName",
			"Product", "ProductCode", "Privileges", "Language", "Version", "ComponentId"};

		static int Main()
		{
			ResourceManager resources = new ResourceManager("ObroVik.IE.Bootstrapper.Properties.Resources", typeof(Program).Assembly);
			foreach (string key in keys)
				Console.WriteLine(key + ": " + resources.GetString(key));
			byte[] icon = resources.GetObject("AppIcon") as byte[];
			Console.WriteLine("AppIcon: " + (icon == null ? 0 : icon.Length) + " bytes");
			return 0;
		}
	}
}

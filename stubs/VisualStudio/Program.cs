// Stand-in for Visual Studio: its command line. Each command is what a user does in Visual
// Studio: set it up on this machine, look at the About box, open a solution and look at a menu
// or pick one of its commands.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio
{
	/// <summary>
	/// Unlike devenv, which takes switches such as /setup and /build, this command line takes plain
	/// words in the order that Usage lists, and it exits with 2 on a form it does not know and with
	/// 1 on any exception.
	/// </summary>
	public static class Program
	{
		private const string Usage =
			"devenv setup <version> <folder>\n" +
			"devenv <version> about\n" +
			"devenv <version> menu <solution> <project>[,<project>...]\n" +
			"devenv <version> run <solution> <project> <Register|Unregister|Publish|CreateSetup|command id>\n" +
			"devenv <version> new <ADXIEModule|ADXIEBar|ADXIEToolbar> <project name> <location>\n" +
			"devenv <version> add <solution> <project> <ADXIEModule|ADXIEBar|ADXIEToolbar|ADXIESharedMemory> <file name>\n";

		[STAThread]
		public static int Main(string[] args)
		{
			try
			{
				if (args.Length == 3 && args[0] == "setup")
				{
					Machine.Setup(args[1], args[2]);
					Console.WriteLine("Visual Studio " + args[1] + " is set up in " + args[2] + ".");
					return 0;
				}
				if (args.Length < 2)
				{
					Console.Error.Write(Usage);
					return 2;
				}
				using (Shell shell = new Shell(args[0]))
				{
					switch (args[1])
					{
						case "about":
							foreach (IVsInstalledProduct product in shell.InstalledProducts())
							{
								string name, id, details;
								uint bitmap, icon;
								product.OfficialName(out name);
								product.ProductID(out id);
								product.ProductDetails(out details);
								product.IdBmpSplash(out bitmap);
								product.IdIcoLogoForAboutbox(out icon);
								Console.WriteLine("Product: " + name + "; ID: " + id + "; details: " + details + "; splash bitmap " + bitmap + "; icon " + icon);
							}
							return 0;
						case "menu":
							shell.OpenSolution(args[2]);
							shell.Select(args[3].Split(','));
							foreach (IVsPackage package in shell.MenuPackages())
								for (uint id = Shell.FirstProductCommand; id < Shell.FirstProductCommand + 8; id++)
									Console.WriteLine(id + " " + Shell.ProductCommands[(id - Shell.FirstProductCommand) % 4] + ": " + shell.QueryStatus(package, id));
							return 0;
						case "run":
							shell.OpenSolution(args[2]);
							shell.Select(args[3]);
							uint command = Command(args[4]);
							foreach (IVsPackage package in shell.MenuPackages())
								if (!shell.Pick(package, command))
									Console.WriteLine("The command " + args[4] + " is disabled.");
							shell.Dte.ExecuteCommand("File.SaveAll", string.Empty);
							foreach (EnvDTE.Project project in shell.Dte.Solution.Projects)
								if (project.Object is Deployable)
									Console.Write(((Deployable)project.Object).Report());
							return 0;
						case "new":
							return Finish(shell, shell.NewProject(args[2], args[3], args[4]));
						case "add":
							shell.OpenSolution(args[2]);
							return Finish(shell, shell.AddItem(args[3], args[4], args[5]));
					}
				}
				Console.Error.Write(Usage);
				return 2;
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex.Message);
				return 1;
			}
		}

		/// <summary>
		/// The wizard's answer; what it made is saved, and the files it opened are listed.
		/// </summary>
		private static int Finish(Shell shell, EnvDTE.wizardResult result)
		{
			Console.WriteLine("The wizard answered " + result + ".");
			if (result != EnvDTE.wizardResult.wizardResultSuccess)
				return 1;
			shell.Dte.ExecuteCommand("File.SaveAll", string.Empty);
			Console.WriteLine("Solution: " + shell.Dte.Solution.FullName);
			foreach (string document in shell.Dte.OpenedDocuments)
				Console.WriteLine("Opened: " + document);
			return 0;
		}

		private static uint Command(string pick)
		{
			int index = Array.IndexOf(Shell.ProductCommands, pick);
			return index >= 0 ? Shell.FirstProductCommand + (uint)index : uint.Parse(pick);
		}
	}
}

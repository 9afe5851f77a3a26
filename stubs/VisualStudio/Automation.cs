// Stand-in for Visual Studio: its automation model (EnvDTE) as the product calls it, the main
// window, the commands File.SaveAll and Build.RebuildSelection, and builds. It does not compile:
// a build succeeds for a project whose primary output is already in place and raises the build
// events for the solution scope.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace VisualStudio
{
	public partial class Dte : EnvDTE._DTE
	{
		private readonly string version;
		private readonly Form mainForm;
		private readonly Window mainWindow;
		private readonly Solution solution;
		private readonly Events events = new Events();
		private readonly Windows windows;
		private readonly Commands commands;
		private bool suppressUI;
		internal readonly List<Project> Selection = new List<Project>();
		/// <summary>
		/// The files opened in an editor, in the order they were activated.
		/// </summary>
		public readonly List<string> OpenedDocuments = new List<string>();

		public Dte(string version, Form mainForm)
		{
			this.version = version;
			this.mainForm = mainForm;
			this.mainWindow = new Window(this, mainForm.Handle);
			this.solution = new Solution(this);
			this.windows = new Windows(this);
			this.commands = new Commands(this);
		}

		public string Version { get { return this.version; } }
		public string RegistryRoot { get { return Machine.RegistryRoot(this.version); } }
		public EnvDTE.Window MainWindow { get { return this.mainWindow; } }
		public EnvDTE.Solution Solution { get { return this.solution; } }
		public Solution OpenSolution { get { return this.solution; } }
		public EnvDTE.Events Events { get { return this.events; } }
		public EnvDTE.Windows Windows { get { return this.windows; } }
		public EnvDTE.Commands Commands { get { return this.commands; } }
		public bool SuppressUI { get { return this.suppressUI; } set { this.suppressUI = value; } }
		public object ActiveSolutionProjects { get { return this.Selection.ToArray(); } }

		public void ExecuteCommand(string CommandName, string CommandArgs)
		{
			switch (CommandName)
			{
				case "File.SaveAll":
					this.solution.SaveAll();
					break;
				case "Build.RebuildSelection":
					this.Build(this.Selection);
					break;
				default:
					throw new ArgumentException("The command " + CommandName + " is not available.");
			}
		}

		/// <summary>
		/// Builds the projects: the build events for the solution scope come before and after;
		/// LastBuildInfo counts the projects whose primary output is missing.
		/// </summary>
		internal void Build(IEnumerable<Project> projects)
		{
			this.events.Build.RaiseBegin();
			int failed = 0;
			foreach (Project project in projects)
				if (!project.Built)
					failed++;
			this.solution.Build.LastFailed = failed;
			this.events.Build.RaiseDone();
		}
	}

	public partial class Window : EnvDTE.Window
	{
		private readonly Dte dte;
		private readonly IntPtr handle;
		private readonly string document;
		private bool visible;

		internal Window(Dte dte, IntPtr handle)
		{
			this.dte = dte;
			this.handle = handle;
		}

		/// <summary>
		/// The editor window of a document.
		/// </summary>
		internal Window(Dte dte, string document) : this(dte, IntPtr.Zero)
		{
			this.document = document;
		}

		public IntPtr HWnd { get { return this.handle; } }
		public bool Visible { get { return this.visible; } set { this.visible = value; } }

		public void Activate()
		{
			this.visible = true;
			if (this.document != null)
				this.dte.OpenedDocuments.Add(this.document);
		}
	}

	public partial class Windows : EnvDTE.Windows
	{
		private readonly Dte dte;
		private readonly Dictionary<string, Window> toolWindows = new Dictionary<string, Window>(StringComparer.OrdinalIgnoreCase);

		internal Windows(Dte dte)
		{
			this.dte = dte;
		}

		/// <summary>
		/// The tool window of the kind (a GUID string such as the Solution Explorer's).
		/// </summary>
		public EnvDTE.Window Item(object index)
		{
			string kind = (string)index;
			if (!this.toolWindows.ContainsKey(kind))
				this.toolWindows[kind] = new Window(this.dte, IntPtr.Zero);
			return this.toolWindows[kind];
		}
	}

	public partial class Commands : EnvDTE.Commands
	{
		private readonly Dte dte;

		internal Commands(Dte dte)
		{
			this.dte = dte;
		}

		public EnvDTE.Command Item(object index, int ID)
		{
			string name = index as string;
			if (name == "File.SaveAll" || name == "Build.RebuildSelection")
				return new Command();
			throw new ArgumentException("There is no command " + index + ".");
		}
	}

	/// <summary>
	/// One of the two commands the stand-in has; both can always run.
	/// </summary>
	public partial class Command : EnvDTE.Command
	{
		public bool IsAvailable { get { return true; } }
	}

	public partial class Events : EnvDTE.Events
	{
		internal readonly BuildEvents Build = new BuildEvents();

		public EnvDTE.BuildEvents BuildEvents { get { return this.Build; } }
	}

	public partial class BuildEvents : EnvDTE.BuildEvents
	{
		public event EnvDTE._dispBuildEvents_OnBuildBeginEventHandler OnBuildBegin;
		public event EnvDTE._dispBuildEvents_OnBuildDoneEventHandler OnBuildDone;

		internal void RaiseBegin()
		{
			if (this.OnBuildBegin != null)
				this.OnBuildBegin(EnvDTE.vsBuildScope.vsBuildScopeSolution, EnvDTE.vsBuildAction.vsBuildActionRebuildAll);
		}

		internal void RaiseDone()
		{
			if (this.OnBuildDone != null)
				this.OnBuildDone(EnvDTE.vsBuildScope.vsBuildScopeSolution, EnvDTE.vsBuildAction.vsBuildActionRebuildAll);
		}
	}

	public partial class SolutionBuild : EnvDTE.SolutionBuild
	{
		private readonly Dte dte;
		private readonly SolutionConfiguration active = new SolutionConfiguration("Debug");
		internal int LastFailed;

		internal SolutionBuild(Dte dte)
		{
			this.dte = dte;
		}

		public EnvDTE.SolutionConfiguration ActiveConfiguration { get { return this.active; } }
		public int LastBuildInfo { get { return this.LastFailed; } }

		public void BuildProject(string SolutionConfiguration, string ProjectUniqueName, bool WaitForBuildToFinish)
		{
			List<Project> projects = new List<Project>();
			foreach (Project project in this.dte.OpenSolution.All)
				if (string.Equals(project.UniqueName, ProjectUniqueName, StringComparison.OrdinalIgnoreCase))
					projects.Add(project);
			this.dte.Build(projects);
		}
	}

	public partial class SolutionConfiguration : EnvDTE.SolutionConfiguration
	{
		private readonly string name;

		internal SolutionConfiguration(string name)
		{
			this.name = name;
		}

		public string Name { get { return this.name; } }
	}
}

using System;

namespace ObroVik.Projects.Common
{
	public partial class Registrator
	{
		/// <summary>
		/// Keeps the project, its Visual Studio version and runtime type, and hooks the build
		/// handlers to the events of the project's DTE; a project connected before is let go.
		/// </summary>
		public void ConnectToProject(EnvDTE.Project project, OBDELIXRuntimeType runtimeType)
		{
			this.DisconnectProject();
			this.project = project;
			this.vsVersion = project.DTE.Version;
			this.runtimePrjType = runtimeType;
			this.dteBuildEvents = project.DTE.Events.BuildEvents;
			this.dteBuildEvents.OnBuildBegin += new EnvDTE._dispBuildEvents_OnBuildBeginEventHandler(this.DoBeforeBuild);
			this.dteBuildEvents.OnBuildDone += new EnvDTE._dispBuildEvents_OnBuildDoneEventHandler(this.DoAfterBuild);
		}

		public void DisconnectProject()
		{
			if(this.dteBuildEvents != null)
			{
				this.dteBuildEvents.OnBuildBegin -= new EnvDTE._dispBuildEvents_OnBuildBeginEventHandler(this.DoBeforeBuild);
				this.dteBuildEvents.OnBuildDone -= new EnvDTE._dispBuildEvents_OnBuildDoneEventHandler(this.DoAfterBuild);
				this.dteBuildEvents = null;
			}
			this.project = null;
			this.runtimePrjType = OBDELIXRuntimeType.Unknown;
		}

		public void Dispose()
		{
			if(!this.disposed)
			{
				this.DisconnectProject();
				this.disposed = true;
			}
		}
	}
}

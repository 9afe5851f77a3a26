// Stand-in for DeployPluginsLib80, the interop assembly of Visual Studio's setup-project (.vdproj)
// automation. That assembly belongs to the host and is not served, so only the types, members and
// enum values that the package and SetupWizardForm call are declared here; the Visual Studio
// stand-in implements them. The enum numbers are this stand-in's own.
using System.Collections;

namespace DeployPluginsLib80
{
	public interface IVsdDeployable
	{
		IVsdPlugInCollection PlugIns { get; }
	}

	public interface IVsdPlugInCollection
	{
		object Item(object index);
	}

	public interface IVsdCollection : IEnumerable
	{
		void RemoveObject(object item);
	}

	public interface IVsdProductPlugIn
	{
		string Author { get; set; }
		string Description { get; set; }
		bool DetectNewerInstalledVersion { get; set; }
		bool InstallAllUsers { get; set; }
		string Manufacturer { get; set; }
		string PostBuildEvent { get; set; }
		string ProductCode { get; set; }
		string ProductName { get; set; }
		bool RemovePreviousVersions { get; set; }
		string Title { get; set; }
		string UpgradeCode { get; set; }
	}

	public interface IVsdFolderPlugIn
	{
		IVsdCollection Items { get; }
	}

	public interface IVsdFilePlugIn
	{
		IVsdCollection Items { get; }
	}

	public interface IVsdProjectOutputPlugIn
	{
		IVsdCollection Items { get; }
	}

	public interface IVsdCustomActionPlugIn
	{
		IVsdCollection Items { get; }
	}

	public interface VsdFolder
	{
	}

	public interface IVsdTargetFolder
	{
		string DefaultLocation { get; set; }
	}

	public interface VsdFile
	{
		string SourcePath { get; set; }
		bool IsDependency { get; }
		bool Exclude { get; set; }
		vsdRegisterFile Register { get; set; }
	}

	public interface VsdAssembly
	{
		string SourcePath { get; set; }
		bool IsDependency { get; }
		bool Exclude { get; set; }
	}

	public interface VsdProjectOutputGroup
	{
		string OutputProjectGuid { get; }
	}

	public interface VsdCustomAction
	{
		string Name { get; set; }
		string SourcePath { get; }
		object Object { get; set; }
		vsdCustomActionInstallActions InstallAction { get; }
		vsdCustomActionFileTypes FileType { get; set; }
		string Arguments { get; set; }
		string CustomActionData { get; set; }
		string EntryPoint { get; set; }
		bool InstallerClass { get; set; }
	}

	public enum vsdRegisterFile
	{
		vsdrfDoNotRegister = 1
	}

	public enum vsdCustomActionInstallActions
	{
		vsdCustomActionInstallActionsAtInstall = 1,
		vsdCustomActionInstallActionsCommit = 2,
		vsdCustomActionInstallActionsRollback = 3
	}

	public enum vsdCustomActionFileTypes
	{
		vsdCustomActionFileTypesExe = 1,
		vsdCustomActionFileTypesOther = 2
	}
}

// Stand-in for Visual Studio: the members of the EnvDTE interfaces that nothing here calls.
// Generated from the interfaces; the members the product calls are written in the other files.
using System;

namespace VisualStudio
{
	public partial class Dte : EnvDTE._DTE
	{
		/// <summary>
		/// Every member in this file throws NotImplementedException, except the empty event remove
		/// accessors, whereas the Visual Studio objects these classes imitate implement them.
		/// </summary>
		public string Name { get { throw new NotImplementedException(); } }
		public string FileName { get { throw new NotImplementedException(); } }
		public object CommandBars { get { throw new NotImplementedException(); } }
		public EnvDTE.AddIns AddIns { get { throw new NotImplementedException(); } }
		public EnvDTE.Window ActiveWindow { get { throw new NotImplementedException(); } }
		public EnvDTE.vsDisplay DisplayMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public EnvDTE.Properties get_Properties(string Category, string Page) { throw new NotImplementedException(); }
		public EnvDTE.SelectedItems SelectedItems { get { throw new NotImplementedException(); } }
		public string CommandLineArguments { get { throw new NotImplementedException(); } }
		public bool get_IsOpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public int LocaleID { get { throw new NotImplementedException(); } }
		public EnvDTE.WindowConfigurations WindowConfigurations { get { throw new NotImplementedException(); } }
		public EnvDTE.Documents Documents { get { throw new NotImplementedException(); } }
		public EnvDTE.Document ActiveDocument { get { throw new NotImplementedException(); } }
		public EnvDTE.Globals Globals { get { throw new NotImplementedException(); } }
		public EnvDTE.StatusBar StatusBar { get { throw new NotImplementedException(); } }
		public string FullName { get { throw new NotImplementedException(); } }
		public bool UserControl { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public EnvDTE.ObjectExtenders ObjectExtenders { get { throw new NotImplementedException(); } }
		public EnvDTE.Find Find { get { throw new NotImplementedException(); } }
		public EnvDTE.vsIDEMode Mode { get { throw new NotImplementedException(); } }
		public EnvDTE.ItemOperations ItemOperations { get { throw new NotImplementedException(); } }
		public EnvDTE.UndoContext UndoContext { get { throw new NotImplementedException(); } }
		public EnvDTE.Macros Macros { get { throw new NotImplementedException(); } }
		public EnvDTE.DTE MacrosIDE { get { throw new NotImplementedException(); } }
		public EnvDTE.DTE Application { get { throw new NotImplementedException(); } }
		public EnvDTE.ContextAttributes ContextAttributes { get { throw new NotImplementedException(); } }
		public EnvDTE.SourceControl SourceControl { get { throw new NotImplementedException(); } }
		public EnvDTE.Debugger Debugger { get { throw new NotImplementedException(); } }
		public string Edition { get { throw new NotImplementedException(); } }
		public void Quit() { throw new NotImplementedException(); }
		public object GetObject(string Name) { throw new NotImplementedException(); }
		public EnvDTE.Window OpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
		public EnvDTE.wizardResult LaunchWizard(string VSZFile, ref object[] ContextParams) { throw new NotImplementedException(); }
		public string SatelliteDllPath(string Path, string Name) { throw new NotImplementedException(); }
	}

	public partial class Window : EnvDTE.Window
	{
		public EnvDTE.Windows Collection { get { throw new NotImplementedException(); } }
		public int Left { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int Top { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int Width { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int Height { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public EnvDTE.vsWindowState WindowState { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public EnvDTE.vsWindowType Type { get { throw new NotImplementedException(); } }
		public EnvDTE.LinkedWindows LinkedWindows { get { throw new NotImplementedException(); } }
		public EnvDTE.Window LinkedWindowFrame { get { throw new NotImplementedException(); } }
		public string Kind { get { throw new NotImplementedException(); } }
		public string ObjectKind { get { throw new NotImplementedException(); } }
		public object Object { get { throw new NotImplementedException(); } }
		public object get_DocumentData(string bstrWhichData) { throw new NotImplementedException(); }
		public EnvDTE.ProjectItem ProjectItem { get { throw new NotImplementedException(); } }
		public EnvDTE.Project Project { get { throw new NotImplementedException(); } }
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public EnvDTE.Document Document { get { throw new NotImplementedException(); } }
		public object Selection { get { throw new NotImplementedException(); } }
		public bool Linkable { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string Caption { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public bool IsFloating { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public bool AutoHides { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public EnvDTE.ContextAttributes ContextAttributes { get { throw new NotImplementedException(); } }
		public void SetFocus() { throw new NotImplementedException(); }
		public void SetKind(EnvDTE.vsWindowType eKind) { throw new NotImplementedException(); }
		public void Detach() { throw new NotImplementedException(); }
		public void Attach(System.IntPtr lWindowHandle) { throw new NotImplementedException(); }
		public void Close(EnvDTE.vsSaveChanges SaveChanges) { throw new NotImplementedException(); }
		public void SetSelectionContainer(ref object[] Objects) { throw new NotImplementedException(); }
		public void SetTabPicture(object Picture) { throw new NotImplementedException(); }
	}

	public partial class Windows : EnvDTE.Windows
	{
		public int Count { get { throw new NotImplementedException(); } }
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public EnvDTE.DTE Parent { get { throw new NotImplementedException(); } }
		public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
		public EnvDTE.Window CreateToolWindow(EnvDTE.AddIn AddInInst, string ProgID, string Caption, string GuidPosition, ref object DocObj) { throw new NotImplementedException(); }
		public EnvDTE.Window CreateLinkedWindowFrame(EnvDTE.Window Window1, EnvDTE.Window Window2, EnvDTE.vsLinkedWindowType Link) { throw new NotImplementedException(); }
	}

	public partial class Commands : EnvDTE.Commands
	{
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public EnvDTE.DTE Parent { get { throw new NotImplementedException(); } }
		public int Count { get { throw new NotImplementedException(); } }
		public void Add(string Guid, int ID, ref object Control) { throw new NotImplementedException(); }
		public void Raise(string Guid, int ID, ref object CustomIn, ref object CustomOut) { throw new NotImplementedException(); }
		public void CommandInfo(object CommandBarControl, out string Guid, out int ID) { throw new NotImplementedException(); }
		public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
		public EnvDTE.Command AddNamedCommand(EnvDTE.AddIn AddInInstance, string Name, string ButtonText, string Tooltip, bool MSOButton, int Bitmap, ref object[] ContextUIGUIDs, int vsCommandDisabledFlagsValue) { throw new NotImplementedException(); }
		public object AddCommandBar(string Name, EnvDTE.vsCommandBarType Type, object CommandBarParent, int Position) { throw new NotImplementedException(); }
		public void RemoveCommandBar(object CommandBar) { throw new NotImplementedException(); }
	}

	public partial class Command : EnvDTE.Command
	{
		public string Name { get { throw new NotImplementedException(); } }
		public EnvDTE.Commands Collection { get { throw new NotImplementedException(); } }
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public string Guid { get { throw new NotImplementedException(); } }
		public int ID { get { throw new NotImplementedException(); } }
		public object Bindings { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string LocalizedName { get { throw new NotImplementedException(); } }
		public object AddControl(object Owner, int Position) { throw new NotImplementedException(); }
		public void Delete() { throw new NotImplementedException(); }
	}

	public partial class Events : EnvDTE.Events
	{
		public EnvDTE.CommandBarEvents get_CommandBarEvents(object CommandBarControl) { throw new NotImplementedException(); }
		public EnvDTE.CommandEvents get_CommandEvents(string Guid, int ID) { throw new NotImplementedException(); }
		public EnvDTE.SelectionEvents SelectionEvents { get { throw new NotImplementedException(); } }
		public EnvDTE.SolutionEvents SolutionEvents { get { throw new NotImplementedException(); } }
		public EnvDTE.WindowEvents get_WindowEvents(EnvDTE.Window WindowFilter) { throw new NotImplementedException(); }
		public EnvDTE.OutputWindowEvents get_OutputWindowEvents(string Pane) { throw new NotImplementedException(); }
		public EnvDTE.FindEvents FindEvents { get { throw new NotImplementedException(); } }
		public EnvDTE.TaskListEvents get_TaskListEvents(string Filter) { throw new NotImplementedException(); }
		public EnvDTE.DTEEvents DTEEvents { get { throw new NotImplementedException(); } }
		public EnvDTE.DocumentEvents get_DocumentEvents(EnvDTE.Document Document) { throw new NotImplementedException(); }
		public EnvDTE.ProjectItemsEvents SolutionItemsEvents { get { throw new NotImplementedException(); } }
		public EnvDTE.ProjectItemsEvents MiscFilesEvents { get { throw new NotImplementedException(); } }
		public EnvDTE.DebuggerEvents DebuggerEvents { get { throw new NotImplementedException(); } }
		public EnvDTE.TextEditorEvents get_TextEditorEvents(EnvDTE.TextDocument TextDocumentFilter) { throw new NotImplementedException(); }
		public object GetObject(string Name) { throw new NotImplementedException(); }
	}

	public partial class BuildEvents : EnvDTE.BuildEvents
	{
		/// <summary>
		/// Subscribing to either build event throws, but unsubscribing silently does nothing;
		/// Visual Studio allows both.
		/// </summary>
		public event EnvDTE._dispBuildEvents_OnBuildProjConfigBeginEventHandler OnBuildProjConfigBegin { add { throw new NotImplementedException(); } remove { } }
		public event EnvDTE._dispBuildEvents_OnBuildProjConfigDoneEventHandler OnBuildProjConfigDone { add { throw new NotImplementedException(); } remove { } }
	}

	public partial class SolutionBuild : EnvDTE.SolutionBuild
	{
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public EnvDTE.Solution Parent { get { throw new NotImplementedException(); } }
		public EnvDTE.BuildDependencies BuildDependencies { get { throw new NotImplementedException(); } }
		public EnvDTE.vsBuildState BuildState { get { throw new NotImplementedException(); } }
		public object StartupProjects { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public EnvDTE.SolutionConfigurations SolutionConfigurations { get { throw new NotImplementedException(); } }
		public void Build(bool WaitForBuildToFinish) { throw new NotImplementedException(); }
		public void Debug() { throw new NotImplementedException(); }
		public void Deploy(bool WaitForDeployToFinish) { throw new NotImplementedException(); }
		public void Clean(bool WaitForCleanToFinish) { throw new NotImplementedException(); }
		public void Run() { throw new NotImplementedException(); }
	}

	public partial class SolutionConfiguration : EnvDTE.SolutionConfiguration
	{
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public EnvDTE.SolutionConfigurations Collection { get { throw new NotImplementedException(); } }
		public EnvDTE.SolutionContexts SolutionContexts { get { throw new NotImplementedException(); } }
		public void Delete() { throw new NotImplementedException(); }
		public void Activate() { throw new NotImplementedException(); }
	}

	public partial class Solution : EnvDTE.Solution
	{
		/// <summary>
		/// Visual Studio's Solution gives its projects through Item, Count and enumeration as well
		/// as through Projects. Here all three throw, and IsOpen throws too, even though the open
		/// solution's path is kept in this class. Only Projects and FullName reach that state.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public EnvDTE.DTE Parent { get { throw new NotImplementedException(); } }
		public int Count { get { throw new NotImplementedException(); } }
		public EnvDTE.Properties Properties { get { throw new NotImplementedException(); } }
		public bool IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string get_TemplatePath(string ProjectType) { throw new NotImplementedException(); }
		public bool Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public EnvDTE.Globals Globals { get { throw new NotImplementedException(); } }
		public EnvDTE.AddIns AddIns { get { throw new NotImplementedException(); } }
		public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }
		public object ExtenderNames { get { throw new NotImplementedException(); } }
		public string ExtenderCATID { get { throw new NotImplementedException(); } }
		public bool IsOpen { get { throw new NotImplementedException(); } }
		public EnvDTE.Project Item(object index) { throw new NotImplementedException(); }
		public EnvDTE.Project AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive) { throw new NotImplementedException(); }
		public EnvDTE.ProjectItem FindProjectItem(string FileName) { throw new NotImplementedException(); }
		public string ProjectItemsTemplatePath(string ProjectKind) { throw new NotImplementedException(); }
	}

	public partial class Projects : EnvDTE.Projects
	{
		public EnvDTE.DTE Parent { get { throw new NotImplementedException(); } }
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public EnvDTE.Properties Properties { get { throw new NotImplementedException(); } }
		public string Kind { get { throw new NotImplementedException(); } }
	}

	public partial class Project : EnvDTE.Project
	{
		public bool IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public EnvDTE.Projects Collection { get { throw new NotImplementedException(); } }
		public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }
		public object ExtenderNames { get { throw new NotImplementedException(); } }
		public string ExtenderCATID { get { throw new NotImplementedException(); } }
		public bool Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public EnvDTE.Globals Globals { get { throw new NotImplementedException(); } }
		public EnvDTE.ProjectItem ParentProjectItem { get { throw new NotImplementedException(); } }
		public EnvDTE.CodeModel CodeModel { get { throw new NotImplementedException(); } }
		public void SaveAs(string NewFileName) { throw new NotImplementedException(); }
		public void Delete() { throw new NotImplementedException(); }
	}

	public partial class ProjectItems : EnvDTE.ProjectItems
	{
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public string Kind { get { throw new NotImplementedException(); } }
		public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
		public EnvDTE.ProjectItem AddFromTemplate(string FileName, string Name) { throw new NotImplementedException(); }
		public EnvDTE.ProjectItem AddFromDirectory(string Directory) { throw new NotImplementedException(); }
		public EnvDTE.ProjectItem AddFolder(string Name, string Kind) { throw new NotImplementedException(); }
		public EnvDTE.ProjectItem AddFromFileCopy(string FilePath) { throw new NotImplementedException(); }
	}

	public partial class ProjectItem : EnvDTE.ProjectItem
	{
		public bool IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string get_FileNames(short index) { throw new NotImplementedException(); }
		public short FileCount { get { throw new NotImplementedException(); } }
		public EnvDTE.ProjectItems Collection { get { throw new NotImplementedException(); } }
		public EnvDTE.Properties Properties { get { throw new NotImplementedException(); } }
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public string Kind { get { throw new NotImplementedException(); } }
		public bool get_IsOpen(string ViewKind) { throw new NotImplementedException(); }
		public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }
		public object ExtenderNames { get { throw new NotImplementedException(); } }
		public string ExtenderCATID { get { throw new NotImplementedException(); } }
		public bool Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public EnvDTE.ConfigurationManager ConfigurationManager { get { throw new NotImplementedException(); } }
		public EnvDTE.FileCodeModel FileCodeModel { get { throw new NotImplementedException(); } }
		public EnvDTE.Document Document { get { throw new NotImplementedException(); } }
		public EnvDTE.Project SubProject { get { throw new NotImplementedException(); } }
		public EnvDTE.Project ContainingProject { get { throw new NotImplementedException(); } }
		public bool SaveAs(string NewFileName) { throw new NotImplementedException(); }
		public void Remove() { throw new NotImplementedException(); }
		public void ExpandView() { throw new NotImplementedException(); }
		public void Save(string FileName) { throw new NotImplementedException(); }
		public void Delete() { throw new NotImplementedException(); }
	}

	public partial class Properties : EnvDTE.Properties
	{
		public object Application { get { throw new NotImplementedException(); } }
		public object Parent { get { throw new NotImplementedException(); } }
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
	}

	public partial class Property : EnvDTE.Property
	{
		public object get_IndexedValue(object Index1, object Index2, object Index3, object Index4) { throw new NotImplementedException(); }
		public void set_IndexedValue(object Index1, object Index2, object Index3, object Index4, object value) { throw new NotImplementedException(); }
		public short NumIndices { get { throw new NotImplementedException(); } }
		public object Application { get { throw new NotImplementedException(); } }
		public EnvDTE.Properties Parent { get { throw new NotImplementedException(); } }
		public EnvDTE.Properties Collection { get { throw new NotImplementedException(); } }
		public object Object { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
	}

	public partial class ConfigurationManager : EnvDTE.ConfigurationManager
	{
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public object Parent { get { throw new NotImplementedException(); } }
		public int Count { get { throw new NotImplementedException(); } }
		public object ConfigurationRowNames { get { throw new NotImplementedException(); } }
		public object PlatformNames { get { throw new NotImplementedException(); } }
		public object SupportedPlatforms { get { throw new NotImplementedException(); } }
		public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
		public EnvDTE.Configurations ConfigurationRow(string Name) { throw new NotImplementedException(); }
		public EnvDTE.Configurations AddConfigurationRow(string NewName, string ExistingName, bool Propagate) { throw new NotImplementedException(); }
		public void DeleteConfigurationRow(string Name) { throw new NotImplementedException(); }
		public EnvDTE.Configurations Platform(string Name) { throw new NotImplementedException(); }
		public EnvDTE.Configurations AddPlatform(string NewName, string ExistingName, bool Propagate) { throw new NotImplementedException(); }
		public void DeletePlatform(string Name) { throw new NotImplementedException(); }
	}

	public partial class Configuration : EnvDTE.Configuration
	{
		public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public EnvDTE.ConfigurationManager Collection { get { throw new NotImplementedException(); } }
		public EnvDTE.vsConfigurationType Type { get { throw new NotImplementedException(); } }
		public object Owner { get { throw new NotImplementedException(); } }
		public bool IsBuildable { get { throw new NotImplementedException(); } }
		public bool IsRunable { get { throw new NotImplementedException(); } }
		public bool IsDeployable { get { throw new NotImplementedException(); } }
		public object Object { get { throw new NotImplementedException(); } }
		public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }
		public object ExtenderNames { get { throw new NotImplementedException(); } }
		public string ExtenderCATID { get { throw new NotImplementedException(); } }
		public EnvDTE.OutputGroups OutputGroups { get { throw new NotImplementedException(); } }
	}
}

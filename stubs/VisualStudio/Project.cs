// Stand-in for Visual Studio: a project loaded from its file (MSBuild, .vcproj or .vdproj), with
// its items, properties, configurations, references and the language's project object. What the
// automation changes is kept in the file's XML and written when the project is saved.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace VisualStudio
{
	public partial class Project : EnvDTE.Project
	{
		private readonly Dte dte;
		private readonly string fileName;
		private readonly string kind;
		internal readonly XmlDocument Document;
		private readonly ProjectItems items;
		private readonly ConfigurationManager configurations;
		private readonly Properties properties;
		private readonly object automation;
		private bool changed;

		internal Project(Dte dte, string fileName)
		{
			this.dte = dte;
			this.fileName = Path.GetFullPath(fileName);
			this.kind = Machine.KindOf(fileName);
			this.items = new ProjectItems(this, this);
			if (this.kind == Machine.Deployment)
				this.automation = new Deployable(this, (List<Project>)dte.OpenSolution.All);
			else
			{
				this.Document = new XmlDocument();
				this.Document.PreserveWhitespace = true;
				this.Document.Load(this.fileName);
				this.LoadItems();
				if (this.kind == Machine.VC)
					this.automation = new VCProject(this);
				else
					this.automation = new LanguageProject(this);
			}
			this.configurations = new ConfigurationManager(this);
			this.properties = new Properties();
			// Only these four properties exist here, and each has no setter, so setting any of
			// them throws InvalidOperationException through Property.Value; a Visual Studio
			// project offers many more properties, and AssemblyName and DefaultNamespace can be
			// set there.
			this.properties.Add("FullPath", () => this.Folder + Path.DirectorySeparatorChar, null);
			this.properties.Add("AssemblyName", () => this.Text("AssemblyName"), null);
			this.properties.Add("OutputFileName", () => this.Text("AssemblyName") + this.Extension, null);
			this.properties.Add("DefaultNamespace", () => this.IsMSBuild ? this.Text("RootNamespace") : this.Document.DocumentElement.GetAttribute("RootNamespace"), null);
		}

		/// <summary>
		/// Setting Name throws NotImplementedException in this stub, whereas in EnvDTE setting a
		/// project's Name renames the project.
		/// </summary>
		public string Name { get { return Path.GetFileNameWithoutExtension(this.fileName); } set { throw new NotImplementedException(); } }
		public string FileName { get { return this.fileName; } }
		public string FullName { get { return this.fileName; } }
		public string UniqueName { get { return this.dte.OpenSolution.Relative(this.fileName); } }
		public string Kind { get { return this.kind; } }
		public EnvDTE.DTE DTE { get { return this.dte; } }
		public EnvDTE.Properties Properties { get { return this.properties; } }
		public EnvDTE.ProjectItems ProjectItems { get { return this.items; } }
		public EnvDTE.ConfigurationManager ConfigurationManager { get { return this.configurations; } }
		public object Object { get { return this.automation; } }

		internal string Folder { get { return Path.GetDirectoryName(this.fileName); } }
		internal bool IsMSBuild { get { return this.Document != null && this.Document.DocumentElement.LocalName == "Project"; } }
		internal string Extension { get { return this.Text("OutputType").EndsWith("Exe", StringComparison.OrdinalIgnoreCase) ? ".exe" : ".dll"; } }

		internal string Guid
		{
			get
			{
				string guid = this.Document == null ? string.Empty : this.IsMSBuild ? this.Text("ProjectGuid") : this.Document.DocumentElement.GetAttribute("ProjectGUID");
				return guid == string.Empty ? System.Guid.NewGuid().ToString("B").ToUpperInvariant() : guid;
			}
		}

		/// <summary>
		/// What a build of the active configuration leaves: the stand-in does not compile, so a
		/// build succeeds when this file is in place. A setup project produces nothing.
		/// </summary>
		internal bool Built
		{
			get { return this.kind == Machine.Deployment || File.Exists(this.PrimaryOutput); }
		}

		internal string PrimaryOutput
		{
			get
			{
				if (this.kind == Machine.VC)
					return ((VCProject)this.automation).Configurations.Active.PrimaryOutput;
				string output = Path.Combine(this.Folder, this.configurations.Active.Value("OutputPath").Replace('\\', Path.DirectorySeparatorChar));
				return Path.Combine(output, this.Text("AssemblyName") + this.Extension);
			}
		}

		/// <summary>
		/// Where a build finds a referenced file: beside the primary output, or at a reference's
		/// hint path.
		/// </summary>
		internal string FindReference(string fileName)
		{
			string beside = Path.Combine(Path.GetDirectoryName(this.PrimaryOutput), fileName);
			if (File.Exists(beside))
				return beside;
			foreach (XmlElement hint in this.Document.GetElementsByTagName("HintPath"))
			{
				string path = this.Resolve(hint.InnerText.Trim());
				if (string.Equals(Path.GetFileName(path), fileName, StringComparison.OrdinalIgnoreCase) && File.Exists(path))
					return path;
			}
			return null;
		}

		public void Save(string FileName)
		{
			if (this.Document != null)
				this.Document.Save(string.IsNullOrEmpty(FileName) ? this.fileName : FileName);
			else
				((Deployable)this.automation).Save(string.IsNullOrEmpty(FileName) ? this.fileName : FileName);
			this.changed = false;
		}

		internal void Changed()
		{
			this.changed = true;
		}

		internal void SaveIfChanged()
		{
			if (this.changed)
				this.Save(this.fileName);
		}

		/// <summary>
		/// The text of the first element of that name in the project file, or empty.
		/// </summary>
		internal string Text(string element)
		{
			if (this.Document == null)
				return string.Empty;
			XmlNodeList nodes = this.Document.GetElementsByTagName(element);
			return nodes.Count > 0 ? nodes[0].InnerText.Trim() : string.Empty;
		}

		internal XmlElement Child(XmlElement parent, string name, bool create)
		{
			foreach (XmlNode node in parent.ChildNodes)
				if (node is XmlElement && node.LocalName == name)
					return (XmlElement)node;
			if (!create)
				return null;
			XmlElement child = this.Document.CreateElement(name, this.Document.DocumentElement.NamespaceURI);
			parent.AppendChild(child);
			return child;
		}

		internal void SetText(XmlElement parent, string name, string value)
		{
			this.Child(parent, name, true).InnerText = value;
			this.Changed();
		}

		/// <summary>
		/// The file's items: MSBuild items with an Include, grouped by the filters file of a
		/// .vcxproj; the Filter and File elements of a .vcproj.
		/// </summary>
		private void LoadItems()
		{
			if (this.IsMSBuild)
			{
				Dictionary<string, string> filters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				if (File.Exists(this.fileName + ".filters"))
				{
					XmlDocument filterDocument = new XmlDocument();
					filterDocument.Load(this.fileName + ".filters");
					foreach (XmlElement filter in filterDocument.GetElementsByTagName("Filter"))
						if (filter.ParentNode.Attributes["Include"] != null && !filter.HasAttribute("Include"))
							filters[filter.ParentNode.Attributes["Include"].Value] = filter.InnerText;
				}
				foreach (XmlElement group in this.Document.GetElementsByTagName("ItemGroup"))
					foreach (XmlNode node in group.ChildNodes)
					{
						XmlElement item = node as XmlElement;
						if (item == null || !item.HasAttribute("Include") || item.LocalName == "Reference" || item.LocalName == "ProjectConfiguration" || item.LocalName == "Folder")
							continue;
						string include = item.GetAttribute("Include");
						ProjectItems into = this.items;
						if (filters.ContainsKey(include))
							into = this.items.Filter(filters[include]);
						into.Add(new ProjectItem(this, into, Path.GetFileName(include.Replace('\\', '/')), this.Resolve(include)));
					}
			}
			else
			{
				foreach (XmlElement file in this.Document.GetElementsByTagName("File"))
				{
					XmlElement parent = (XmlElement)file.ParentNode;
					ProjectItems into = parent.LocalName == "Filter" ? this.items.Filter(parent.GetAttribute("Name")) : this.items;
					string path = file.GetAttribute("RelativePath");
					into.Add(new ProjectItem(this, into, Path.GetFileName(path.Replace('\\', '/')), this.Resolve(path)));
				}
			}
		}

		internal string Resolve(string relative)
		{
			return Path.GetFullPath(Path.Combine(this.Folder, relative.Replace('\\', Path.DirectorySeparatorChar)));
		}

		internal string Relative(string path)
		{
			string folder = this.Folder + Path.DirectorySeparatorChar;
			path = Path.GetFullPath(path);
			if (path.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
				path = path.Substring(folder.Length);
			return path.Replace(Path.DirectorySeparatorChar, '\\');
		}

		/// <summary>
		/// Puts the file in the project file, as the language's project system does.
		/// </summary>
		internal ProjectItem AddFile(string path, ProjectItems into)
		{
			string relative = this.Relative(path);
			string extension = Path.GetExtension(path).ToLowerInvariant();
			XmlElement root = this.Document.DocumentElement;
			if (this.IsMSBuild)
			{
				string element = this.kind == Machine.VC ? (extension == ".h" ? "ClInclude" : "ClCompile")
					: extension == ".resx" ? "EmbeddedResource" : (extension == ".cs" || extension == ".vb" || extension == ".jsl" || extension == ".pas") ? "Compile" : "None";
				XmlElement group = this.Document.CreateElement("ItemGroup", root.NamespaceURI);
				root.AppendChild(group);
				XmlElement item = this.Document.CreateElement(element, root.NamespaceURI);
				item.SetAttribute("Include", relative);
				group.AppendChild(item);
			}
			else
			{
				XmlElement files = this.Child(root, "Files", true);
				XmlElement file = this.Document.CreateElement("File");
				file.SetAttribute("RelativePath", ".\\" + relative);
				files.AppendChild(file);
			}
			this.Changed();
			ProjectItem added = new ProjectItem(this, into, Path.GetFileName(path), Path.GetFullPath(path));
			into.Add(added);
			return added;
		}
	}

	public partial class ProjectItems : EnvDTE.ProjectItems
	{
		private readonly Project project;
		private readonly object parent;
		private readonly List<ProjectItem> list = new List<ProjectItem>();

		internal ProjectItems(Project project, object parent)
		{
			this.project = project;
			this.parent = parent;
		}

		public int Count { get { return this.list.Count; } }
		public object Parent { get { return this.parent; } }
		public EnvDTE.Project ContainingProject { get { return this.project; } }

		public EnvDTE.ProjectItem Item(object index)
		{
			if (index is int)
				return this.list[(int)index - 1];
			foreach (ProjectItem item in this.list)
				if (string.Equals(item.Name, (string)index, StringComparison.OrdinalIgnoreCase))
					return item;
			throw new ArgumentException("There is no item " + index + " in the project.");
		}

		public EnvDTE.ProjectItem AddFromFile(string FileName)
		{
			return this.project.AddFile(FileName, this);
		}

		internal void Add(ProjectItem item)
		{
			this.list.Add(item);
		}

		/// <summary>
		/// The filter folder of that name, made on first use.
		/// </summary>
		internal ProjectItems Filter(string name)
		{
			foreach (ProjectItem item in this.list)
				if (item.Path == null && item.Name == name)
					return (ProjectItems)item.ProjectItems;
			ProjectItem filter = new ProjectItem(this.project, this, name, null);
			this.list.Add(filter);
			return (ProjectItems)filter.ProjectItems;
		}
	}

	public partial class ProjectItem : EnvDTE.ProjectItem
	{
		private readonly Project project;
		private readonly string name;
		internal readonly string Path;
		private readonly ProjectItems children;
		private readonly object automation;

		internal ProjectItem(Project project, ProjectItems collection, string name, string path)
		{
			this.project = project;
			this.name = name;
			this.Path = path;
			this.children = new ProjectItems(project, this);
			if (project.Kind == Machine.VC)
				this.automation = new VCFile();
		}

		/// <summary>
		/// Setting Name throws NotImplementedException in this stub, whereas in EnvDTE setting an
		/// item's Name renames the item.
		/// </summary>
		public string Name { get { return this.name; } set { throw new NotImplementedException(); } }
		public EnvDTE.ProjectItems ProjectItems { get { return this.children; } }
		public object Object { get { return this.automation; } }

		/// <summary>
		/// The editor window of the file.
		/// </summary>
		public EnvDTE.Window Open(string ViewKind)
		{
			// ViewKind is ignored, so every call gives the same window for the file, whereas in
			// EnvDTE the view kind picks which view opens, such as the code or the designer view.
			return new Window((Dte)this.project.DTE, this.Path);
		}
	}

	/// <summary>
	/// The C++ project system's file object.
	/// </summary>
	public class VCFile
	{
		private int fileType;

		public int FileType { get { return this.fileType; } set { this.fileType = value; } }
	}

	public partial class Properties : EnvDTE.Properties
	{
		private readonly List<Property> list = new List<Property>();

		internal void Add(string name, Func<object> get, Action<object> set)
		{
			this.list.Add(new Property(name, get, set));
		}

		public int Count { get { return this.list.Count; } }

		/// <summary>
		/// By position (from 1) or by name.
		/// </summary>
		public EnvDTE.Property Item(object index)
		{
			if (index is int)
				return this.list[(int)index - 1];
			foreach (Property property in this.list)
				if (string.Equals(property.Name, (string)index, StringComparison.OrdinalIgnoreCase))
					return property;
			throw new ArgumentException("There is no property " + index + ".");
		}
	}

	public partial class Property : EnvDTE.Property
	{
		private readonly string name;
		private readonly Func<object> get;
		private readonly Action<object> set;

		internal Property(string name, Func<object> get, Action<object> set)
		{
			this.name = name;
			this.get = get;
			this.set = set;
		}

		public string Name { get { return this.name; } }

		public object Value
		{
			get { return this.get(); }
			set
			{
				if (this.set == null)
					throw new InvalidOperationException("The property " + this.name + " is read-only.");
				this.set(value);
			}
		}

		public void let_Value(object lppvReturn)
		{
			this.Value = lppvReturn;
		}
	}

	public partial class ConfigurationManager : EnvDTE.ConfigurationManager
	{
		private readonly Project project;
		private readonly List<Configuration> list = new List<Configuration>();

		internal ConfigurationManager(Project project)
		{
			this.project = project;
			// Every project gets exactly Debug and Release, with the platform fixed by project
			// kind, whatever configurations its file defines; in EnvDTE the configurations are the
			// ones the project holds.
			string platform = project.Kind == Machine.VC ? "Win32" : "Any CPU";
			this.list.Add(new Configuration(project, "Debug", platform));
			this.list.Add(new Configuration(project, "Release", platform));
		}

		internal Configuration Active
		{
			get { return (Configuration)this.Item(((EnvDTE.DTE)this.project.DTE).Solution.SolutionBuild.ActiveConfiguration.Name, string.Empty); }
		}

		public EnvDTE.Configuration ActiveConfiguration { get { return this.Active; } }

		/// <summary>
		/// Platform is ignored here, so a name gives the first configuration of that name on any
		/// platform; an int counts from 1, as EnvDTE collections do.
		/// </summary>
		public EnvDTE.Configuration Item(object index, string Platform)
		{
			if (index is int)
				return this.list[(int)index - 1];
			foreach (Configuration configuration in this.list)
				if (string.Equals(configuration.ConfigurationName, (string)index, StringComparison.OrdinalIgnoreCase))
					return configuration;
			throw new ArgumentException("There is no configuration " + index + ".");
		}
	}

	/// <summary>
	/// A configuration of the project; its properties live in the MSBuild property group whose
	/// condition names it.
	/// </summary>
	public partial class Configuration : EnvDTE.Configuration
	{
		private readonly Project project;
		private readonly string name;
		private readonly string platform;
		private readonly Properties properties;

		internal Configuration(Project project, string name, string platform)
		{
			this.project = project;
			this.name = name;
			this.platform = platform;
			this.properties = new Properties();
			this.properties.Add("OutputPath", () => this.Value("OutputPath"), value => this.SetValue("OutputPath", (string)value));
			this.properties.Add("RegisterForComInterop", () => string.Equals(this.Value("RegisterForComInterop"), "true", StringComparison.OrdinalIgnoreCase),
				value => this.SetValue("RegisterForComInterop", ((bool)value) ? "true" : "false"));
		}

		public string ConfigurationName { get { return this.name; } }
		public string PlatformName { get { return this.platform; } }
		public EnvDTE.Properties Properties { get { return this.project.IsMSBuild ? this.properties : null; } }

		private XmlElement Group(bool create)
		{
			foreach (XmlElement group in this.project.Document.GetElementsByTagName("PropertyGroup"))
				if (group.GetAttribute("Condition").IndexOf("'" + this.name + "|", StringComparison.OrdinalIgnoreCase) >= 0)
					return group;
			if (!create)
				return null;
			XmlElement added = this.project.Document.CreateElement("PropertyGroup", this.project.Document.DocumentElement.NamespaceURI);
			added.SetAttribute("Condition", " '$(Configuration)|$(Platform)' == '" + this.name + "|AnyCPU' ");
			this.project.Document.DocumentElement.AppendChild(added);
			return added;
		}

		internal string Value(string property)
		{
			XmlElement group = this.Group(false);
			XmlElement element = group == null ? null : this.project.Child(group, property, false);
			return element == null ? string.Empty : element.InnerText.Trim();
		}

		private void SetValue(string property, string value)
		{
			this.project.SetText(this.Group(true), property, value);
		}
	}

	/// <summary>
	/// The project object of C#, VB, J# and Oxygene projects: its references.
	/// </summary>
	public class LanguageProject
	{
		private readonly Project project;
		private readonly References references;

		internal LanguageProject(Project project)
		{
			this.project = project;
			this.references = new References(project);
		}

		public References References { get { return this.references; } }
	}

	/// <summary>
	/// The project's references: MSBuild Reference items, or the AssemblyReference elements of a
	/// .vcproj. Add writes the reference into the project file.
	/// </summary>
	public class References : IEnumerable
	{
		private readonly Project project;
		private readonly List<Reference> list = new List<Reference>();

		internal References(Project project)
		{
			this.project = project;
			foreach (XmlElement element in project.Document.GetElementsByTagName(project.IsMSBuild ? "Reference" : "AssemblyReference"))
				this.list.Add(new Reference(project, element));
		}

		public int Count { get { return this.list.Count; } }

		public IEnumerator GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		public Reference Add(string path)
		{
			XmlDocument document = this.project.Document;
			XmlElement element;
			if (this.project.IsMSBuild)
			{
				element = document.CreateElement("Reference", document.DocumentElement.NamespaceURI);
				element.SetAttribute("Include", System.IO.Path.GetFileNameWithoutExtension(path));
				this.project.Child(element, "HintPath", true).InnerText = path;
				XmlElement group = document.CreateElement("ItemGroup", document.DocumentElement.NamespaceURI);
				group.AppendChild(element);
				document.DocumentElement.AppendChild(group);
			}
			else
			{
				element = document.CreateElement("AssemblyReference");
				element.SetAttribute("RelativePath", path);
				element.SetAttribute("AssemblyName", System.IO.Path.GetFileNameWithoutExtension(path));
				this.project.Child(document.DocumentElement, "References", true).AppendChild(element);
			}
			this.project.Changed();
			Reference reference = new Reference(this.project, element);
			this.list.Add(reference);
			return reference;
		}
	}

	public class Reference
	{
		private readonly Project project;
		private readonly XmlElement element;

		internal Reference(Project project, XmlElement element)
		{
			this.project = project;
			this.element = element;
		}

		/// <summary>
		/// The assembly's simple name.
		/// </summary>
		public string Name
		{
			get
			{
				string name = this.element.HasAttribute("AssemblyName") ? this.element.GetAttribute("AssemblyName") : this.element.GetAttribute("Include").Split(',')[0].Trim();
				return name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
			}
		}

		public bool CopyLocal
		{
			// A reference without a Private element reads as false here, whereas in a Visual
			// Studio project such a reference is copied locally unless its assembly is in the
			// global assembly cache.
			get { return this.Flag("Private", "CopyLocal"); }
			set { this.SetFlag("Private", "CopyLocal", value); }
		}

		public bool SpecificVersion
		{
			get { return this.Flag("SpecificVersion", "SpecificVersion"); }
			set { this.SetFlag("SpecificVersion", "SpecificVersion", value); }
		}

		private bool Flag(string element, string attribute)
		{
			XmlElement child = this.project.IsMSBuild ? this.project.Child(this.element, element, false) : null;
			string text = this.project.IsMSBuild ? (child == null ? string.Empty : child.InnerText) : this.element.GetAttribute(attribute);
			return string.Equals(text.Trim(), "true", StringComparison.OrdinalIgnoreCase);
		}

		private void SetFlag(string element, string attribute, bool value)
		{
			if (this.project.IsMSBuild)
				this.project.Child(this.element, element, true).InnerText = value ? "True" : "False";
			else
				this.element.SetAttribute(attribute, value ? "true" : "false");
			this.project.Changed();
		}
	}
}

// Stand-in for Visual Studio: the C++ project system's late-bound project object over a .vcproj
// (VS 2005/2008) or .vcxproj (VS 2010) file: configurations with their primary output and linker
// settings, references, Save and Rebuild.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace VisualStudio
{
	/// <summary>
	/// Only Debug and Release exist in this stub, whatever the project file declares; the real
	/// project system lists the configurations the file holds.
	/// </summary>
	public class VCProject
	{
		private readonly Project project;
		private readonly VCConfigurations configurations;
		private readonly References references;

		internal VCProject(Project project)
		{
			this.project = project;
			this.configurations = new VCConfigurations(project);
			this.references = new References(project);
		}

		public VCConfigurations Configurations { get { return this.configurations; } }
		public References References { get { return this.references; } }
		public string ProjectDirectory { get { return this.project.Folder + Path.DirectorySeparatorChar; } }

		public void Save()
		{
			this.project.Save(this.project.FileName);
		}
	}

	public class VCConfigurations : IEnumerable
	{
		private readonly List<VCConfiguration> list = new List<VCConfiguration>();
		private readonly Project project;

		internal VCConfigurations(Project project)
		{
			this.project = project;
			this.list.Add(new VCConfiguration(project, "Debug"));
			this.list.Add(new VCConfiguration(project, "Release"));
		}

		public int Count { get { return this.list.Count; } }

		internal VCConfiguration Active
		{
			get { return this[((EnvDTE.DTE)this.project.DTE).Solution.SolutionBuild.ActiveConfiguration.Name]; }
		}

		/// <summary>
		/// By position (from 1) or by name, with or without the platform.
		/// </summary>
		public VCConfiguration this[object index]
		{
			get
			{
				if (index is int)
					return this.list[(int)index - 1];
				foreach (VCConfiguration configuration in this.list)
					if (string.Equals(configuration.Name, (string)index, StringComparison.OrdinalIgnoreCase) || string.Equals(configuration.ConfigurationName, (string)index, StringComparison.OrdinalIgnoreCase))
						return configuration;
				throw new ArgumentException("There is no configuration " + index + ".");
			}
		}

		public IEnumerator GetEnumerator()
		{
			return this.list.GetEnumerator();
		}
	}

	public class VCConfiguration
	{
		private readonly Project project;
		private readonly string name;
		private readonly VCTools tools;

		internal VCConfiguration(Project project, string name)
		{
			this.project = project;
			this.name = name;
			this.tools = new VCTools(this);
		}

		/// <summary>
		/// The platform is always Win32 in this stub, while the real Name carries the
		/// configuration's own platform.
		/// </summary>
		public string Name { get { return this.name + "|Win32"; } }
		public string ConfigurationName { get { return this.name; } }
		public VCTools Tools { get { return this.tools; } }
		internal Project Project { get { return this.project; } }

		/// <summary>
		/// The .vcproj Configuration element, or the .vcxproj's ItemDefinitionGroup of this
		/// configuration.
		/// </summary>
		internal XmlElement Element
		{
			get
			{
				string tag = this.project.IsMSBuild ? "ItemDefinitionGroup" : "Configuration";
				foreach (XmlElement element in this.project.Document.GetElementsByTagName(tag))
					if ((element.GetAttribute("Name") + element.GetAttribute("Condition")).IndexOf(this.name + "|", StringComparison.OrdinalIgnoreCase) >= 0)
						return element;
				throw new InvalidOperationException("The project has no " + this.name + " configuration.");
			}
		}

		/// <summary>
		/// The output folder and target name with the project system's macros expanded.
		/// </summary>
		public string PrimaryOutput
		{
			get
			{
				string outDir = this.project.IsMSBuild ? this.project.Text("OutDir") : this.Element.GetAttribute("OutputDirectory");
				if (outDir == string.Empty)
					outDir = "$(SolutionDir)$(Configuration)";
				string solution = ((EnvDTE.DTE)this.project.DTE).Solution.FullName;
				string solutionDir = (solution == string.Empty ? this.project.Folder : Path.GetDirectoryName(solution)) + "\\";
				outDir = outDir.Replace("$(SolutionDir)", solutionDir).Replace("$(ProjectDir)", this.project.Folder + "\\")
					.Replace("$(ConfigurationName)", this.name).Replace("$(Configuration)", this.name).Replace("$(ProjectName)", this.project.Name);
				// The file name is always the project name plus .dll in this stub; the real
				// PrimaryOutput follows the project's target name and extension settings.
				return Path.GetFullPath(Path.Combine(outDir.Replace('\\', Path.DirectorySeparatorChar), this.project.Name + ".dll"));
			}
		}

		public void Rebuild()
		{
			((Dte)this.project.DTE).Build(new Project[] {this.project});
		}
	}

	public class VCTools
	{
		private readonly VCConfiguration configuration;

		internal VCTools(VCConfiguration configuration)
		{
			this.configuration = configuration;
		}

		public object this[object index]
		{
			get
			{
				if ((string)index == "Linker")
					return new VCLinkerTool(this.configuration);
				throw new ArgumentException("There is no tool " + index + ".");
			}
		}
	}

	/// <summary>
	/// The linker's settings: the Tool element of a .vcproj, the Link element of a .vcxproj.
	/// </summary>
	public class VCLinkerTool
	{
		private readonly VCConfiguration configuration;

		internal VCLinkerTool(VCConfiguration configuration)
		{
			this.configuration = configuration;
		}

		public bool RegisterOutput
		{
			get { return this.Get("RegisterOutput"); }
			set { this.Set("RegisterOutput", value); }
		}

		public bool PerUserRedirection
		{
			get { return this.Get("PerUserRedirection"); }
			set { this.Set("PerUserRedirection", value); }
		}

		private XmlElement Tool
		{
			get
			{
				Project project = this.configuration.Project;
				if (project.IsMSBuild)
					return project.Child(this.configuration.Element, "Link", true);
				foreach (XmlNode node in this.configuration.Element.ChildNodes)
					if (node is XmlElement && ((XmlElement)node).GetAttribute("Name") == "VCLinkerTool")
						return (XmlElement)node;
				XmlElement tool = project.Document.CreateElement("Tool");
				tool.SetAttribute("Name", "VCLinkerTool");
				this.configuration.Element.AppendChild(tool);
				return tool;
			}
		}

		private bool Get(string setting)
		{
			XmlElement tool = this.Tool;
			string text = this.configuration.Project.IsMSBuild ? (this.configuration.Project.Child(tool, setting, false) == null ? string.Empty : this.configuration.Project.Child(tool, setting, false).InnerText) : tool.GetAttribute(setting);
			return string.Equals(text.Trim(), "true", StringComparison.OrdinalIgnoreCase);
		}

		private void Set(string setting, bool value)
		{
			XmlElement tool = this.Tool;
			if (this.configuration.Project.IsMSBuild)
				this.configuration.Project.Child(tool, setting, true).InnerText = value ? "true" : "false";
			else
				tool.SetAttribute(setting, value ? "true" : "false");
			this.configuration.Project.Changed();
		}
	}
}

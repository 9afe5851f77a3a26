// Stand-in for Visual Studio: a setup project (.vdproj) and its deployment automation
// (DeployPluginsLib80). The project's text is read into its sections; the Product, Folder and
// File plug-ins read and set their entries, and the text is written back when the project is
// saved. On load it detects what the project outputs depend on, as Visual Studio does: the
// primary output's references found beside it or at the project's reference paths, as
// assemblies, or as files where they are not assemblies, to be registered by self-registration
// (Register 4); Register 1 is vsdrfDoNotRegister.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using DeployPluginsLib80;

namespace VisualStudio
{
	/// <summary>
	/// A section of a .vdproj: "Name" { "Key" = "type:value" ... sections ... }.
	/// </summary>
	internal class Section
	{
		internal readonly string Name;
		internal readonly List<object> Children = new List<object>();

		internal Section(string name)
		{
			this.Name = name;
		}

		internal Section this[string name]
		{
			get
			{
				foreach (object child in this.Children)
					if (child is Section && ((Section)child).Name == name)
						return (Section)child;
				return null;
			}
		}

		internal IEnumerable<Section> Sections
		{
			get
			{
				foreach (object child in this.Children)
					if (child is Section)
						yield return (Section)child;
			}
		}

		/// <summary>
		/// The value without its type prefix and escapes, or null.
		/// </summary>
		internal string Get(string key)
		{
			foreach (object child in this.Children)
			{
				string[] pair = child as string[];
				if (pair != null && pair[0] == key)
				{
					string value = pair[1].Substring(pair[1].IndexOf(':') + 1);
					return value.Replace("\\\"", "\"").Replace("\\\\", "\\");
				}
			}
			return null;
		}

		internal bool Flag(string key)
		{
			return Get(key) == "TRUE";
		}

		internal void Set(string key, string type, string value)
		{
			string raw = type + ":" + value.Replace("\\", "\\\\").Replace("\"", "\\\"");
			foreach (object child in this.Children)
			{
				string[] pair = child as string[];
				if (pair != null && pair[0] == key)
				{
					pair[1] = raw;
					return;
				}
			}
			this.Children.Insert(0, new string[] {key, raw});
		}

		internal static Section Parse(string text)
		{
			Section root = new Section(string.Empty);
			Stack<Section> open = new Stack<Section>();
			open.Push(root);
			string pending = null;
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.Trim();
				if (line == "{")
				{
					Section section = new Section(pending);
					open.Peek().Children.Add(section);
					open.Push(section);
					pending = null;
				}
				else if (line == "}")
					open.Pop();
				else if (line.StartsWith("\"") && line.IndexOf("\" = \"", StringComparison.Ordinal) > 0)
				{
					int split = line.IndexOf("\" = \"", StringComparison.Ordinal);
					open.Peek().Children.Add(new string[] {line.Substring(1, split - 1), line.Substring(split + 5, line.Length - split - 6)});
				}
				else if (line.StartsWith("\""))
					pending = line.Trim('"');
			}
			return root;
		}

		internal void Write(StringBuilder text, int depth)
		{
			string indent = new string(' ', 4 * depth);
			foreach (object child in this.Children)
			{
				string[] pair = child as string[];
				if (pair != null)
					text.Append(indent).Append('"').Append(pair[0]).Append("\" = \"").Append(pair[1]).Append("\"\r\n");
				else
				{
					Section section = (Section)child;
					text.Append(indent).Append('"').Append(section.Name).Append("\"\r\n").Append(indent).Append("{\r\n");
					section.Write(text, depth + 1);
					text.Append(indent).Append("}\r\n");
				}
			}
		}
	}

	public class Deployable : IVsdDeployable, IVsdPlugInCollection
	{
		internal const string FileEntry = "{1FB2D0AE-D3B9-43D4-B9DD-F88EC61E35DE}";
		internal const string AssemblyEntry = "{9F6F8455-1EF1-4B85-886A-4223BCC8E7F7}";
		internal const string TargetFolderEntry = "{3C67513D-01DD-4637-8A68-80971EB9504F}";
		internal const string ProjectOutputEntry = "{5259A561-127C-4D43-A0A1-72F10C7B3BF8}";

		private readonly Project project;
		private readonly Section root;

		internal Deployable(Project project, List<Project> solution)
		{
			this.project = project;
			this.root = Section.Parse(File.ReadAllText(project.FileName));
			this.DetectDependencies(solution);
		}

		internal Section Deploy { get { return this.root["DeployProject"]["Deployable"]; } }
		internal void Changed() { this.project.Changed(); }

		public IVsdPlugInCollection PlugIns { get { return this; } }

		public object Item(object index)
		{
			switch ((string)index)
			{
				case "Product": return new ProductPlugIn(this);
				case "Folder": return new ItemsPlugIn(this, "Folder");
				case "File": return new ItemsPlugIn(this, "File");
			}
			// Only the Product, Folder and File plug-ins are served in this stub, and any other
			// name throws. Visual Studio's setup project also offers other plug-ins, such as
			// custom actions and project outputs.
			throw new ArgumentException("The setup project has no " + index + " plug-in here.");
		}

		internal void Save(string fileName)
		{
			StringBuilder text = new StringBuilder();
			this.root.Write(text, 0);
			File.WriteAllText(fileName, text.ToString());
		}

		private void DetectDependencies(List<Project> solution)
		{
			Section outputs = this.Deploy["ProjectOutput"];
			if (outputs == null)
				return;
			foreach (Section output in outputs.Sections)
				foreach (Project source in solution)
					if (string.Equals(source.Guid, output.Get("OutputProjectGuid"), StringComparison.OrdinalIgnoreCase) && File.Exists(source.PrimaryOutput))
						foreach (AssemblyName reference in Assembly.Load(File.ReadAllBytes(source.PrimaryOutput)).GetReferencedAssemblies())
						{
							string file = source.FindReference(reference.Name + ".dll");
							if (file != null)
								this.AddDependency(file, output.Get("Folder"));
						}
		}

		private void AddDependency(string file, string folder)
		{
			foreach (Section listed in this.Deploy["File"].Sections)
				if (string.Equals(listed.Get("SourcePath"), file, StringComparison.OrdinalIgnoreCase))
					return;
			bool assembly = true;
			try { AssemblyName.GetAssemblyName(file); }
			catch (BadImageFormatException) { assembly = false; }
			Section entry = new Section((assembly ? AssemblyEntry : FileEntry) + ":_" + Guid.NewGuid().ToString("N").ToUpperInvariant());
			entry.Set("IsDependency", "11", "TRUE");
			entry.Set("Exclude", "11", "FALSE");
			entry.Set("Register", "3", "4");
			entry.Set("Folder", "8", folder);
			entry.Set("TargetName", "8", Path.GetFileName(file));
			entry.Set("SourcePath", "8", file);
			this.Deploy["File"].Children.Add(entry);
		}

		/// <summary>
		/// What the user sees of the setup project: its product, target folder and files.
		/// </summary>
		public string Report()
		{
			StringBuilder text = new StringBuilder("Setup project " + this.project.FileName + "\n");
			foreach (object child in this.Deploy["Product"].Children)
				if (child is string[])
					text.Append("  Product ").Append(((string[])child)[0]).Append(": ").Append(this.Deploy["Product"].Get(((string[])child)[0])).Append('\n');
			foreach (Section folder in this.Deploy["Folder"].Sections)
				text.Append("  Folder ").Append(folder.Get("Property")).Append(": ").Append(folder.Get("DefaultLocation")).Append('\n');
			foreach (Section file in this.Deploy["File"].Sections)
				text.Append("  File ").Append(file.Get("SourcePath")).Append(file.Flag("IsDependency") ? " (dependency)" : string.Empty)
					.Append(file.Flag("Exclude") ? " (excluded)" : string.Empty).Append('\n');
			return text.ToString();
		}
	}

	public class ProductPlugIn : IVsdProductPlugIn
	{
		private readonly Deployable deployable;

		internal ProductPlugIn(Deployable deployable)
		{
			this.deployable = deployable;
		}

		private string Get(string key) { return this.deployable.Deploy["Product"].Get(key); }
		private void Set(string key, string value) { this.deployable.Deploy["Product"].Set(key, "8", value); this.deployable.Changed(); }
		private void Set(string key, bool value) { this.deployable.Deploy["Product"].Set(key, "11", value ? "TRUE" : "FALSE"); this.deployable.Changed(); }

		public string Author { get { return Get("Author"); } set { Set("Author", value); } }
		public string Description { get { return Get("Description"); } set { Set("Description", value); } }
		public bool DetectNewerInstalledVersion { get { return Get("DetectNewerInstalledVersion") == "TRUE"; } set { Set("DetectNewerInstalledVersion", value); } }
		public bool InstallAllUsers { get { return Get("InstallAllUsers") == "TRUE"; } set { Set("InstallAllUsers", value); } }
		public string Manufacturer { get { return Get("Manufacturer"); } set { Set("Manufacturer", value); } }
		public string PostBuildEvent { get { return Get("PostBuildEvent"); } set { Set("PostBuildEvent", value); } }
		public string ProductCode { get { return Get("ProductCode"); } set { Set("ProductCode", value); } }
		public string ProductName { get { return Get("ProductName"); } set { Set("ProductName", value); } }
		public bool RemovePreviousVersions { get { return Get("RemovePreviousVersions") == "TRUE"; } set { Set("RemovePreviousVersions", value); } }
		public string Title { get { return Get("Title"); } set { Set("Title", value); } }
		public string UpgradeCode { get { return Get("UpgradeCode"); } set { Set("UpgradeCode", value); } }
	}

	/// <summary>
	/// The Folder or File plug-in: the entries of its section.
	/// </summary>
	public class ItemsPlugIn : IVsdFolderPlugIn, IVsdFilePlugIn, IVsdCollection
	{
		private readonly Deployable deployable;
		private readonly string section;

		internal ItemsPlugIn(Deployable deployable, string section)
		{
			this.deployable = deployable;
			this.section = section;
		}

		public IVsdCollection Items { get { return this; } }

		public IEnumerator GetEnumerator()
		{
			List<object> items = new List<object>();
			foreach (Section entry in this.deployable.Deploy[this.section].Sections)
				items.Add(entry.Name.StartsWith(Deployable.TargetFolderEntry) ? new TargetFolder(this.deployable, entry)
					: entry.Name.StartsWith(Deployable.AssemblyEntry) ? (object)new DeployedAssembly(this.deployable, entry)
					: this.section == "Folder" ? (object)new DeployedFolder(entry) : new DeployedFile(this.deployable, entry));
			return items.GetEnumerator();
		}

		public void RemoveObject(object item)
		{
			this.deployable.Deploy[this.section].Children.Remove(((DeployedFile)item).Entry);
			this.deployable.Changed();
		}
	}

	public class DeployedFolder : VsdFolder
	{
		internal readonly Section Entry;

		internal DeployedFolder(Section entry)
		{
			this.Entry = entry;
		}
	}

	public class TargetFolder : DeployedFolder, IVsdTargetFolder
	{
		private readonly Deployable deployable;

		internal TargetFolder(Deployable deployable, Section entry) : base(entry)
		{
			this.deployable = deployable;
		}

		public string DefaultLocation
		{
			get { return this.Entry.Get("DefaultLocation"); }
			set { this.Entry.Set("DefaultLocation", "8", value); this.deployable.Changed(); }
		}
	}

	public class DeployedFile : VsdFile
	{
		protected readonly Deployable Deployable;
		internal readonly Section Entry;

		internal DeployedFile(Deployable deployable, Section entry)
		{
			this.Deployable = deployable;
			this.Entry = entry;
		}

		public string SourcePath
		{
			get { return this.Entry.Get("SourcePath"); }
			set { this.Entry.Set("SourcePath", "8", value); this.Deployable.Changed(); }
		}

		public bool IsDependency { get { return this.Entry.Flag("IsDependency"); } }

		public bool Exclude
		{
			get { return this.Entry.Flag("Exclude"); }
			set { this.Entry.Set("Exclude", "11", value ? "TRUE" : "FALSE"); this.Deployable.Changed(); }
		}

		public vsdRegisterFile Register
		{
			get { return (vsdRegisterFile)int.Parse(this.Entry.Get("Register") ?? "1"); }
			set { this.Entry.Set("Register", "3", ((int)value).ToString()); this.Deployable.Changed(); }
		}
	}

	public class DeployedAssembly : DeployedFile, VsdAssembly
	{
		internal DeployedAssembly(Deployable deployable, Section entry) : base(deployable, entry)
		{
		}
	}
}

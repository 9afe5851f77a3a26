// Stand-in for Visual Studio: the open solution, kept in a .sln file of the version's format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace VisualStudio
{
	public partial class Solution : EnvDTE.Solution
	{
		private readonly Dte dte;
		private readonly List<Project> projects = new List<Project>();
		private readonly Projects collection;
		internal readonly SolutionBuild Build;
		private string fileName = string.Empty;

		internal Solution(Dte dte)
		{
			this.dte = dte;
			this.collection = new Projects(this.projects);
			this.Build = new SolutionBuild(dte);
		}

		internal IList<Project> All { get { return this.projects; } }
		public string FullName { get { return this.fileName; } }
		public string FileName { get { return this.fileName; } }
		public EnvDTE.Projects Projects { get { return this.collection; } }
		public EnvDTE.SolutionBuild SolutionBuild { get { return this.Build; } }

		/// <summary>
		/// Unlike Visual Studio, this Create only closes the open solution (without saving) and
		/// records the new path; it writes no file, so the .sln exists only after SaveAs or
		/// SaveAll.
		/// </summary>
		public void Create(string Destination, string Name)
		{
			this.Close(false);
			this.fileName = Path.Combine(Path.GetFullPath(Destination), Name + ".sln");
		}

		public void Close(bool SaveFirst)
		{
			if (SaveFirst)
				this.SaveAll();
			this.projects.Clear();
			this.dte.Selection.Clear();
			this.fileName = string.Empty;
		}

		public void Open(string FileName)
		{
			this.Close(false);
			FileName = Path.GetFullPath(FileName);
			// Only the project path is taken from each Project line; the Global section, names,
			// kinds and GUIDs in the file are ignored, whereas Visual Studio reads them.
			Regex project = new Regex("^Project\\(\"\\{[^}]+\\}\"\\)\\s*=\\s*\"[^\"]*\",\\s*\"([^\"]*)\"");
			foreach (string line in File.ReadAllLines(FileName))
			{
				Match match = project.Match(line);
				if (match.Success)
					this.projects.Add(new Project(this.dte, Path.Combine(Path.GetDirectoryName(FileName), match.Groups[1].Value.Replace('\\', Path.DirectorySeparatorChar))));
			}
			this.fileName = FileName;
		}

		/// <summary>
		/// Exclusive closes the open solution first, as Visual Studio does.
		/// </summary>
		public EnvDTE.Project AddFromFile(string FileName, bool Exclusive)
		{
			if (Exclusive)
				this.Close(false);
			Project project = new Project(this.dte, FileName);
			this.projects.Add(project);
			return project;
		}

		/// <summary>
		/// Visual Studio saves a changed project before it unloads it.
		/// </summary>
		public void Remove(EnvDTE.Project proj)
		{
			((Project)proj).SaveIfChanged();
			this.projects.Remove((Project)proj);
			this.dte.Selection.Remove((Project)proj);
		}

		public void SaveAs(string FileName)
		{
			this.fileName = Path.GetFullPath(FileName);
			// Any version other than 8.0 or 9.0 is written as format 11.00 and year 2010, whereas
			// later Visual Studio versions write their own format numbers.
			string format = this.dte.Version == "8.0" ? "9.00" : this.dte.Version == "9.0" ? "10.00" : "11.00";
			string year = this.dte.Version == "8.0" ? "2005" : this.dte.Version == "9.0" ? "2008" : "2010";
			StringBuilder text = new StringBuilder();
			text.AppendLine("Microsoft Visual Studio Solution File, Format Version " + format);
			text.AppendLine("# Visual Studio " + year);
			foreach (Project project in this.projects)
			{
				text.AppendLine("Project(\"" + project.Kind + "\") = \"" + project.Name + "\", \"" + this.Relative(project.FileName) + "\", \"" + project.Guid + "\"");
				text.AppendLine("EndProject");
			}
			// The Global section is always written empty, whereas Visual Studio writes the
			// solution's configurations and platforms there.
			text.AppendLine("Global");
			text.AppendLine("EndGlobal");
			File.WriteAllText(this.fileName, text.ToString());
		}

		/// <summary>
		/// The path of a file relative to the solution's folder, with Windows separators.
		/// </summary>
		internal string Relative(string path)
		{
			if (this.fileName == string.Empty)
				return path;
			string folder = Path.GetDirectoryName(this.fileName) + Path.DirectorySeparatorChar;
			if (path.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
				path = path.Substring(folder.Length);
			return path.Replace(Path.DirectorySeparatorChar, '\\');
		}

		internal void SaveAll()
		{
			foreach (Project project in this.projects)
				project.SaveIfChanged();
			if (this.fileName != string.Empty)
				this.SaveAs(this.fileName);
		}
	}

	public partial class Projects : EnvDTE.Projects
	{
		private readonly List<Project> projects;

		internal Projects(List<Project> projects)
		{
			this.projects = projects;
		}

		public int Count { get { return this.projects.Count; } }

		/// <summary>
		/// By position (from 1) or by name.
		/// </summary>
		public EnvDTE.Project Item(object index)
		{
			if (index is int)
				return this.projects[(int)index - 1];
			foreach (Project project in this.projects)
				if (string.Equals(project.Name, (string)index, StringComparison.OrdinalIgnoreCase) || string.Equals(project.UniqueName, (string)index, StringComparison.OrdinalIgnoreCase))
					return project;
			throw new ArgumentException("There is no project " + index + " in the solution.");
		}

		public IEnumerator GetEnumerator()
		{
			return this.projects.GetEnumerator();
		}
	}
}

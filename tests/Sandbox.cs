extern alias PelteLorExe;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
	/// <summary>
	/// A machine of the tests' own: Mono keeps the local machine's registry under
	/// MONO_REGISTRY_PATH (set here, before anything reads the registry) and the current user's
	/// under $HOME (set by tests.runsettings). Each test starts from empty stores.
	/// </summary>
	public abstract class Sandbox
	{
		static readonly string machineStore = Path.Combine(Path.GetTempPath(), "security-tests-registry");
		static readonly string folders = Path.Combine(Path.GetTempPath(), "security-tests");

		/// <summary>
		/// A test's folders stay until the next run: an assembly loaded from one (as the installer
		/// loads the product's) stays loaded for the run, and later loads of the same assembly
		/// get that one.
		/// </summary>
		static Sandbox()
		{
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", machineStore);
			if (Directory.Exists(folders))
				Directory.Delete(folders, true);
		}

		protected readonly string Root;

		protected Sandbox()
		{
			ClearKeys(Registry.LocalMachine);
			ClearKeys(Registry.CurrentUser);
			ClearKeys(Registry.ClassesRoot);
			Root = Path.Combine(folders, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Root);
		}

		static void ClearKeys(RegistryKey hive)
		{
			foreach (string name in hive.GetSubKeyNames())
				hive.DeleteSubKeyTree(name);
		}

		protected static string TestBin
		{
			get { return Path.GetDirectoryName(new Uri(typeof(Sandbox).Assembly.CodeBase).LocalPath); }
		}

		/// <summary>
		/// A product folder as the installer leaves it: Bin holds the built Visual Studio assembly
		/// with what it needs, Sources\ADXIE the listed sources.
		/// </summary>
		protected string MakeProductFolder(IEnumerable<string> sources)
		{
			string product = Path.Combine(Root, "Product");
			string bin = Path.Combine(product, "Bin");
			Directory.CreateDirectory(bin);
			foreach (string file in Directory.GetFiles(TestBin))
				if (!Path.GetFileName(file).StartsWith("xunit") && !Path.GetFileName(file).StartsWith("Security.Tests")
					&& (file.EndsWith(".dll") || file.EndsWith(".so") || file.EndsWith(".dll.config")))
					File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
			CopyFolder(Path.Combine(TestBin, "Product"), product);
			foreach (string source in sources)
			{
				string file = Path.Combine(Path.Combine(product, "Sources/ADXIE"), source.Replace('\\', '/'));
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, "// " + source);
			}
			return product;
		}

		/// <summary>
		/// Visual Studio of this version set up on the machine, and the product installed for it
		/// by the installer's helper.
		/// </summary>
		protected string InstallFor(params string[] versions)
		{
			foreach (string version in versions)
				VisualStudio.Machine.Setup(version, Path.Combine(Root, "VS" + version));
			string product = MakeProductFolder(ProductSources);
			Assert.Equal(0, RunPelteLor("Install", product, Flag(versions, "8.0"), Flag(versions, "9.0"), Flag(versions, "10.0")));
			return product;
		}

		static string Flag(string[] versions, string version)
		{
			return Array.IndexOf(versions, version) >= 0 ? "1" : "0";
		}

		/// <summary>
		/// The product installed for Visual Studio 2008, and a C# bar project "MyBar" that its
		/// wizard made in Root (with MyBar.sln beside it); returns the project's folder.
		/// </summary>
		protected string NewBarProject()
		{
			InstallFor("9.0");
			using (VisualStudio.Shell shell = new VisualStudio.Shell("9.0"))
				Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, Wizards.NewProject(shell, Root, "ADXIEBar", "MyBar", "CSharp", "Finish"));
			return Path.Combine(Root, "MyBar");
		}

		protected static string[] ProductSources
		{
			get { return (string[])typeof(PelteLorExe::PelteLor.MainClass).Assembly.GetType("PelteLor.InstallWorkflow").GetField("obdelixSourceFiles").GetValue(null); }
		}

		static void CopyFolder(string from, string to)
		{
			foreach (string folder in Directory.GetDirectories(from))
				CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
		}

		protected static int RunPelteLor(params string[] args)
		{
			MethodInfo main = typeof(PelteLorExe::PelteLor.MainClass).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
			return (int)main.Invoke(null, new object[] { args });
		}
	}

	/// <summary>
	/// The user at the screen: answers each dialog that opens while an action runs.
	/// </summary>
	public static class User
	{
		/// <summary>
		/// Runs action; each form that shows meanwhile goes to answer, once each time it shows.
		/// Returns the forms shown.
		/// </summary>
		public static List<Form> Answering(Action action, Action<Form> answer)
		{
			List<Form> shown = new List<Form>();
			List<Form> seen = new List<Form>();
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
					if (form.Visible && !seen.Contains(form))
					{
						seen.Add(form);
						shown.Add(form);
						Form current = form;
						EventHandler hidden = null;
						hidden = delegate
						{
							if (!current.Visible)
							{
								seen.Remove(current);
								current.VisibleChanged -= hidden;
							}
						};
						form.VisibleChanged += hidden;
						// Posted, not run in the tick: Mono's timer does not tick again while its
						// handler runs, and an answer may open a further dialog.
						form.BeginInvoke((MethodInvoker)delegate { answer(current); });
					}
			};
			timer.Start();
			try { action(); }
			finally { timer.Dispose(); }
			return shown;
		}

		static IEnumerable<Form> Cast(this FormCollection forms)
		{
			foreach (Form form in forms)
				yield return form;
		}

		/// <summary>
		/// Clicks the button with this text, as a user would.
		/// </summary>
		public static void Click(Control parent, string text)
		{
			Button button = Find<Button>(parent, text);
			Assert.True(button != null, "no button '" + text + "' on " + parent.Text);
			button.PerformClick();
		}

		/// <summary>
		/// The control of that name on the form, as the form's designer named it.
		/// </summary>
		public static Control Named(Control parent, string name)
		{
			Control[] found = parent.Controls.Find(name, true);
			Assert.True(found.Length == 1, "no control " + name + " on " + parent.Text);
			return found[0];
		}

		/// <summary>
		/// In a file dialog: types the path as the file name and presses its button.
		/// </summary>
		public static void ChooseFile(Form dialog, string path, string button)
		{
			foreach (ComboBox box in All<ComboBox>(dialog))
				if (box.DropDownStyle == ComboBoxStyle.DropDown)
					box.Text = path;
			Click(dialog, button);
		}

		static IEnumerable<T> All<T>(Control parent) where T : Control
		{
			foreach (Control control in parent.Controls)
			{
				if (control is T)
					yield return (T)control;
				foreach (T inner in All<T>(control))
					yield return inner;
			}
		}

		public static T Find<T>(Control parent, string text) where T : Control
		{
			foreach (Control control in parent.Controls)
			{
				if (control is T && control.Text.Replace("&", "") == text)
					return (T)control;
				T inner = Find<T>(control, text);
				if (inner != null)
					return inner;
			}
			return null;
		}

		/// <summary>
		/// The text a message box shows.
		/// </summary>
		public static string MessageOf(Form box)
		{
			FieldInfo field = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return field == null ? box.Text : (string)field.GetValue(box);
		}
	}
}

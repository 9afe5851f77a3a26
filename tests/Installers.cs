/*
 * Builds Windows Installer databases for the tests and tells whether a file is signed. Build
 * writes a small payload file, a WiX source with the fixed product code and component ID, and two
 * tab-separated .idt tables describing a WelcomeDlg dialog. It then runs wixl to make the .msi and
 * msibuild to import the tables into it. Run works in the given folder and fails the test with the
 * tool's error output on a non-zero exit. Signed asks osslsigncode to extract a signature.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Security.Tests
{
	/// <summary>
	/// Windows Installer databases, built as a setup project would build them: with msitools'
	/// wixl, and the dialogs' tables imported with msibuild.
	/// </summary>
	public static class Installers
	{
		/// <summary>
		/// Fixed values, so every installer built here shares them whatever its version or
		/// language.
		/// </summary>
		public const string ProductCode = "{11111111-2222-3333-4444-555555555555}";
		public const string ComponentId = "{11111111-2222-3333-4444-555555555557}";

		/// <summary>
		/// An installer of the file (a file of the folder's) whose welcome dialog has a Next button
		/// and, with cancel, a Cancel button labelled "Stop Setup".
		/// </summary>
		public static string Build(string folder, string name, string version, string language, string file = "MyBar.dll", bool cancel = true)
		{
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, file), "the add-on");
			File.WriteAllText(Path.Combine(folder, name + ".wxs"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n"
				+ "<Wix xmlns=\"http://schemas.microsoft.com/wix/2006/wi\">\n"
				+ "  <Product Id=\"" + ProductCode + "\" Name=\"My Bar\" Language=\"" + language + "\" Version=\"" + version + "\" Manufacturer=\"The Company\" UpgradeCode=\"{11111111-2222-3333-4444-555555555556}\">\n"
				+ "    <Package InstallerVersion=\"200\" Compressed=\"yes\" />\n"
				+ "    <Media Id=\"1\" Cabinet=\"bar.cab\" EmbedCab=\"yes\" />\n"
				+ "    <Directory Id=\"TARGETDIR\" Name=\"SourceDir\"><Directory Id=\"ProgramFilesFolder\"><Directory Id=\"INSTALLDIR\" Name=\"My Bar\">\n"
				+ "      <Component Id=\"MainAssembly\" Guid=\"" + ComponentId + "\"><File Id=\"MyBarDll\" Name=\"" + file + "\" Source=\"" + file + "\" KeyPath=\"yes\" /></Component>\n"
				+ "    </Directory></Directory></Directory>\n"
				+ "    <Feature Id=\"Main\" Level=\"1\"><ComponentRef Id=\"MainAssembly\" /></Feature>\n"
				+ "  </Product>\n</Wix>\n");
			// In an .idt file the first row names the columns, the second gives their types and
			// the third gives the table name and its key columns; the data rows follow.
			File.WriteAllText(Path.Combine(folder, "Dialog.idt"), "Dialog\tHCentering\tVCentering\tWidth\tHeight\tAttributes\tTitle\tControl_First\tControl_Default\tControl_Cancel\r\n"
				+ "s72\ti2\ti2\ti2\ti2\tI4\tL128\ts50\tS50\tS50\r\nDialog\tDialog\r\nWelcomeDlg\t50\t50\t370\t270\t3\t[ProductName]\tNextButton\tNextButton\tCancelButton\r\n");
			// Control_Next chains Next to Cancel and back to Next; with cancel false only the Next
			// row is written.
			File.WriteAllText(Path.Combine(folder, "Control.idt"), "Dialog_\tControl\tType\tX\tY\tWidth\tHeight\tAttributes\tProperty\tText\tControl_Next\tHelp\r\n"
				+ "s72\ts50\ts20\ti2\ti2\ti2\ti2\tI4\tS72\tL0\tS50\tL50\r\nControl\tDialog_\tControl\r\n"
				+ "WelcomeDlg\tNextButton\tPushButton\t240\t243\t56\t17\t3\t\t&Next >\tCancelButton\t\r\n"
				+ (cancel ? "WelcomeDlg\tCancelButton\tPushButton\t300\t243\t56\t17\t3\t\t{\\Font}&Stop Setup\tNextButton\t\r\n" : ""));
			string msi = Path.Combine(folder, name + ".msi");
			// The .wxs name and the File Source are relative, which works because Run sets the
			// working directory to the folder.
			Run(folder, "wixl", "-o \"" + msi + "\" \"" + name + ".wxs\"");
			// The import runs after wixl, because it adds the dialog tables to the database wixl
			// has just written.
			Run(folder, "msibuild", "\"" + msi + "\" -i Dialog.idt Control.idt");
			return msi;
		}

		static void Run(string folder, string tool, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo(tool, arguments);
			info.WorkingDirectory = folder;
			info.UseShellExecute = false;
			info.RedirectStandardError = true;
			using (Process process = Process.Start(info))
			{
				// The error stream is read to its end before WaitForExit, so a full pipe cannot
				// block the child while the test waits on it.
				string errors = process.StandardError.ReadToEnd();
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, tool + ": " + errors);
			}
		}

		/// <summary>
		/// Whether the file carries an Authenticode signature.
		/// </summary>
		public static bool Signed(string file)
		{
			ProcessStartInfo info = new ProcessStartInfo("osslsigncode", "extract-signature -in \"" + file + "\" -out \"" + file + ".p7\"");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			using (Process process = Process.Start(info))
			{
				// Both redirected streams are drained so the child is not blocked writing to
				// either of them.
				process.StandardOutput.ReadToEnd();
				process.StandardError.ReadToEnd();
				process.WaitForExit();
				// Success needs both a zero exit and the extracted file; the .p7 is left beside
				// the checked file.
				return process.ExitCode == 0 && File.Exists(file + ".p7");
			}
		}
	}
}

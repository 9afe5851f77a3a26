// Stand-in for the tools that Publish extracts and runs: ildasm.exe, ilasm.exe and signtool.exe,
// and for the SDK's sn.exe, which the new-project wizard runs. One program, copied under each
// tool's name, does what the tool of its name does by handing on to the machine's own: Mono's
// monodis, ilasm and sn, and osslsigncode.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

class Program
{
	static int Main(string[] args)
	{
		string name = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location).ToLowerInvariant();
		switch (name)
		{
			case "ildasm":
				return Ildasm(args);
			case "ilasm":
			case "sn":
				return Run(name, args);
			case "signtool":
				return Signtool(args);
		}
		Console.Error.WriteLine("Run this program as ildasm.exe, ilasm.exe, signtool.exe or sn.exe.");
		return 2;
	}

	/// <summary>
	/// ildasm &lt;assembly&gt; /output:&lt;file.il&gt;: the IL, and each managed resource in a file of its
	/// name beside it.
	/// </summary>
	static int Ildasm(string[] args)
	{
		string input = null, output = null;
		foreach (string arg in args)
		{
			if (arg.StartsWith("/output:", StringComparison.OrdinalIgnoreCase))
				output = arg.Substring(8);
			else if (!arg.StartsWith("/"))
				input = arg;
		}
		if (input == null || output == null)
		{
			Console.Error.WriteLine("usage: ildasm <assembly> /output:<file.il>");
			return 2;
		}
		return Run("monodis", new string[] {"--output=" + output, input});
	}

	/// <summary>
	/// signtool sign /f &lt;pfx&gt; [/p &lt;password&gt;] &lt;file&gt;: the file is signed in place.
	/// </summary>
	static int Signtool(string[] args)
	{
		string certificate = null, password = null, file = null;
		for (int i = 1; i < args.Length; i++)
		{
			if (args[i].Equals("/f", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
				certificate = args[++i];
			else if (args[i].Equals("/p", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
				password = args[++i];
			else
				file = args[i];
		}
		if (args.Length == 0 || !args[0].Equals("sign", StringComparison.OrdinalIgnoreCase) || certificate == null || file == null)
		{
			Console.Error.WriteLine("usage: signtool sign /f <pfx> [/p <password>] <file>");
			return 2;
		}
		string signed = file + ".signed";
		List<string> sign = new List<string>(new string[] {"sign", "-pkcs12", certificate, "-in", file, "-out", signed});
		if (password != null)
			sign.InsertRange(3, new string[] {"-pass", password});
		int result = Run("osslsigncode", sign.ToArray());
		if (result == 0)
		{
			File.Delete(file);
			File.Move(signed, file);
		}
		return result;
	}

	static int Run(string tool, string[] args)
	{
		ProcessStartInfo start = new ProcessStartInfo(tool);
		start.UseShellExecute = false;
		start.RedirectStandardError = true;
		foreach (string arg in args)
			start.Arguments += (start.Arguments.Length > 0 ? " " : string.Empty) + "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		using (Process process = Process.Start(start))
		{
			string errors = process.StandardError.ReadToEnd();
			process.WaitForExit();
			Console.Error.Write(errors);
			return process.ExitCode;
		}
	}
}

// Stand-in for extract.exe, the outside tool that decrypts the installer's payload. The payload is
// hidden from readers, so this stand-in decodes nothing: it writes its input file to its output
// file (the two may be the same path).
using System;
using System.IO;

class Program
{
	static int Main(string[] args)
	{
		if(args.Length != 2)
		{
			Console.Error.WriteLine("usage: extract <input> <output>");
			return 2;
		}
		try
		{
			File.WriteAllBytes(args[1], File.ReadAllBytes(args[0]));
		}
		catch(Exception ex)
		{
			Console.Error.WriteLine(ex.Message);
			return 1;
		}
		return 0;
	}
}

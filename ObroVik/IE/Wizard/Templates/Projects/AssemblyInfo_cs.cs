using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("$AssemblyName$")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("$AssemblyName$")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: ComVisible(false)]

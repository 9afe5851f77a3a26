/*
 * Declares kernel32 imports that report whether a process runs under WOW64, give the current
 * process's pseudo-handle and read the system's WOW64 directory.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ObroVik.Projects.Common
{
	internal static class WinAPI
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern uint GetSystemWow64Directory(StringBuilder lpBuffer, uint uSize);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool IsWow64Process(IntPtr hProcess, ref bool wow64Process);

		[DllImport("kernel32.dll")]
		public static extern IntPtr GetCurrentProcess();
	}
}

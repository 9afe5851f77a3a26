using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ObroVik.IE.Wizard
{
	/// <summary>
	/// Windows Installer return codes (the Win32 error codes that msi.dll returns).
	/// </summary>
	internal enum MsiError : uint
	{
		NoError = 0
	}

	/// <summary>
	/// The szPersist values of MsiOpenDatabase (MSIDBOPEN_*).
	/// </summary>
	internal enum MsiDbPersistMode
	{
		ReadOnly = 0
	}

	/// <summary>
	/// The VT_ codes that summary information properties report.
	/// </summary>
	internal enum VariantType : uint
	{
		Empty = 0,
		I2 = 2,
		LPStr = 30
	}

	/// <summary>
	/// Summary information property ids (PID_CODEPAGE).
	/// </summary>
	internal enum MsiCodePage : uint
	{
		Codepage = 1
	}

	/// <summary>
	/// Columns of the Property table.
	/// </summary>
	internal enum MsiPropertyType : uint
	{
		Name = 1,
		Value = 2
	}

	/// <summary>
	/// Columns of the Control table.
	/// </summary>
	internal enum MsiControlType : uint
	{
		Text = 10
	}

	/// <summary>
	/// Columns of the Component table.
	/// </summary>
	internal enum MsiComponentInfo : uint
	{
		Component = 1,
		ComponentId = 2
	}

	/// <summary>
	/// The msi.dll functions that read an installer database.
	/// </summary>
	internal static class MsiInterop
	{
		private const string MsiDll = "msi.dll";

		[DllImport(MsiDll, EntryPoint = "MsiOpenDatabaseW", CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern MsiError MsiOpenDatabase(string szDatabasePath, IntPtr szPersist, out IntPtr phDatabase);

		/// <summary>
		/// The persist mode goes to msi.dll as the predefined pointer value it stands for.
		/// </summary>
		public static MsiError MsiOpenDatabase(string databasePath, MsiDbPersistMode persist, out IntPtr database)
		{
			return MsiOpenDatabase(databasePath, new IntPtr((int)persist), out database);
		}

		[DllImport(MsiDll, EntryPoint = "MsiGetSummaryInformationW", CharSet = CharSet.Unicode, ExactSpelling = true)]
		public static extern MsiError MsiGetSummaryInformation(IntPtr hDatabase, string szDatabasePath, uint uiUpdateCount, out IntPtr phSummaryInfo);

		[DllImport(MsiDll, EntryPoint = "MsiSummaryInfoGetPropertyW", CharSet = CharSet.Unicode, ExactSpelling = true)]
		public static extern MsiError MsiSummaryInfoGetProperty(IntPtr hSummaryInfo, uint uiProperty, out VariantType puiDataType, out int piValue, out System.Runtime.InteropServices.ComTypes.FILETIME pftValue, StringBuilder szValueBuf, ref int pcchValueBuf);

		[DllImport(MsiDll, EntryPoint = "MsiDatabaseOpenViewW", CharSet = CharSet.Unicode, ExactSpelling = true)]
		public static extern MsiError MsiDatabaseOpenView(IntPtr hDatabase, string szQuery, out IntPtr phView);

		[DllImport(MsiDll, ExactSpelling = true)]
		public static extern MsiError MsiViewExecute(IntPtr hView, IntPtr hRecord);

		[DllImport(MsiDll, ExactSpelling = true)]
		public static extern MsiError MsiViewFetch(IntPtr hView, ref IntPtr phRecord);

		[DllImport(MsiDll, ExactSpelling = true)]
		public static extern MsiError MsiViewClose(IntPtr hView);

		[DllImport(MsiDll, EntryPoint = "MsiRecordGetStringW", CharSet = CharSet.Unicode, ExactSpelling = true)]
		public static extern MsiError MsiRecordGetString(IntPtr hRecord, uint iField, StringBuilder szValueBuf, ref uint pcchValueBuf);

		[DllImport(MsiDll, ExactSpelling = true)]
		public static extern int MsiRecordGetInteger(IntPtr hRecord, uint iField);

		[DllImport(MsiDll, ExactSpelling = true)]
		public static extern MsiError MsiCloseHandle(IntPtr hAny);
	}
}

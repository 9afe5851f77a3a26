/*
 * Holds the fixed strings, numbers and GUIDs that the installer shares with the rest of the
 * program: registry key paths, GUID strings in braced and unbraced forms, format templates for
 * per-host registry keys, parallel tables of host application names, and command IDs. Everything
 * is either const or static readonly, so nothing here changes at run time. Main in PelteLor reads
 * the product name and the installed-products keys to write and prune registry entries. Several
 * values must stay textually consistent with one another, and the notes below say which.
 */
using System;
using System.Runtime.InteropServices;

namespace ObroVik.Projects.Common
{
	/// <summary>
	/// Contains definitions for the following {Product} constants: 
	///	  - registry keys
	///	  - guids
	///	  - application names
	///	  - start modes
	///	  - commands
	/// </summary>
	[ComVisible(false)]
	internal class OBDELIXConstants
	{
		/// <summary>
		/// Parent key of every installed product. Uninstall opens this plus obdelixProductName, so
		/// the trailing backslash is needed for that to name the same key that install writes
		/// through obdelixProductInstRegKey.
		/// </summary>
		public const string obdelixInstRegKey = @"SOFTWARE\Add-in Express\InstalledProducts\";
		
		/// <summary>
		/// These GUID strings have no braces, unlike the block that follows. A caller that splices
		/// them into a registry path or compares them as text must add braces itself. The Guid
		/// constructor accepts either form.
		/// </summary>
		public const string RTDUpdateEventID = "A43788C1-D91B-11D3-8F39-00C04F3651B8";
		public const string RtdServerID = "EC0E6191-DB51-11D3-8F3E-00C04F3651B8";
		public const string OBDELIXLibraryID = "00000000-0000-0000-0000-000000000000";
		public const string CreateITypeLibID = "00020406-0000-0000-C000-000000000046";
		public const string AssemblyCacheID = "E707DCDE-D1CD-11D2-BAB9-00C04F8ECEAE";
		public const string AssemblyNameID = "CD193BC0-B4BC-11d2-9833-00C04FC31D2E";
		public const string InstallReferenceItemID = "582DAC66-E678-449F-ABA6-6FAAEC8A9394";
		public const string InstallReferenceEnumID = "56B1A988-7C0C-4AA2-8639-C3EB5A90226F";
		
		/// <summary>
		/// Braced GUID strings, one for each host named in the application arrays below, plus two
		/// further entries. Text comparisons against these must include the braces.
		/// </summary>
		public const string ExcelID = "{00020813-0000-0000-C000-000000000046}";
		public const string WordID = "{00020905-0000-0000-C000-000000000046}";
		public const string OutlookID = "{00062FFF-0000-0000-C000-000000000046}";
		public const string PowerPointID = "{91493440-5A91-11CF-8700-00AA0060263B}";
		public const string AccessID = "{4AFFC9A0-5F99-101B-AF4E-00AA003F0F07}";
		public const string ProjectID = "{A7107640-94DF-1068-855E-00DD01075445}";
		public const string FrontPageID = "{3824BCD5-7042-11CE-8E17-0020AF9F9648}";
		public const string MapPointID = "{15A40120-24D2-4FDB-8155-5F65FCE7017F}";
		public const string VisioID = "{00021A98-0000-0000-C000-000000000046}";
		public const string PublisherID = "{0002123C-0000-0000-C000-000000000046}";
		public const string OfficeID = "{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}";
		public const string VBEID = "{0002E157-0000-0000-C000-000000000046}";
		public const string InfoPathID = "{FD34A360-115F-43CA-8D6F-BBD45FD6F828}";
		
		/// <summary>
		/// Project-kind GUIDs in braced, upper-case form, so a plain ordinal string comparison only
		/// matches text written the same way.
		/// </summary>
		public const string CSharpProjectKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		public const string VBProjectKind = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		public const string VCProjectKind = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		public const string JSharpProjectKind = "{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}";
		public const string ChromeProjectKind = "{656346D9-4656-40DA-A068-22D5425D4639}";
		public const string DeploymentProjectKind = "{54435603-DBB4-11D2-8724-00A0C9A8B90C}";

		/// <summary>
		/// Composite-format templates for string.Format. Here {0} and {1} are filled by the caller,
		/// and this template and the one below put {0} before a literal AddIns or Document
		/// Inspectors segment.
		/// </summary>
		public const string obdelixAddInRegKey = @"Software\Microsoft\Office\{0}\AddIns\{1}"; 
		/// <summary>
		/// Unlike the Excel and Word templates below, the version segment is fixed at 12.0 rather
		/// than taken from an argument.
		/// </summary>
		public const string obdelixDocInspectorRegKey = @"Software\Microsoft\Office\12.0\{0}\Document Inspectors\{1}"; 
		/// <summary>
		/// This template has no Office segment, so {0} is placed directly under Software\Microsoft.
		/// </summary>
		public const string obdelixMapPointAndVisioRegKey = @"Software\Microsoft\{0}\AddIns\{1}";
		/// <summary>
		/// The caller passes only the major version, because the template appends ".0" itself; for
		/// example, {0} = 14 gives Software\Microsoft\Office\14.0\Excel\Options.
		/// </summary>
		public const string obdelixExcelAutomationAddInRegKey = @"Software\Microsoft\Office\{0}.0\Excel\Options";
		public const string obdelixExcelAddInManagerRegKey = @"Software\Microsoft\Office\{0}.0\Excel\Add-in Manager";
		public const string obdelixWordAutomationAddInRegKey = @"Software\Microsoft\Office\{0}.0\Word\Options";

		/// <summary>
		/// There are eleven event-class names, one for each host in the application arrays below
		/// apart from the "(None)" placeholder.
		/// </summary>
		public const string obdelixOutlookApplicationEventsClassName = "Microsoft Outlook Events";
		public const string obdelixWordApplicationEventsClassName = "Microsoft Word Events";
		public const string obdelixExcelApplicationEventsClassName = "Microsoft Excel Events";
		public const string obdelixProjectApplicationEventsClassName = "Microsoft Project Events";
		public const string obdelixPowerPointApplicationEventsClassName = "Microsoft PowerPoint Events";
		public const string obdelixVisioApplicationEventsClassName = "Microsoft Visio Events";
		public const string obdelixMapPointApplicationEventsClassName = "Microsoft MapPoint Events";
		public const string obdelixPublisherApplicationEventsClassName = "Microsoft Publisher Events";
		public const string obdelixFrontPageApplicationEventsClassName = "Microsoft FrontPage Events";
		public const string obdelixAccessApplicationEventsClassName = "Microsoft Access Events";
		public const string obdelixInfoPathApplicationEventsClassName = "Microsoft InfoPath Events";

		/// <summary>
		/// Six consecutive command IDs, from 0x0700 to 0x0705 (1792 to 1797). A new command should
		/// take the next unused value so the range stays contiguous.
		/// </summary>
		public const int cmdidRegisterCTXCommand = 0x0700;
		public const int cmdidUnregisterCTXCommand = 0x0701;
		public const int cmdidCreateSetupCTXCommand = 0x0702;
		public const int cmdidRegisterBuildCommand = 0x0703;
		public const int cmdidUnregisterBuildCommand = 0x0704;
		public const int cmdidCreateSetupProjectCommand = 0x0705;

		/// <summary>
		/// Main uses this name as the subkey under the installed-products key, under
		/// AssemblyFoldersEx and under the per-user settings key. Renaming it would leave keys
		/// written by an earlier install behind.
		/// </summary>
		public const string obdelixProductName = "Add-in Express 2010 for Internet Explorer";
		public const string obdelixProductShortName = "Add-in Express for Internet Explorer";
		public const string obdelixProductResourcesName = "Add-in Express 2010 for Internet Explorer Resources Library";
		/// <summary>
		/// Ends with a backslash, like the other product keys here, so appending a value name
		/// yields a path under this key.
		/// </summary>
		public const string obdelixProductRegKey = @"SOFTWARE\Add-in Express\Add-in Express 2010 for Internet Explorer\";
		/// <summary>
		/// Must equal obdelixInstRegKey + obdelixProductName + "\". Install writes through this
		/// key and uninstall deletes through the concatenation.
		/// </summary>
		public const string obdelixProductInstRegKey = @"SOFTWARE\Add-in Express\InstalledProducts\Add-in Express 2010 for Internet Explorer\";
		/// <summary>
		/// This is the same path that uninstall clears under the current-user hive. It removes the
		/// product-name subtree of SOFTWARE\Add-in Express\User Settings.
		/// </summary>
		public const string obdelixProductSettingsRegKey = @"SOFTWARE\Add-in Express\User Settings\Add-in Express 2010 for Internet Explorer\";
		/// <summary>
		/// The three start modes are indexed 0 to 2 in this order. The application arrays that
		/// follow are parallel: each has twelve entries, index i names the same host in all three,
		/// and index 0 is a "(None)" placeholder. An entry added to one array must be added at the
		/// same position in the other two.
		/// </summary>
		public static readonly string[] obdelixStartModeNames = new string[] {
			"FIRSTSTART", "NORMAL", "UNINSTALL"};
		
		// Application names
		public static readonly string[]
			obdelixOfficeAppNames = new string[] {
											  "(None)",
											  "Excel",
											  "Word",
											  "Outlook",
											  "PowerPoint",
											  "Access",
											  "Microsoft Project",
											  "FrontPage",
											  "Microsoft MapPoint",
											  "Visio",
											  "Microsoft Publisher",
											  "Microsoft Office InfoPath"
											  },
			obdelixOfficeAppKeys = new string[] {
											 "(None)",
											 "Excel",
											 "Word",
											 "Outlook",
											 "PowerPoint",
											 "Access",
											 "MS Project",
											 "FrontPage",
											 "MapPoint",
											 "Visio",
											 "Publisher",
											 "InfoPath"
											 },
			obdelixOfficeProgIDs = new string[] {
												"(None)",
												"Excel.Application",
												"Word.Application",
												"Outlook.Application",
												"PowerPoint.Application",
												"Access.Application",
												"MSProject.Application",
												"FrontPage.Application",
												"MapPoint.Application",
												"Visio.InvisibleApp",
												"Publisher.Application",
												"InfoPath.Application"
												};
		/// <summary>
		/// Guid cannot be const, so these are static readonly and are parsed once, when the type is
		/// first used.
		/// </summary>
		public static readonly Guid
			guidProjectSubtypePkg = new Guid("{F030CE9B-52AB-4546-A980-356D27CE522F}"),
			guidProjectSubtypeCmdSet = new Guid("{FEAA8BC7-3EF0-47cf-A019-51B5AC9FE4D2}"),
			guidProjectFactory = new Guid("{FD53CB05-E0B3-4f91-B6CE-ED1AB522D632}");
		/// <summary>
		/// String twin of guidProjectSubtypeCmdSet. If one changes, the other must change too, or
		/// string-based and Guid-based lookups will disagree.
		/// </summary>
		public static readonly string guidProjectSubtypeCmdSet_s = "{FEAA8BC7-3EF0-47cf-A019-51B5AC9FE4D2}";
	}
}

using System;

namespace ObroVik.IE.Wizard
{
	/// <summary>
	/// The package's command set, as the installer's GuidList names it.
	/// </summary>
	internal static class GuidList
	{
		public static readonly Guid guidIEPackageCmdSet = new Guid("{B52D81E6-35F6-4a0e-85A3-5C333A8933A9}");
	}
}

using System;
using System.Runtime.InteropServices;

namespace $RootNamespace$
{
	/// <summary>
	/// The toolbar that the add-on shows in Internet Explorer.
	/// </summary>
	[ComVisible(true), Guid("$ClassGuid$")]
	public class IEToolbarModule : ObroVik.IE.ADXIEToolBar
	{
		public IEToolbarModule()
		{
		}
	}
}

using System;
using System.Runtime.InteropServices;

namespace $RootNamespace$
{
	/// <summary>
	/// A toolbar that the add-on shows in Internet Explorer.
	/// </summary>
	[ComVisible(true), Guid("$ClassGuid$")]
	public class $ClassName$ : ObroVik.IE.ADXIEToolBar
	{
		public $ClassName$()
		{
		}
	}
}

using System;
using System.Runtime.InteropServices;

namespace $RootNamespace$
{
	/// <summary>
	/// An explorer bar that the add-on shows in Internet Explorer.
	/// </summary>
	[ComVisible(true), Guid("$ClassGuid$")]
	public class $ClassName$ : ObroVik.IE.ADXIEBar
	{
		public $ClassName$()
		{
		}
	}
}

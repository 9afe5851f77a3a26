using System;
using System.Runtime.InteropServices;

namespace $RootNamespace$
{
	/// <summary>
	/// An Internet Explorer module of the add-on.
	/// </summary>
	[ComVisible(true), Guid("$ClassGuid$")]
	public class $ClassName$ : ObroVik.IE.ADXIEModule
	{
		public $ClassName$()
		{
		}
	}
}

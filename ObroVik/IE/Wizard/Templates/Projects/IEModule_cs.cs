using System;
using System.Runtime.InteropServices;

namespace $RootNamespace$
{
	/// <summary>
	/// Internet Explorer loads the add-on module once for each browser window.
	/// </summary>
	[ComVisible(true), Guid("$ClassGuid$")]
	public class IEModule : ObroVik.IE.ADXIEModule
	{
		public IEModule()
		{
		}
	}
}

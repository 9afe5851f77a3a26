using System;
using System.Runtime.InteropServices;

namespace $RootNamespace$
{
	/// <summary>
	/// The explorer bar that the add-on shows in Internet Explorer.
	/// </summary>
	[ComVisible(true), Guid("$ClassGuid$")]
	public class IEBarModule : ObroVik.IE.ADXIEBar
	{
		public IEBarModule()
		{
		}
	}
}

using System;
using System.Runtime.InteropServices;

namespace $RootNamespace$
{
	/// <summary>
	/// Data that the instances of the add-on share.
	/// </summary>
	[ComVisible(true)]
	public class $ClassName$ : ObroVik.IE.ADXIESharedMemory
	{
		public $ClassName$()
		{
		}
	}
}

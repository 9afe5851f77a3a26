/*
 * Project runtime kinds; Registrator resets its runtime type to Unknown when it disconnects.
 */
using System;

namespace ObroVik.Projects.Common
{
	public enum OBDELIXRuntimeType
	{
		Unknown = 0,
		VSTOCompatible = 1,
		InternetExplorer = 2
	}
}

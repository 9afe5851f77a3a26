using System;

namespace ObroVik.IE.Wizard
{
	/// <summary>
	/// The kinds of project the new-project wizard makes.
	/// </summary>
	public enum OBDELIXNewProjectType
	{
		IEModule,
		IEBar,
		IEToolBand,
		IECommand
	}
}

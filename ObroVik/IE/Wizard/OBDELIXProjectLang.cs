using System;

namespace ObroVik.IE.Wizard
{
	/// <summary>
	/// The languages a project can be generated in and that the wizards recognise.
	/// </summary>
	public enum OBDELIXProjectLang
	{
		CSharp,
		VB,
		CPP,
		JSharp,
		Chrome
	}
}

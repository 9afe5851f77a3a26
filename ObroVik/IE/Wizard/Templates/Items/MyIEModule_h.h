#pragma once

namespace $RootNamespace$ {

	/// <summary>
	/// An Internet Explorer module of the add-on.
	/// </summary>
	[System::Runtime::InteropServices::ComVisible(true)]
	[System::Runtime::InteropServices::Guid("$ClassGuid$")]
	public ref class $ClassName$ : public ObroVik::IE::ADXIEModule
	{
	public:
		$ClassName$();
	};
}

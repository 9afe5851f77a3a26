#pragma once

namespace $RootNamespace$ {

	/// <summary>
	/// An explorer bar that the add-on shows in Internet Explorer.
	/// </summary>
	[System::Runtime::InteropServices::ComVisible(true)]
	[System::Runtime::InteropServices::Guid("$ClassGuid$")]
	public ref class $ClassName$ : public ObroVik::IE::ADXIEBar
	{
	public:
		$ClassName$();
	};
}

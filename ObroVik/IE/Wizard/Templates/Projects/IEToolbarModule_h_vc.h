#pragma once

namespace $RootNamespace$ {

	/// <summary>
	/// The toolbar that the add-on shows in Internet Explorer.
	/// </summary>
	[System::Runtime::InteropServices::ComVisible(true)]
	[System::Runtime::InteropServices::Guid("$ClassGuid$")]
	public ref class IEToolbarModule : public ObroVik::IE::ADXIEToolBar
	{
	public:
		IEToolbarModule();
	};
}

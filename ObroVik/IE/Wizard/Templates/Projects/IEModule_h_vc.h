#pragma once

namespace $RootNamespace$ {

	/// <summary>
	/// Internet Explorer loads the add-on module once for each browser window.
	/// </summary>
	[System::Runtime::InteropServices::ComVisible(true)]
	[System::Runtime::InteropServices::Guid("$ClassGuid$")]
	public ref class IEModule : public ObroVik::IE::ADXIEModule
	{
	public:
		IEModule();
	};
}

#pragma once

namespace $RootNamespace$ {

	/// <summary>
	/// The explorer bar that the add-on shows in Internet Explorer.
	/// </summary>
	[System::Runtime::InteropServices::ComVisible(true)]
	[System::Runtime::InteropServices::Guid("$ClassGuid$")]
	public ref class IEBarModule : public ObroVik::IE::ADXIEBar
	{
	public:
		IEBarModule();
	};
}

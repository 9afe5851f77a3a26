#pragma once

namespace $RootNamespace$ {

	/// <summary>
	/// Data that the instances of the add-on share.
	/// </summary>
	[System::Runtime::InteropServices::ComVisible(true)]
	public ref class $ClassName$ : public ObroVik::IE::ADXIESharedMemory
	{
	public:
		$ClassName$();
	};
}

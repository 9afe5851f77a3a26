#include "StdAfx.h"
#include "IEToolbarModule.h"

namespace $RootNamespace$ {

	IEToolbarModule::IEToolbarModule()
	{
	}
}

#include "StdAfx.h"
#include "IEModule.h"

namespace $RootNamespace$ {

	IEModule::IEModule()
	{
	}
}

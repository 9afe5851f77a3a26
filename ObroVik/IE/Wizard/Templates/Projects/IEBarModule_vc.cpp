#include "StdAfx.h"
#include "IEBarModule.h"

namespace $RootNamespace$ {

	IEBarModule::IEBarModule()
	{
	}
}

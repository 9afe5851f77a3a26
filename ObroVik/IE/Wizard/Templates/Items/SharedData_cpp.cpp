#include "StdAfx.h"
#include "$ClassName$.h"

namespace $RootNamespace$ {

	$ClassName$::$ClassName$()
	{
	}
}

#include "StdAfx.h"

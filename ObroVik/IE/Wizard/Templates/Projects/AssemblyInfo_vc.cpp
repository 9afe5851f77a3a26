#include "StdAfx.h"

using namespace System::Reflection;
using namespace System::Runtime::InteropServices;

[assembly:AssemblyTitleAttribute("$AssemblyName$")];
[assembly:AssemblyDescriptionAttribute("")];
[assembly:AssemblyCompanyAttribute("")];
[assembly:AssemblyProductAttribute("$AssemblyName$")];
[assembly:AssemblyVersionAttribute("1.0.0.0")];
[assembly:ComVisible(false)];

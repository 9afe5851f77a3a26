Imports System.Reflection
Imports System.Runtime.InteropServices

<Assembly: AssemblyTitle("$AssemblyName$")> 
<Assembly: AssemblyDescription("")> 
<Assembly: AssemblyCompany("")> 
<Assembly: AssemblyProduct("$AssemblyName$")> 
<Assembly: AssemblyVersion("1.0.0.0")> 
<Assembly: ComVisible(False)> 

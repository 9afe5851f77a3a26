Imports System.Runtime.InteropServices

''' <summary>
''' Internet Explorer loads the add-on module once for each browser window.
''' </summary>
<ComVisible(True), Guid("$ClassGuid$")> _
Public Class IEModule
    Inherits ObroVik.IE.ADXIEModule

    Public Sub New()
        MyBase.New()
    End Sub

End Class

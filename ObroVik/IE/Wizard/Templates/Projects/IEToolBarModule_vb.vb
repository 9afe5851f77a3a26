Imports System.Runtime.InteropServices

''' <summary>
''' The toolbar that the add-on shows in Internet Explorer.
''' </summary>
<ComVisible(True), Guid("$ClassGuid$")> _
Public Class IEToolbarModule
    Inherits ObroVik.IE.ADXIEToolBar

    Public Sub New()
        MyBase.New()
    End Sub

End Class

Imports System.Runtime.InteropServices

''' <summary>
''' A toolbar that the add-on shows in Internet Explorer.
''' </summary>
<ComVisible(True), Guid("$ClassGuid$")> _
Public Class $ClassName$
    Inherits ObroVik.IE.ADXIEToolBar

    Public Sub New()
        MyBase.New()
    End Sub

End Class

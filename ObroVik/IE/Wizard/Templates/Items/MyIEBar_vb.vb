Imports System.Runtime.InteropServices

''' <summary>
''' An explorer bar that the add-on shows in Internet Explorer.
''' </summary>
<ComVisible(True), Guid("$ClassGuid$")> _
Public Class $ClassName$
    Inherits ObroVik.IE.ADXIEBar

    Public Sub New()
        MyBase.New()
    End Sub

End Class

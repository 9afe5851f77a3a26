Imports System.Runtime.InteropServices

''' <summary>
''' An Internet Explorer module of the add-on.
''' </summary>
<ComVisible(True), Guid("$ClassGuid$")> _
Public Class $ClassName$
    Inherits ObroVik.IE.ADXIEModule

    Public Sub New()
        MyBase.New()
    End Sub

End Class

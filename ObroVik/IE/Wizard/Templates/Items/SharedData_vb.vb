Imports System.Runtime.InteropServices

''' <summary>
''' Data that the instances of the add-on share.
''' </summary>
<ComVisible(True), Guid("$ClassGuid$")> _
Public Class $ClassName$
    Inherits ObroVik.IE.ADXIESharedMemory

    Public Sub New()
        MyBase.New()
    End Sub

End Class

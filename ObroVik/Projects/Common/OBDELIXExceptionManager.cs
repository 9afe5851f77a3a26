using System;
using System.Windows.Forms;

namespace ObroVik.Projects.Common
{
	internal static class OBDELIXExceptionManager
	{
		/// <summary>
		/// Shows the error and the messages of its inner errors; the box is owned by the owner
		/// when the owner is a window.
		/// </summary>
		public static void ShowError(object owner, Exception ex)
		{
			string message = ex.Message;
			for(Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
				message += Environment.NewLine + inner.Message;
			IWin32Window window = owner as IWin32Window;
			if(window != null)
				MessageBox.Show(window, message, OBDELIXConstants.obdelixProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			else
				MessageBox.Show(message, OBDELIXConstants.obdelixProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}

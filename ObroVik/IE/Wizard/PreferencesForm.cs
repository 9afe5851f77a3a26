/*
 * A fixed-size modal dialog whose public check boxes and text box the caller fills in and reads
 * back; OK and Cancel close it with their DialogResult, as do Enter and Escape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.IE.Wizard
{
	/// <summary>
	/// How the published installer runs: silent install, silent uninstall, and the web page that
	/// updates are offered from instead of the installer.
	/// </summary>
	internal class PreferencesForm : Form
	{
		public CheckBox ChkSilentInstall;
		public CheckBox ChkSilentUninstall;
		public TextBox WebPageTbx;
		private Label webPageLbl;
		private Button okBtn;
		private Button cancelBtn;

		public PreferencesForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.ChkSilentInstall = new CheckBox();
			this.ChkSilentUninstall = new CheckBox();
			this.webPageLbl = new Label();
			this.WebPageTbx = new TextBox();
			this.okBtn = new Button();
			this.cancelBtn = new Button();
			this.SuspendLayout();
			this.ChkSilentInstall.Location = new Point(12, 12);
			this.ChkSilentInstall.Size = new Size(300, 20);
			this.ChkSilentInstall.Text = "Install silently";
			this.ChkSilentUninstall.Location = new Point(12, 38);
			this.ChkSilentUninstall.Size = new Size(300, 20);
			this.ChkSilentUninstall.Text = "Uninstall silently";
			this.webPageLbl.Location = new Point(12, 68);
			this.webPageLbl.Size = new Size(300, 16);
			this.webPageLbl.Text = "Web page:";
			this.WebPageTbx.Location = new Point(12, 86);
			this.WebPageTbx.Size = new Size(336, 20);
			this.okBtn.Location = new Point(192, 120);
			this.okBtn.Size = new Size(75, 23);
			this.okBtn.Text = "OK";
			this.okBtn.DialogResult = DialogResult.OK;
			this.cancelBtn.Location = new Point(273, 120);
			this.cancelBtn.Size = new Size(75, 23);
			this.cancelBtn.Text = "Cancel";
			this.cancelBtn.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.okBtn;
			this.CancelButton = this.cancelBtn;
			this.ClientSize = new Size(360, 155);
			this.Controls.AddRange(new Control[] {this.ChkSilentInstall, this.ChkSilentUninstall, this.webPageLbl, this.WebPageTbx, this.okBtn, this.cancelBtn});
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Preferences";
			this.ResumeLayout(false);
		}
	}
}

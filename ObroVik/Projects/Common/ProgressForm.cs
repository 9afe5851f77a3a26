using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.Projects.Common
{
	/// <summary>
	/// Shown while a project is registered or unregistered: before the build, after it and when
	/// the output has been examined.
	/// </summary>
	internal class ProgressForm : Form
	{
		public Label ProgressLabel;
		public ProgressBar Progress;

		public ProgressForm()
		{
			this.ProgressLabel = new Label();
			this.Progress = new ProgressBar();
			this.ProgressLabel.Location = new Point(12, 12);
			this.ProgressLabel.Size = new Size(360, 20);
			this.Progress.Location = new Point(12, 40);
			this.Progress.Size = new Size(360, 20);
			this.Progress.Maximum = 3;
			this.ClientSize = new Size(384, 72);
			this.Controls.Add(this.ProgressLabel);
			this.Controls.Add(this.Progress);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = OBDELIXConstants.obdelixProductName;
		}
	}
}

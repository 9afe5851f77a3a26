/*
 * Builds the dialog in code: helpers size, place and attach each control, stacking three
 * radio-button group boxes under a note label. After the dialog closes, the caller reads the
 * public radio buttons and the key path text box. Choosing an existing key file enables its text
 * box and browse button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.IE.Wizard
{
	/// <summary>
	/// The new-project dialog: the project's language, the interop assemblies it uses and its
	/// strong name key. Finish answers OK, Cancel answers Cancel, and Back answers Retry.
	/// </summary>
	internal class OBDELIXWizUI : Form
	{
		public Label LbNote;
		public RadioButton CSharp;
		public RadioButton VB;
		public RadioButton CPP;
		public RadioButton JSharp;
		public RadioButton Chrome;
		public RadioButton NeutralInterops;
		public RadioButton CurrentInterops;
		public RadioButton RBNewSNK;
		public RadioButton RBChooseSNK;
		public TextBox tbExistingSNKFile;
		private Button btnBrowseSNK;
		private GroupBox gbLanguage;
		private GroupBox gbInterops;
		private GroupBox gbKey;
		private Button btnBack;
		private Button btnFinish;
		private Button btnCancel;
		private OpenFileDialog openSNKDialog;
		private OBDELIXNewProjectType projectType = OBDELIXNewProjectType.IEModule;

		/// <summary>
		/// The dialog is the same for each Visual Studio version; the wizard enables the
		/// languages that version has.
		/// </summary>
		public OBDELIXWizUI(string vsVersion)
		{
			// This must run before ProjectType is set, because the setter writes to LbNote, which
			// exists only after InitializeComponent.
			InitializeComponent();
			this.ProjectType = OBDELIXNewProjectType.IEModule;
		}

		/// <summary>
		/// The kind of project; the note names it (the wizard words the bar's and toolbar's).
		/// </summary>
		public OBDELIXNewProjectType ProjectType
		{
			get {return this.projectType;}
			set
			{
				this.projectType = value;
				if (value == OBDELIXNewProjectType.IEModule)
					this.LbNote.Text = "This will create an add-on module project for Microsoft Internet Explorer.";
				else if (value == OBDELIXNewProjectType.IECommand)
					this.LbNote.Text = "This will create a command project for Microsoft Internet Explorer.";
			}
		}

		private void RBChooseSNK_CheckedChanged(object sender, EventArgs e)
		{
			// Radio buttons in one group box uncheck each other, so picking RBNewSNK also fires
			// this handler and disables both controls.
			this.tbExistingSNKFile.Enabled = this.RBChooseSNK.Checked;
			this.btnBrowseSNK.Enabled = this.RBChooseSNK.Checked;
		}

		private void btnBrowseSNK_Click(object sender, EventArgs e)
		{
			if (this.openSNKDialog.ShowDialog(this) == DialogResult.OK)
				this.tbExistingSNKFile.Text = this.openSNKDialog.FileName;
		}

		private static RadioButton Choice(Control parent, string text, int top)
		{
			RadioButton choice = new RadioButton();
			choice.Location = new Point(12, top);
			choice.Size = new Size(380, 20);
			choice.Text = text;
			parent.Controls.Add(choice);
			return choice;
		}

		private static GroupBox Group(Control parent, string text, int top, int height)
		{
			GroupBox group = new GroupBox();
			group.Location = new Point(12, top);
			group.Size = new Size(408, height);
			group.Text = text;
			parent.Controls.Add(group);
			return group;
		}

		/// <summary>
		/// The buttons share y 424 and are 75 pixels wide, so the lefts 183, 264 and 345 leave
		/// 6-pixel gaps. Setting DialogResult makes a click close the modal form with that result.
		/// </summary>
		private Button Command(string text, int left, DialogResult result)
		{
			Button button = new Button();
			button.Location = new Point(left, 424);
			button.Size = new Size(75, 23);
			button.Text = text;
			button.DialogResult = result;
			this.Controls.Add(button);
			return button;
		}

		/// <summary>
		/// The tops leave 6 pixels between the boxes: 48+148=196, then 202; 202+76=278, then 284.
		/// The width 432 is the 408-pixel groups plus a 12-pixel margin on each side.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.LbNote = new Label();
			this.LbNote.Location = new Point(12, 12);
			this.LbNote.Size = new Size(408, 32);
			this.Controls.Add(this.LbNote);
			this.gbLanguage = Group(this, "Programming language", 48, 148);
			this.CSharp = Choice(this.gbLanguage, "Visual C#", 20);
			this.VB = Choice(this.gbLanguage, "Visual Basic", 44);
			this.CPP = Choice(this.gbLanguage, "Visual C++", 68);
			this.JSharp = Choice(this.gbLanguage, "Visual J#", 92);
			this.Chrome = Choice(this.gbLanguage, "Oxygene", 116);
			this.gbInterops = Group(this, "Interop assemblies", 202, 76);
			this.NeutralInterops = Choice(this.gbInterops, "Version-neutral interop assemblies", 20);
			this.CurrentInterops = Choice(this.gbInterops, "Interop assemblies of the installed Internet Explorer", 44);
			this.gbKey = Group(this, "Strong name key", 284, 128);
			this.RBNewSNK = Choice(this.gbKey, "Generate a new strong name key file", 20);
			this.RBNewSNK.Checked = true;
			this.RBChooseSNK = Choice(this.gbKey, "Use an existing strong name key file:", 44);
			this.RBChooseSNK.CheckedChanged += new EventHandler(this.RBChooseSNK_CheckedChanged);
			this.tbExistingSNKFile = new TextBox();
			this.tbExistingSNKFile.Location = new Point(30, 70);
			this.tbExistingSNKFile.Size = new Size(326, 20);
			this.tbExistingSNKFile.Enabled = false;
			this.gbKey.Controls.Add(this.tbExistingSNKFile);
			this.btnBrowseSNK = new Button();
			this.btnBrowseSNK.Location = new Point(362, 68);
			this.btnBrowseSNK.Size = new Size(31, 23);
			this.btnBrowseSNK.Text = "...";
			this.btnBrowseSNK.Enabled = false;
			this.btnBrowseSNK.Click += new EventHandler(this.btnBrowseSNK_Click);
			this.gbKey.Controls.Add(this.btnBrowseSNK);
			this.openSNKDialog = new OpenFileDialog();
			this.openSNKDialog.Filter = "Strong name key files (*.snk)|*.snk";
			this.btnBack = this.Command("< Back", 183, DialogResult.Retry);
			this.btnFinish = this.Command("Finish", 264, DialogResult.OK);
			this.btnCancel = this.Command("Cancel", 345, DialogResult.Cancel);
			this.AcceptButton = this.btnFinish;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(432, 459);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "New Internet Explorer Module Wizard";
			this.ResumeLayout(false);
		}
	}
}

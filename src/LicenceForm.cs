/*
 * Collects a licensee's name and key next to the read-only serial. OK has no DialogResult of its
 * own, so Enter or a click runs btnOK_Click, which saves first and only then closes the modal
 * dialog by setting DialogResult. Escape or Cancel closes it with Cancel and saves nothing.
 */
using System;
using System.Windows.Forms;

namespace AutomationBrowser
{
	/// <summary>
	/// Shows this machine's serial and takes the licensee's name and key. OK saves them to the
	/// licence file and answers Retry, so that MainForm restarts and the next start checks them.
	/// </summary>
	public class LicenceForm : Form
	{
		private readonly string path;

		public LicenceForm(string path)
		{
			InitializeComponent();

			this.path = path;
			txtSerial.Text = MicroBrowser.GetVolumeSerial(null).ToString();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// The name and key are passed exactly as typed, with no trimming or check here.
			Licence.SaveTo(path, txtName.Text, txtKey.Text);
			DialogResult = DialogResult.Retry;
		}

		private Label labelSerial;
		private TextBox txtSerial;
		private Label labelName;
		private TextBox txtName;
		private Label labelKey;
		private TextBox txtKey;
		private Button btnOK;
		private Button btnCancel;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelSerial = new System.Windows.Forms.Label();
			this.txtSerial = new System.Windows.Forms.TextBox();
			this.labelName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.labelKey = new System.Windows.Forms.Label();
			this.txtKey = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelSerial
			// 
			this.labelSerial.Location = new System.Drawing.Point(12, 15);
			this.labelSerial.Size = new System.Drawing.Size(90, 20);
			this.labelSerial.Text = "Serial:";
			// 
			// txtSerial
			// 
			this.txtSerial.Location = new System.Drawing.Point(108, 12);
			this.txtSerial.ReadOnly = true;
			this.txtSerial.Size = new System.Drawing.Size(300, 20);
			this.txtSerial.TabStop = false;
			// 
			// labelName
			// 
			this.labelName.Location = new System.Drawing.Point(12, 45);
			this.labelName.Size = new System.Drawing.Size(90, 20);
			this.labelName.Text = "Name:";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(108, 42);
			this.txtName.Size = new System.Drawing.Size(300, 20);
			this.txtName.TabIndex = 0;
			// 
			// labelKey
			// 
			this.labelKey.Location = new System.Drawing.Point(12, 75);
			this.labelKey.Size = new System.Drawing.Size(90, 20);
			this.labelKey.Text = "Licence key:";
			// 
			// txtKey
			// 
			this.txtKey.Location = new System.Drawing.Point(108, 72);
			this.txtKey.Size = new System.Drawing.Size(300, 20);
			this.txtKey.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(252, 108);
			this.btnOK.Size = new System.Drawing.Size(75, 26);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(333, 108);
			this.btnCancel.Size = new System.Drawing.Size(75, 26);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// LicenceForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(420, 146);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
			this.labelSerial, this.txtSerial, this.labelName, this.txtName,
			this.labelKey, this.txtKey, this.btnOK, this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Licence";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

/*
 * A modal dialog whose caller fills the labels and fields through the setters, shows it, and on OK
 * reads back the user name, password and save choice; it keeps no state beyond its controls. OK
 * and Cancel carry their own DialogResult and are the accept and cancel buttons, so Enter and
 * Escape close it with no handler. UsePasswordOnly disables the user-name field and puts focus on
 * the password.
 */
using System;
using System.Windows.Forms;

namespace AutomationBrowser
{
	/// <summary>
	/// Asks for the user name and password of a server, a proxy, an SBC or a VPI login.
	/// </summary>
	public class LoginBox : Form
	{
		/// <param name="isValidLicence">Passwords are saved only with a valid licence, since only
		/// then are they read back.</param>
		public LoginBox(bool isValidLicence)
		{
			InitializeComponent();

			// Disabling only blocks the user: IsSavePassword still reports whatever
			// SetSavePassword checked.
			cbSavePassword.Enabled = isValidLicence;
		}

		public void SetServerInfo(string server)
		{
			labelServer.Text = server;
		}

		public void SetRealm(string realm)
		{
			labelRealm.Text = realm;
		}

		public void SetUserName(string userName)
		{
			txtUserName.Text = userName;
		}

		public string GetUserName()
		{
			return txtUserName.Text;
		}

		public void SetPassword(string password)
		{
			txtPassword.Text = password;
		}

		public string GetPassword()
		{
			return txtPassword.Text;
		}

		public void SetSavePassword(bool save)
		{
			cbSavePassword.Checked = save;
		}

		public bool IsSavePassword()
		{
			return cbSavePassword.Checked;
		}

		public void ClearAllFields()
		{
			// The save check box and the server and realm labels keep their values.
			txtUserName.Text = "";
			txtPassword.Text = "";
		}

		public void UsePasswordOnly()
		{
			labelUserName.Enabled = false;
			txtUserName.Enabled = false;
			ActiveControl = txtPassword;
		}

		private Label labelServerCaption;
		private Label labelServer;
		private Label labelRealmCaption;
		private Label labelRealm;
		private Label labelUserName;
		private TextBox txtUserName;
		private Label labelPassword;
		private TextBox txtPassword;
		private CheckBox cbSavePassword;
		private Button btnOK;
		private Button btnCancel;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelServerCaption = new System.Windows.Forms.Label();
			this.labelServer = new System.Windows.Forms.Label();
			this.labelRealmCaption = new System.Windows.Forms.Label();
			this.labelRealm = new System.Windows.Forms.Label();
			this.labelUserName = new System.Windows.Forms.Label();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.labelPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.cbSavePassword = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelServerCaption
			// 
			this.labelServerCaption.Location = new System.Drawing.Point(12, 12);
			this.labelServerCaption.Size = new System.Drawing.Size(90, 20);
			this.labelServerCaption.Text = "Server:";
			// 
			// labelServer
			// 
			this.labelServer.Location = new System.Drawing.Point(108, 12);
			this.labelServer.Size = new System.Drawing.Size(240, 20);
			// 
			// labelRealmCaption
			// 
			this.labelRealmCaption.Location = new System.Drawing.Point(12, 36);
			this.labelRealmCaption.Size = new System.Drawing.Size(90, 20);
			this.labelRealmCaption.Text = "Realm:";
			// 
			// labelRealm
			// 
			this.labelRealm.Location = new System.Drawing.Point(108, 36);
			this.labelRealm.Size = new System.Drawing.Size(240, 20);
			// 
			// labelUserName
			// 
			this.labelUserName.Location = new System.Drawing.Point(12, 67);
			this.labelUserName.Size = new System.Drawing.Size(90, 20);
			this.labelUserName.Text = "User name:";
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(108, 64);
			this.txtUserName.Size = new System.Drawing.Size(240, 20);
			this.txtUserName.TabIndex = 0;
			// 
			// labelPassword
			// 
			this.labelPassword.Location = new System.Drawing.Point(12, 97);
			this.labelPassword.Size = new System.Drawing.Size(90, 20);
			this.labelPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(108, 94);
			this.txtPassword.Size = new System.Drawing.Size(240, 20);
			this.txtPassword.TabIndex = 1;
			this.txtPassword.UseSystemPasswordChar = true;
			// 
			// cbSavePassword
			// 
			this.cbSavePassword.Location = new System.Drawing.Point(108, 122);
			this.cbSavePassword.Size = new System.Drawing.Size(240, 24);
			this.cbSavePassword.TabIndex = 2;
			this.cbSavePassword.Text = "Save password";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(192, 158);
			this.btnOK.Size = new System.Drawing.Size(75, 26);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(273, 158);
			this.btnCancel.Size = new System.Drawing.Size(75, 26);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// LoginBox
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(360, 196);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
			this.labelServerCaption, this.labelServer, this.labelRealmCaption, this.labelRealm,
			this.labelUserName, this.txtUserName, this.labelPassword, this.txtPassword,
			this.cbSavePassword, this.btnOK, this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Login";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

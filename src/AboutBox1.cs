using System;
using System.Reflection;
using System.Windows.Forms;

namespace AutomationBrowser
{
	/// <summary>
	/// The About box: product, version, copyright and company from the assembly's attributes, and
	/// the SystemInfo report.
	/// </summary>
	public class AboutBox1 : Form
	{
		public AboutBox1()
		{
			InitializeComponent();

			Assembly asm = Assembly.GetExecutingAssembly();
			this.Text = "About " + GetAppName();
			this.labelProductName.Text = Attribute<AssemblyProductAttribute>(asm).Product;
			this.labelVersion.Text = "Version " + asm.GetName().Version;
			this.labelCopyright.Text = Attribute<AssemblyCopyrightAttribute>(asm).Copyright;
			this.labelCompanyName.Text = Attribute<AssemblyCompanyAttribute>(asm).Company;
			this.textBoxDescription.Text = SystemInfo.GetOsName() + "\r\n\r\n" + SystemInfo.GetSystemInfo();
		}

		/// <summary>
		/// The program's title, which names it in every message box.
		/// </summary>
		public string GetAppName()
		{
			return Attribute<AssemblyTitleAttribute>(Assembly.GetExecutingAssembly()).Title;
		}

		/// <summary>
		/// Reads one assembly-level attribute of type T. The assembly must carry it, because
		/// GetCustomAttribute returns null when it is absent and the callers' property reads would
		/// then throw.
		/// </summary>
		private static T Attribute<T>(Assembly asm) where T : System.Attribute
		{
			return (T)System.Attribute.GetCustomAttribute(asm, typeof(T));
		}

		private Label labelProductName;
		private Label labelVersion;
		private Label labelCopyright;
		private Label labelCompanyName;
		private TextBox textBoxDescription;
		private Button okButton;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelProductName = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.labelCompanyName = new System.Windows.Forms.Label();
			this.textBoxDescription = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelProductName
			// 
			this.labelProductName.Location = new System.Drawing.Point(12, 12);
			this.labelProductName.Size = new System.Drawing.Size(396, 20);
			// 
			// labelVersion
			// 
			this.labelVersion.Location = new System.Drawing.Point(12, 36);
			this.labelVersion.Size = new System.Drawing.Size(396, 20);
			// 
			// labelCopyright
			// 
			this.labelCopyright.Location = new System.Drawing.Point(12, 60);
			this.labelCopyright.Size = new System.Drawing.Size(396, 20);
			// 
			// labelCompanyName
			// 
			this.labelCompanyName.Location = new System.Drawing.Point(12, 84);
			this.labelCompanyName.Size = new System.Drawing.Size(396, 20);
			// 
			// textBoxDescription
			// 
			this.textBoxDescription.Location = new System.Drawing.Point(12, 112);
			this.textBoxDescription.Multiline = true;
			this.textBoxDescription.ReadOnly = true;
			this.textBoxDescription.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxDescription.Size = new System.Drawing.Size(396, 200);
			this.textBoxDescription.TabStop = false;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(333, 324);
			this.okButton.Size = new System.Drawing.Size(75, 26);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "OK";
			// 
			// AboutBox1
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(420, 362);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
			this.labelProductName, this.labelVersion, this.labelCopyright,
			this.labelCompanyName, this.textBoxDescription, this.okButton});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

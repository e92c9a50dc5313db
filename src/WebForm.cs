using System;
using System.Drawing;
using System.Windows.Forms;

namespace AutomationBrowser
{
	/// <summary>
	/// The full-screen window: MainForm moves the current view into it and back.
	/// </summary>
	public class WebForm : Form
	{
		public WebForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Covers the whole of screen screenNr (1 for the first) and shows the window.
		/// </summary>
		public void Show(int screenNr)
		{
			Bounds = Screen.AllScreens[screenNr - 1].Bounds;
			Show();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// WebForm
			// 
			this.BackColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "WebForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "AutomationBrowser";
			this.ResumeLayout(false);
		}
	}
}

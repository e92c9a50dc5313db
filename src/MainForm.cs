/*
 * Keeps a list of named station URLs in a ListView, saved through Station.LoadStations and
 * Station.SaveStations to an XML file in the roaming application data folder. Connecting hands the
 * URL to a Target, which probes it asynchronously. Target_OnDownloadCompleted then answers HTTP or
 * proxy, password-cookie and VPI login prompts, storing credentials through Credentials, and
 * retries the probe. Once the probe succeeds, it copies credentials and cookie into both the
 * Chromium control and the MicroBrowser control and loads the page in one of them. Each browser is
 * a single instance that SwitchWindow and ShowMicroBrowser move between panelBrowser and a
 * full-screen WebForm. A licence check at load decides whether ads rotate and whether full screen
 * and saved credentials are available.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;

namespace AutomationBrowser
{
	/// <summary>
	/// Implementing IKeyboardHandler lets MainForm_Load assign this form as
	/// chromeBrowser.KeyboardHandler, so every key event inside Chromium passes through
	/// OnPreKeyEvent and OnKeyEvent below.
	/// </summary>
	public class MainForm : Form, IKeyboardHandler
	{
		/// <summary>
		/// Set once in MainForm_Load to the same object as chromeBrowser; navigation (Back,
		/// Forward, RequestHandler) goes through this interface while identity checks use
		/// chromeBrowser.
		/// </summary>
		public IWinFormsWebBrowser Browser { get; private set; }
		/// <summary>
		/// The concrete control; SwitchWindow and ShowMicroBrowser compare hosted controls against
		/// this reference to tell which browser they are moving.
		/// </summary>
		private ChromiumWebBrowser chromeBrowser = null;

		/// <summary>
		/// Created in the constructor and used only to read the application name for dialog
		/// captions.
		/// </summary>
		private AboutBox1 AboutBox;
		/// <summary>
		/// The probe currently in flight; StartLoading aborts it and unhooks its event before
		/// replacing it, so only the newest probe reaches Target_OnDownloadCompleted.
		/// </summary>
		private Target target;
		/// <summary>
		/// Reused between repeated HTTP and VPI prompts for one target so entered values persist;
		/// ResetAuthenticationStuff drops it for each new target, and the password-only branch
		/// always builds a fresh one and nulls it afterwards.
		/// </summary>
		private LoginBox loginBox;

        /// <summary>
        /// One instance for the life of the form; it is moved between panelBrowser and webForm,
        /// never recreated.
        /// </summary>
        private MicroBrowser microBrowser = null;
        /// <summary>
        /// Replaced rather than cleared on every new target, so credentials and cookies from a
        /// previous station never reach the next one.
        /// </summary>
        private MyRequestHandler requestHandler;
		/// <summary>
		/// Station whose start mode btnAutoMB edits; set from the list selection or the first
		/// station at load, and set to null when Escape clears the selection.
		/// </summary>
		private Station SelectedStation;
		/// <summary>
		/// Decides after a successful probe whether the page goes to Chromium, to microBrowser, or
		/// to whichever Target.IsApplet indicates; change it only through SetAutoDetectMode so
		/// btnAutoMB's text stays in step.
		/// </summary>
		private Station.StartMode AutoDetectMode;
		
		/// <summary>
		/// Full-screen host; stays null without a licence and is recreated after the user closes
		/// it.
		/// </summary>
		private WebForm webForm = null;
		/// <summary>
		/// Set once closing has been accepted, so WebForm_FormClosing does not move the browser
		/// back and build a new WebForm while the application shuts down.
		/// </summary>
		private bool IsClosing = false;
		/// <summary>
		/// True while microBrowser is the active view; key forwarding, auto-scale reloads and the
		/// back/forward buttons depend on it.
		/// </summary>
		private bool IsMicroBrowserView = false;
		/// <summary>
		/// Unsaved changes to the station list; only a successful SaveDocument clears it.
		/// </summary>
		private bool Modified;
		/// <summary>
		/// Outcome of comparing the current time against the validity window in checkForUpdate.
		/// </summary>
		private bool bCheckForUpdate;
		/// <summary>
		/// True means no valid licence: IsValidLicence returns its negation, so this flag controls
		/// both the ad rotation and every licence-gated feature.
		/// </summary>
		private bool bShowAds;
		/// <summary>
		/// 0 means windowed; 1 to 3 is the screen number passed to webForm.Show.
		/// </summary>
		private int FullScreen;
		
		/// <summary>
		/// Index of the next ad to show; MainForm_Load shows entry 0 and leaves this at 1, and
		/// timerForAds_Tick wraps it.
		/// </summary>
		private int adsIndex = 0;
		/// <summary>
		/// Fixed HTML snippets, each a single link; webAds shows one at a time, and
		/// webAds_Navigating turns a click on the link into a station load.
		/// </summary>
		private string[] adsContents = new string[] {
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget1.html\">Möchten Sie Ihre Wago PFC100/200 als SCADA Server nutzen?</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget2.html\">Möchten Sie den AutomationBrowser im Vollbildmodus (Kiosk-Mode) nutzen?</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget3.html\">Möchten Sie den AutomationBrowser ohne Werbe-Botschaften?</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget4.html\">Möchten Sie eine eigene Startseite zeichnen?</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget6.html\">Sie können auf einem Indutriepanel auch einen ValtaVo SCADA Server installieren.</a></body></html>",

			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget13.html\">ValtaVo SCADA läuft auf Raspberry Pi, Linux, Android und allen Windows Versionen!</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget7.html\">ValtaVo SCADA kann Variablen Ihrer SPS aufzeichnen (Logfiles)</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget8.html\">DalviMex/SCADA kann Variablen in die Cloud schreiben. Erfahren Sie mehr.</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget9.html\">Soll ValtaVo Daten automatisch von einer SPS in eine Datenbank schreiben?</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget10.html\">Möchten Sie einfache Logikfunktionen im Browser programmieren?</a></body></html>",

			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget11.html\">Möchten Sie das selbe Passwort auf allen SPS benutzen (Single Sign On)?</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget12.html\">Soll ValtaVo Alarm-Variablen Ihrer SPS überwachen?</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget100.html\">Mit Excel Daten direkt aus Ihrer SPS in ein Formular lesen?</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget101.html\">HTML 5 SCADA mit WAGO SPS?</a></body></html>",

			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget102.html\">Probleme mit Java Applets? HTML 5 Konversion gewünscht?</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget103.html\">Edge-Computing? Setzen Sie Python, NodeJS und IEC61131 mit DalviMex zusammen!</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget104.html\">SPS schreibt mit DalviMex / SCADA in NodeRED und MQTT!</a></body></html>",
			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget105.html\">NodeJS mit SPS: Edge Computing in SCADA ruft JS-Funktionen auf ValtaVo SCADA Server: </a></body></html>",

			"<html><body style=\"background-color:#f4f4f4; margin:0; padding:0\"><a href=\"https://www.vendor.example/public/automb/ads/de/abtarget106.html\">ValtaVo HTML 5 Web-HMI Uebersicht</a></body></html>",
		};

		/// <summary>
		/// Together with EndValidityDate this bounds the window checked in checkForUpdate; a start
		/// outside it asks for an update unless the registry checksum already matches.
		/// </summary>
		public readonly DateTime BegValidityDate = new DateTime(2019, 12, 1);
		public readonly DateTime EndValidityDate = new DateTime(2021, 1, 1);


		/// <summary>
		/// Stays true until a probe finishes successfully; SelectScreen refuses to go full screen
		/// before any page has been loaded.
		/// </summary>
		private bool NoContent = true;
		/// <summary>
		/// The constructor only builds the controls and the about box; settings, browsers and
		/// licence handling are set up in MainForm_Load.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

			AboutBox = new AboutBox1();
		}

		/// <summary>
		/// The about box supplies the caption used by every message box in this form.
		/// </summary>
		private string GetAppName()
		{
			return AboutBox.GetAppName();
		}

		/// <summary>
		/// Resolves fileName inside a fixed subfolder of the roaming AppData folder; only the path
		/// is built, and the folder is not created here.
		/// </summary>
		private string GetAppDataPath(string fileName)
		{
			string AppDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
			return Path.Combine(AppDataPath, "ValtaVo\\AutomationBrowser", fileName);
		}
        
		/// <summary>
		/// Order matters here: layout is suspended, settings and station data are restored,
		/// Cef.Initialize runs before the ChromiumWebBrowser is constructed, and the licence and
		/// update check may close the form early. Ads, auto-start and full screen are set up only
		/// after that check.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			// Cef.Shutdown is tied to application exit rather than to closing this form, so CEF is
			// torn down once per process.
			Application.ApplicationExit += new System.EventHandler(Application_ApplicationExit);

			// With KeyPreview on, the form's KeyDown, KeyUp and KeyPress see keys before child
			// controls and can forward them to microBrowser through HandleKeyEvents.
			KeyPreview = true;
			NoContent = true;

			listView.MultiSelect = true;
			listView.LabelEdit = true;
			// The handler copies an edited label into the Station's Name and marks the list
			// modified.
			listView.AfterLabelEdit += new LabelEditEventHandler(ListView_AfterLabelEdit);

            FullScreen = 0;
            // Matched by ResumeLayoutForAll further down, so the many control changes below cause
            // a single layout pass.
            SuspendLayoutForAll();

			Point Location = Properties.Settings.Default.Location;

			Size = Properties.Settings.Default.Size;
			Rectangle r = SystemInformation.VirtualScreen;
			// Moves the restored window back on screen if it lies too far right or left. For
			// example, with a virtual screen 1920 wide, a saved X of 1910 exceeds 1900 and becomes
			// 32.
			if (Location.X > r.Width - 20 || Location.X + Size.Width < 0)
				Location.X = 32;
			// Same for height: a saved Y beyond the screen height minus 50, or above -10, becomes
			// 32.
			if (Location.Y > r.Height - 50 || Location.Y < -10)
				Location.Y = 32;

			this.Location = Location;

			int iSplitterDistance = Properties.Settings.Default.SplitterDistance;
			// A splitter that would leave under 46 pixels for the right panel falls back to the
			// settings default. For example, a width of 800 allows at most 754, so a saved 790 is
			// replaced; 270 is used if no default is declared.
			if (iSplitterDistance > Size.Width - 46)
			{
				object defaultValue = Properties.Settings.Default.Properties["SplitterDistance"].DefaultValue;
				iSplitterDistance = defaultValue != null ? int.Parse((string)defaultValue) : 270;
			}
			splitContainer1.SplitterDistance = iSplitterDistance;

			// The value is assigned before the handler is attached, so restoring it does not
			// rewrite the auto-start settings.
			cbAutoStart.Checked = Properties.Settings.Default.AutoStart;
			cbAutoStart.CheckedChanged += new System.EventHandler(this.cbAutoStart_CheckedChanged);

			// AutoScale is stored as an int and any nonzero value shows as checked; the checkbox
			// itself only ever writes 0 or 1.
			cbAutoScale.Checked = Properties.Settings.Default.AutoScale != 0;
			cbAutoScale.CheckedChanged += new System.EventHandler(this.cbAutoScale_CheckedChanged);

			string lang = Properties.Settings.Default.Language;
			if (!string.IsNullOrEmpty(lang))
			{
				// Only the two-letter prefix is compared with the menu items' Tags, so a saved
				// "de-DE" checks the item tagged "de". An empty setting leaves the System item
				// checked.
				lang = lang.Substring(0, 2);
				foreach (ToolStripMenuItem item in languagesToolStripMenuItem.DropDownItems)
				{
					item.Checked = item.Tag != null && item.Tag.Equals(lang);
				}
			}

			// The saved mode applies first; when auto-start is off and stations exist, the first
			// station's own mode replaces it below.
			SetAutoDetectMode(Properties.Settings.Default.AutoDetectMode);

			labelStatus.Text = "";
			Modified = false;
			
			// Credentials loaded here are written straight back if loading flagged them as
			// modified.
			Station.LoadStations(GetAppDataPath("MB_STATION.xml"), listView);
			Credentials.LoadFrom(GetAppDataPath(Credentials.DefaultFileName));
			if (Credentials.Modified)
				Credentials.SaveTo(GetAppDataPath(Credentials.DefaultFileName));

			// The text boxes come from the saved auto-start station, from the first list entry, or
			// from a placeholder address when the list is empty.
			if (cbAutoStart.Checked)
			{
				txtName.Text = Properties.Settings.Default.StationName;
				txtUrl.Text = Properties.Settings.Default.StationURL;
			}
			else if (listView.Items.Count > 0)
			{
				// The first station also becomes SelectedStation, so btnAutoMB edits its mode
				// until another item is picked.
				Station s = (Station)listView.Items[0].Tag;
				txtName.Text = s.Name;
				txtUrl.Text = s.Href;
				SetAutoDetectMode((int)s.Start_mode);
				SelectedStation = s;
			}
			else
			{
				txtName.Text = "Station";
				txtUrl.Text = "http://192.168.1.2/";

			}

            // HandleKey is false because keys reach microBrowser through the form's key handlers
            // and the PreviewKeyDown and KeyPress hooks below.
            microBrowser = new MicroBrowser();
            microBrowser.AppName = GetAppName();
            microBrowser.EvaluationTimeIsOver = Strings.EvaluationTimeIsOver;
            microBrowser.autoScaleMode = (MicroBrowser.AutoScaleMode)Properties.Settings.Default.AutoScale;
            microBrowser.HandleKey = false;
            microBrowser.MyEvent += new MicroBrowser.MicroBrowserEventHandler(MicroBrowser_OnEvent);
			microBrowser.PreviewKeyDown += new PreviewKeyDownEventHandler(MicroBrowser_PreviewKeyDown);
			microBrowser.KeyPress += new KeyPressEventHandler(MicroBrowser_KeyPress);

			// Cef.Initialize must run before any ChromiumWebBrowser is created, and only once per
			// process.
			CefSettings settings = new CefSettings();
			settings.IgnoreCertificateErrors = false;

			Cef.Initialize(settings);

			// Created with an empty address and not yet parented; ShowMicroBrowser places it in a
			// host, and chromeBrowser.Load supplies the page after a probe.
			chromeBrowser = new ChromiumWebBrowser("");
			Browser = chromeBrowser;
            chromeBrowser.KeyboardHandler = this;
			// This handler later receives the proxy and HTTP credentials and the cookie found by
			// the probe; ResetAuthenticationStuff swaps in a new one for each new target.
			requestHandler = new MyRequestHandler();
			Browser.RequestHandler = requestHandler;
			chromeBrowser.LoadError += ChromeBrowser_LoadError;
			chromeBrowser.LoadingStateChanged += OnBrowserLoadingStateChanged;
			chromeBrowser.PreviewKeyDown += ChromeBrowser_PreviewKeyDown;
            // Form-level KeyPress goes to the same routine as microBrowser's KeyPress, so typed
            // characters reach microBrowser whichever control has focus.
            KeyPress += MainForm_KeyPress;

			// A valid licence disables ads. Otherwise ads are on, and checkForUpdate may open the
			// update address and close the form before anything is shown.
			if (checkLicenceKey())
			{
				bShowAds = false;
			}
			else
			{
				bShowAds = true;
				if (checkForUpdate())
				{
					string url = Strings.UrlForUpdate;
					System.Diagnostics.Process.Start(url);
					Close();
					return;
				}
			}

			// The key from getSimKey is handed over before Init, so it is in place when
			// microBrowser initialises.
			microBrowser.SetSimKey(getSimKey());
			microBrowser.Init();

			// With ads, the first snippet is shown and the 5-second timer rotates the rest.
			// Without ads, the ad pane is removed and its height goes to panelBrowser.
			if (bShowAds)
			{
				timerForAds.Enabled = true;
				webAds.DocumentText = adsContents[adsIndex++];
			}
			else 
			{
				int h = webAds.Size.Height;
				splitContainer1.Panel2.Controls.Remove(webAds);
				panelBrowser.Height += h;
			}
			
            ActiveControl = btnConnect;
            
			ResumeLayoutForAll();

			// The one-shot timer calls StartLoading with the saved URL after the load handler has
			// returned, instead of probing in the middle of form setup.
			if (cbAutoStart.Checked)
			{
				timerForAutoStart.Enabled = true;
			}
			// Each full-screen menu item is enabled only if that many screens exist;
			// timerForScreen re-evaluates this every second.
			fullScreenToolStripMenuItem.Enabled = Screen.AllScreens.Length >= 1;
			fullScreen2ToolStripMenuItem.Enabled = Screen.AllScreens.Length >= 2;
			fullScreen3ToolStripMenuItem.Enabled = Screen.AllScreens.Length >= 3;

			// Only with a licence is a saved full-screen choice restored (and only with
			// auto-start), the screen timer started, and webForm created; without it webForm stays
			// null and FullScreen stays 0.
			if (IsValidLicence())
			{
				if (cbAutoStart.Checked)
					FullScreen = Properties.Settings.Default.FullScreen;

				fullScreenToolStripMenuItem.Checked = (FullScreen == 1);
				fullScreen2ToolStripMenuItem.Checked = (FullScreen == 2);
				fullScreen3ToolStripMenuItem.Checked = (FullScreen == 3);

				timerForScreen.Enabled = true;

				InitializeWebForm();
			}
		}

		/// <summary>
		/// Detaches this form's handlers from any previous WebForm before building a new, empty
		/// one, so the old instance no longer calls back into MainForm.
		/// </summary>
		private void InitializeWebForm()
		{
			if (webForm != null)
			{
				webForm.FormClosing -= new System.Windows.Forms.FormClosingEventHandler(this.WebForm_FormClosing);
				webForm.KeyDown -= new System.Windows.Forms.KeyEventHandler(this.WebForm_KeyDown);
				webForm.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.WebForm_KeyUp);
			}
				
			webForm = new WebForm();
			webForm.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WebForm_FormClosing);
			webForm.KeyDown += new System.Windows.Forms.KeyEventHandler(this.WebForm_KeyDown);
			webForm.KeyUp += new System.Windows.Forms.KeyEventHandler(this.WebForm_KeyUp);
		}

		/// <summary>
		/// Suspends layout on the panels, split container, menu and form; every call is paired with
		/// ResumeLayoutForAll.
		/// </summary>
		private void SuspendLayoutForAll()
		{
			splitContainer1.Panel1.SuspendLayout();
			splitContainer1.Panel2.SuspendLayout();
			splitContainer1.SuspendLayout();
			menuStrip1.SuspendLayout();
			SuspendLayout();
		}

		/// <summary>
		/// Resumes each part without an immediate layout, then runs PerformLayout once on the parts
		/// that need it, after all child moves are done.
		/// </summary>
		private void ResumeLayoutForAll()
		{
			splitContainer1.Panel1.ResumeLayout(false);
			splitContainer1.Panel2.ResumeLayout(false);
			splitContainer1.Panel2.PerformLayout();
			splitContainer1.ResumeLayout(false);

			menuStrip1.ResumeLayout(false);
			menuStrip1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		private void MainForm_Shown(object sender, EventArgs e) 
		{
			
		}

		/// <summary>
		/// Closing is cancelled only when the user picks Cancel in the save prompt; otherwise
		/// credentials are saved, IsClosing is set before webForm is torn down, and window geometry
		/// is persisted.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (!SaveModificationsIfNeed())
			{
				e.Cancel = true;
			}
			else
			{
				if (Credentials.Modified)
					Credentials.SaveTo(GetAppDataPath(Credentials.DefaultFileName));
					
				IsClosing = true;
				Properties.Settings.Default.Location = Location;
				Properties.Settings.Default.Size = Size;
				Properties.Settings.Default.SplitterDistance = splitContainer1.SplitterDistance;
				Properties.Settings.Default.Save();				
			}
		}

		private void timerForAutoStart_Tick(object sender, EventArgs e)
		{
			// Fires once: the timer is stopped after the first tick, so auto-start loads a single
			// time.
			StartLoading(txtUrl.Text, true);
			timerForAutoStart.Stop();
			timerForAutoStart.Enabled = false;
		}

		private void btnConnect_Click(object sender, EventArgs e)
		{
			StartLoading(txtUrl.Text, true);
		}

		/// <summary>
		/// A null URL means "use the text box", and an empty one does nothing. isNewTarget is true
		/// for user actions and clears all authentication state; MicroBrowser URL jumps pass false
		/// to keep the credentials already negotiated.
		/// </summary>
		protected void StartLoading(string sURL, bool isNewTarget)
		{
			if (sURL == null)
				sURL = txtUrl.Text;
			if (string.IsNullOrEmpty(sURL))
				return;
				
			if (isNewTarget)
			{
				ResetAuthenticationStuff();
			}

			labelStatus.Text = Strings.Loading;
			if (target != null)
			{
				// The old probe is aborted and unhooked before the new one starts, so a late
				// completion cannot overwrite the new result.
				target.Abort();
                target.MyEvent -= new Target.TargetEventHandler(Target_OnDownloadCompleted);
			}

            target = new Target();
            target.MyEvent += new Target.TargetEventHandler(Target_OnDownloadCompleted);
			target.StartUrlJump(sURL);
		}
		/// <summary>
		/// microBrowser's credentials are cleared for both kinds (the boolean selects proxy versus
		/// HTTP, as in the success path of Target_OnDownloadCompleted), along with its cookie.
		/// </summary>
		private void ResetAuthenticationStuff()
		{
			loginBox = null;
			requestHandler = new MyRequestHandler();
			Browser.RequestHandler = requestHandler;

			microBrowser.SetCredentials(null, null, false);
			microBrowser.SetCredentials(null, null, true);
			microBrowser.SetCookie(null, null);
		}

		/// <summary>
		/// When the user closes the full-screen window while it still hosts a browser, the browser
		/// is moved back into panelBrowser, full screen is reset, and a new WebForm is built
		/// because a closed form is disposed.
		/// </summary>
		private void WebForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (webForm.Controls.Count > 0 && !IsClosing)
			{
				SwitchWindow(false);

				FullScreen = 0;
				fullScreenToolStripMenuItem.Checked = false;
				fullScreen2ToolStripMenuItem.Checked = false;
				fullScreen3ToolStripMenuItem.Checked = false;
				InitializeWebForm();
			}
		}

		/// <summary>
		/// Moves whichever browser sits at index 0 of one host into the other, replacing anything
		/// there. When moving into full screen, microBrowser is told its parent changed; when
		/// moving back, it is resized to panelBrowser.
		/// </summary>
		private void SwitchWindow(bool fullScreen)
		{
			if (fullScreen)
			{
				if (panelBrowser.Controls.Count > 0)
				{
					Control c = panelBrowser.Controls[0];
					panelBrowser.Controls.RemoveAt(0);
					if (c == microBrowser)
					{
						SuspendLayoutForAll();
						if (webForm.Controls.Count > 0)
							webForm.Controls.RemoveAt(0);
						webForm.Controls.Add(microBrowser);
						microBrowser.ParentWindowChanged();
						ResumeLayoutForAll();	
					}
					else if (c == chromeBrowser)
					{
						SuspendLayoutForAll();
						if (webForm.Controls.Count > 0)
							webForm.Controls.RemoveAt(0);
						webForm.Controls.Add(chromeBrowser);
						ResumeLayoutForAll();	
					}
				}
			}
			else
			{
				if (webForm.Controls.Count > 0)
				{
					Control c = webForm.Controls[0];
					webForm.Controls.RemoveAt(0);
					if (c == microBrowser)
					{
						SuspendLayoutForAll();
						if (panelBrowser.Controls.Count > 0)
							panelBrowser.Controls.RemoveAt(0);
						panelBrowser.Controls.Add(microBrowser);
						microBrowser.Size = panelBrowser.Size;
						ResumeLayoutForAll();
					}
					else if (c == chromeBrowser)
					{
						SuspendLayoutForAll();
						if (panelBrowser.Controls.Count > 0)
							panelBrowser.Controls.RemoveAt(0);
						panelBrowser.Controls.Add(chromeBrowser); 
						ResumeLayoutForAll();	
					}
				}
			}
		}
        
		/// <summary>
		/// Back and forward are disabled first; Chromium's LoadingStateChanged turns them on again
		/// when it has history.
		/// </summary>
		private void ShowMicroBrowser(bool enabled)
		{
            SetBackwardsEnabled(false);
            SetForwardsEnabled(false);				

			if (enabled)
			{
				// Switching to microBrowser: put it in webForm, showing that form if needed, or in
				// panelBrowser sized to fill it.
				if (!IsMicroBrowserView)
				{
					IsMicroBrowserView = true;
					if (FullScreen > 0)
					{
						if (webForm.Controls.Count > 0)
							webForm.Controls.RemoveAt(0);
						webForm.Controls.Add(microBrowser);
						if (!webForm.Visible)
							webForm.Show(FullScreen);
                        microBrowser.ParentWindowChanged();
					}
					else
					{
						SuspendLayoutForAll();

						if (panelBrowser.Controls.Count > 0)
							panelBrowser.Controls.RemoveAt(0);
						panelBrowser.Controls.Add(microBrowser);
						microBrowser.Size = panelBrowser.Size;							
					
						ResumeLayoutForAll();
					}
				}
				else
				{
					// Already in microBrowser view: just make sure the host is visible or
					// populated and the size current.
					if (FullScreen > 0)
					{
						if (!webForm.Visible)
							webForm.Show(FullScreen);
					}
					else
					{
						if (panelBrowser.Controls.Count == 0)
						{
							SuspendLayoutForAll();
							panelBrowser.Controls.Add(microBrowser);
							ResumeLayoutForAll();
						}
						microBrowser.Size = panelBrowser.Size;							
					}
				}
			}			
			else
			{
				if (IsMicroBrowserView)
				{
					IsMicroBrowserView = false;
					// Switching back to Chromium in full screen replaces the hosted control; in
					// windowed mode microBrowser is stopped first, then swapped out.
					if (FullScreen > 0)
					{
						if (webForm.Controls.Count > 0)
							webForm.Controls.RemoveAt(0);
						webForm.Controls.Add(chromeBrowser);
						if (!webForm.Visible)
							webForm.Show(FullScreen);
					}
					else 
					{
						microBrowser.Stop();

						SuspendLayoutForAll();
						if (panelBrowser.Controls.Count > 0)
							panelBrowser.Controls.RemoveAt(0);
						panelBrowser.Controls.Add(chromeBrowser);
						ResumeLayoutForAll();
					}
				}
				else
				{
					if (FullScreen > 0)
					{
						// Chromium already active: it is only re-added when the host has been
						// emptied or the full-screen form is hidden.
						if (!webForm.Visible)
						{
							if (webForm.Controls.Count > 0)
								webForm.Controls.RemoveAt(0);
							webForm.Controls.Add(chromeBrowser);
							webForm.Show(FullScreen);
						}
					}
					else 
					{
						if (panelBrowser.Controls.Count == 0)
						{
							SuspendLayoutForAll();
							panelBrowser.Controls.Add(chromeBrowser);
							ResumeLayoutForAll();
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles a finished probe by branching on its result. Errors with RES_HTTP_AUTH prompt
		/// for HTTP or proxy credentials, RES_SBC_LOGIN prompts for a password cookie,
		/// RES_VPI_LOGIN posts a login, RES_RELOAD re-probes, and anything else loads the page.
		/// </summary>
		private void Target_OnDownloadCompleted(object sender, Target.TargetEventArgs e)
		{
			Target t = (Target)sender;

			Credentials cr = null;
			if (e != null && e.Error != null)
			{
				if (t.Result == Target.ResultCode.RES_HTTP_AUTH)
				{
					string key = t.BaseUrl;
					if (loginBox == null)
						loginBox = new LoginBox(IsValidLicence());
					loginBox.SetSavePassword(false);
					if (t.BaseUrl != null)
					{
						key = t.BaseUrl + (t.IsProxyAuth ? "#Proxy" : "#WWW");
						loginBox.SetServerInfo(t.BaseUrl);
						// Saved credentials are looked up only with a valid licence; otherwise the
						// dialog starts with empty fields.
						if (IsValidLicence())
							cr = Credentials.GetCrentialsWithKey(key);
						if (cr != null)
						{
							loginBox.SetUserName(cr.Username);
							loginBox.SetPassword(cr.Password);
							loginBox.SetSavePassword(true);
						}
						else 
						{
							loginBox.ClearAllFields();
						}
					}
					if (t.getRealm() != null)
						loginBox.SetRealm(t.getRealm());
			
					// Modal; the probe continues only after the user answers.
					loginBox.ShowDialog(this);
					if (loginBox.DialogResult == DialogResult.OK)
					{
						// Credentials go onto the target as proxy or HTTP values; the success
						// branch later copies whichever pair is set into requestHandler and
						// microBrowser.
						if (t.IsProxyAuth)
						{
							t.proxyUsername = loginBox.GetUserName();
							t.proxyPassword = loginBox.GetPassword();
						}
						else
						{
							t.httpUsername = loginBox.GetUserName();
							t.httpPassword = loginBox.GetPassword();
						}
						// A credential entry is added only when none was stored or the user
						// changed name or password; unticking "save" removes the stored entry.
						if (loginBox.IsSavePassword()) 
						{
							if (cr == null 
								|| !loginBox.GetUserName().Equals(cr.Username)
								|| !loginBox.GetPassword().Equals(cr.Password))
							{
								Credentials.Add(new Credentials(key, loginBox.GetUserName(), loginBox.GetPassword()));
							}
						}
						else if (cr != null) 
						{
							Credentials.Remove(cr);
						}
						
						// The same target re-probes its Href, now carrying the entered
						// credentials.
						t.StartUrlJump(t.Href);
					}
					else if (loginBox.DialogResult == DialogResult.Cancel)
					{
						labelStatus.Text = "";
					}
					
				}
				else
				{
					// Any other error only updates the status line; nothing is loaded.
					labelStatus.Text = Strings.ErrorIs + " " + e.Error.Message;
				}
			}
			else if (t.Result == Target.ResultCode.RES_SBC_LOGIN)
			{
				// Password-only login: the key ends in "#SBC" and no user name is stored.
				string key = t.BaseUrl + "#SBC";
				loginBox = new LoginBox(IsValidLicence());
				loginBox.UsePasswordOnly();
				if (t.BaseUrl != null)
				{
					loginBox.SetServerInfo(t.BaseUrl);
					if (IsValidLicence())
						cr = Credentials.GetCrentialsWithKey(key);
					if (cr != null)
					{
						loginBox.SetPassword(cr.Password);
						loginBox.SetSavePassword(true);
					}
				}
				if (t.getRealm() != null)
					loginBox.SetRealm(t.getRealm());
			
				loginBox.ShowDialog(this);
				if (loginBox.DialogResult == DialogResult.OK)
				{					
					string newPwd = loginBox.GetPassword();
					if (loginBox.IsSavePassword()) 
					{
						if (cr == null || !newPwd.Equals(cr.Password))
						{
							Credentials.Add(new Credentials(key, null, newPwd));
						}
					}
					else if (cr != null)
					{
						Credentials.Remove(cr);
					}

					// The password becomes a cookie in upper case. For example, "abc" gives
					// "pwd=ABC", and an empty password gives an empty cookie.
					t.Cookie = newPwd.Length > 0 ? ("pwd=" + newPwd.ToUpper()) : "";
					t.StartUrlJump(t.Href);
				}
				else if (loginBox.DialogResult == DialogResult.Cancel)
				{
					labelStatus.Text = "";
				}
				// Dropped so the next password prompt starts from a fresh dialog.
				loginBox = null;
			}
			else if (t.Result == Target.ResultCode.RES_VPI_LOGIN)
			{
				string key = t.BaseUrl + "#VPI";
				if (loginBox == null)
					loginBox = new LoginBox(IsValidLicence());
				if (t.BaseUrl != null)
				{
					loginBox.SetServerInfo(t.BaseUrl);
					if (IsValidLicence())
						cr = Credentials.GetCrentialsWithKey(key);
					if (cr != null) 
					{
						loginBox.SetUserName(cr.Username);
						loginBox.SetPassword(cr.Password);
						loginBox.SetSavePassword(true);
					}
					else 
					{
						loginBox.ClearAllFields();
					}
				}
				if (t.getRealm() != null)
					loginBox.SetRealm(t.getRealm());
			
				loginBox.ShowDialog(this);
				if (loginBox.DialogResult == DialogResult.OK)
				{
					if (loginBox.IsSavePassword()) 
					{
						if (cr == null 
							|| !loginBox.GetUserName().Equals(cr.Username)
							|| !loginBox.GetPassword().Equals(cr.Password))
						{
							Credentials.Add(new Credentials(key, loginBox.GetUserName(), loginBox.GetPassword()));
						}
					}
					else if (cr != null) 
					{
						Credentials.Remove(cr);
					}
					
					// Instead of re-probing, the target sends the login itself; its completion
					// returns here with a new result.
					t.SendVpiLoginRequest(loginBox.GetUserName(), loginBox.GetPassword());
				}
				else if (loginBox.DialogResult == DialogResult.Cancel)
				{
					labelStatus.Text = "";
				}
				
			} 
			else if (t.Result == Target.ResultCode.RES_RELOAD)
			{
				// The target asked for a reload, so the same URL is probed again without user
				// input.
				labelStatus.Text = Strings.Loading;
				t.StartUrlJump(t.Href);
			}
            else
            {
            	// Reaching here means the probe succeeded; credentials changed during prompts are
            	// saved now.
            	if (Credentials.Modified)
					Credentials.SaveTo(GetAppDataPath(Credentials.DefaultFileName));

				lastUrlLoad = t.Href;
				txtUrl.Text = t.Href;

            	NoContent = false;

            	bool bMicroBrowserIsNeed;
            	// A forced mode overrides detection; in AUTO_DETECT the probe's IsApplet decides.
            	// For example, an applet page in AUTO_DETECT opens in microBrowser.
            	if (AutoDetectMode == Station.StartMode.FORCE_HTML5)
            		bMicroBrowserIsNeed = false;
            	else if (AutoDetectMode == Station.StartMode.FORCE_MICROBROWSER)
            		bMicroBrowserIsNeed = true;
            	else bMicroBrowserIsNeed = t.IsApplet;
            	
            	// Each credential pair is copied only when both name and password are set, into
            	// both browsers, so either one can authenticate.
            	if (t.proxyUsername != null && t.proxyPassword != null)
				{
					requestHandler.SetCredentials(t.proxyUsername, t.proxyPassword, true);
					microBrowser.SetCredentials(t.proxyUsername, t.proxyPassword, true);
				}
            	if (t.httpUsername != null && t.httpPassword != null)
				{
					requestHandler.SetCredentials(t.httpUsername, t.httpPassword, false);
					microBrowser.SetCredentials(t.httpUsername, t.httpPassword, false);
				}
				if (t.Cookie != null)
				{
					requestHandler.SetCookie(t.Cookie);
					microBrowser.SetCookie(t.Cookie, null);
				}
				// Auto-scale applies only to microBrowser, so its checkbox is enabled only in that
				// view.
				if (bMicroBrowserIsNeed)
				{
					ShowMicroBrowser(true);
					cbAutoScale.Enabled = true;
					microBrowser.Load(t.Href);
				}
				else
				{
					ShowMicroBrowser(false);
					cbAutoScale.Enabled = false;
					chromeBrowser.Load(t.Href);
				}
				labelStatus.Text = "";
			}
		}
		
		/// <summary>
		/// The last URL loaded after a successful probe; error code 1 from microBrowser is left off
		/// the status line once this is set.
		/// </summary>
		string lastUrlLoad;
		/// <summary>
		/// A URL jump from microBrowser is ignored unless it is an absolute URI. A different URL
		/// starts a new probe that keeps existing credentials; the URL already shown is confirmed
		/// back to microBrowser.
		/// </summary>
		private void MicroBrowser_OnEvent(object sender, MicroBrowser.MicroBrowserEventArgs e)
		{
			switch (e.Event)
			{
				case MicroBrowser.UPD_URLJUMP:
					{
						string newUrl = e.Message;
						if (!Uri.IsWellFormedUriString(newUrl, UriKind.Absolute))
						{
							System.Console.WriteLine("Invalid URL [" + newUrl + "]");
							return;
						}

						System.Console.WriteLine("MB URL: " + newUrl);
						if (!newUrl.Equals(txtUrl.Text))
						{
							txtUrl.Text = newUrl;
							StartLoading(txtUrl.Text, false);
						}
						else
						{
							microBrowser.ConfirmUrlJump();
						}
						break;
					}
				case MicroBrowser.UPD_VIEWJUMP:
					System.Console.WriteLine("MB TEQ: " + e.Message);
					break;
			}
			
			// Error codes are logged to the console; code 1 after an earlier load is otherwise
			// silent, while every other code is shown on the status line.
			if (e.ErrorCode != 0)
			{
				System.Console.WriteLine("MB Error: " + e.ErrorCode);
				if (e.ErrorCode == 1 && lastUrlLoad != null)
				{
				}
				else
				{
					labelStatus.Text = string.Format("{0} MicroBrowser error code {1}", Strings.ErrorIs, e.ErrorCode);
				}
			}
		}

		/// <summary>
		/// CEF raises this off the UI thread, so each button update is marshalled with Invoke when
		/// required.
		/// </summary>
		private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (backButton.InvokeRequired)
            {
                var d = new SetBooleanDelegate(SetBackwardsEnabled);
                Invoke(d, new object[] { e.CanGoBack });
            }
            else
            {
            	backButton.Enabled = e.CanGoBack;
            }

            if (forewardButton.InvokeRequired)
            {
                var d = new SetBooleanDelegate(SetForwardsEnabled);
                Invoke(d, new object[] { e.CanGoForward });
            }
            else
            {
                forewardButton.Enabled = e.CanGoForward;
            }
        }

		/// <summary>
		/// Delegate shape for marshalling the back/forward enable calls.
		/// </summary>
		private delegate void SetBooleanDelegate(bool enabled);
        private void SetBackwardsEnabled(bool enabled)
        {
        	backButton.Enabled = enabled;
        }
        private void SetForwardsEnabled(bool enabled)
        {
        	forewardButton.Enabled = enabled;
        }

		/// <summary>
		/// Calls itself through labelStatus.Invoke when off the UI thread; the second call then
		/// takes the direct branch.
		/// </summary>
		private void WriteStatusTextSafe(string text)
		{
			if (labelStatus.InvokeRequired)
			{
				var d = new SafeCallDelegate(WriteStatusTextSafe);
				labelStatus.Invoke(d, new object[] { text });
			}
			else
			{
				labelStatus.Text = text;
			}

		}

		private delegate void SafeCallDelegate(string text);

		/// <summary>
		/// Also raised off the UI thread, hence the marshalled status write.
		/// </summary>
		private void ChromeBrowser_LoadError(object sender, LoadErrorEventArgs e)
		{
			Console.WriteLine("Load Error:" + e.ErrorCode + ";" + e.ErrorText);
			string s = string.Format("{0} Cef Error Code {1}; {2}", Strings.ErrorIs, e.ErrorCode, e.ErrorText);
			WriteStatusTextSafe(s);
		}

		/// <summary>
		/// The language is persisted and the application restarted, so the new culture applies from
		/// startup; an empty string selects the system language.
		/// </summary>
		private void ChangeLanguage(string lang)
		{
			Properties.Settings.Default.Language = lang;
			Properties.Settings.Default.Save();

			Application.Restart();
		}
		private void systemToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			ChangeLanguage("");
		}

		private void englishToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ChangeLanguage("en-US");
		}

		private void frenchToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ChangeLanguage("fr-FR");
		}
		
		private void germanToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ChangeLanguage("de-DE");
		}
		
		
		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// A separate about box is shown so the cached AboutBox used for the app name is left
			// untouched.
			AboutBox1 aBox = new AboutBox1();

			aBox.ShowDialog();
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			// Both name and URL are required; the new station goes to the end of the list and
			// focus returns to the name box.
			if (string.IsNullOrEmpty(txtName.Text) || string.IsNullOrEmpty(txtUrl.Text))
				return;
				
			Modified = true;

			Station tag = new Station(txtName.Text, txtUrl.Text);
			ListViewItem lvi = new ListViewItem(tag.Name);

			lvi.SubItems.Add(tag.Href);
			lvi.Tag = tag;
			listView.Items.Add(lvi);
			
			txtName.Focus();
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			DeleteItems();
		}
		/// <summary>
		/// Dispatches on selection size and returns true only if something was deleted after
		/// confirmation.
		/// </summary>
		private bool DeleteItems()
		{
			if (listView.Items.Count > 0) 
			{
	            if (listView.SelectedItems.Count == 1)
				{
					return DeleteItem(listView.SelectedItems[0]);
				}
	            else if (listView.SelectedItems.Count > 1)
				{
					return DeleteMultipleItems();
				}
			}
			return false;
		}
		
		private bool DeleteItem(ListViewItem item)
		{
			Station tag = (Station)item.Tag;
			DialogResult dr = MessageBox.Show(
				Strings.DeleteEntry + "\n\n" + item.Text + "\n" + tag.Href, 
				GetAppName(), 
				MessageBoxButtons.YesNo, 
				MessageBoxIcon.Question);
				
			if (dr == DialogResult.Yes)
			{
				// After removal, the item that took the deleted one's place is selected, or the
				// previous one if it was the last. For example, deleting index 2 of 3 selects
				// index 1.
				int idx = item.Index;
				listView.Items.Remove(item);
				if (idx >= listView.Items.Count)
					idx--;
				if (idx >= 0 && idx < listView.Items.Count)
				{
					listView.Items[idx].Selected = true;
					listView.Select();
				}
				Modified = true;
				return true;
			}
			return false;
		}
		private bool DeleteMultipleItems()
		{
			// The prompt's format string receives the number of selected items.
			string msg = string.Format(Strings.DeleteMultipleItems, listView.SelectedItems.Count);
			DialogResult dr = MessageBox.Show(
				msg, 
				GetAppName(), 
				MessageBoxButtons.YesNo, 
				MessageBoxIcon.Warning);
				
			if (dr == DialogResult.Yes)
			{
	            foreach (ListViewItem item in listView.SelectedItems)
				{
					listView.Items.Remove(item);
				}
	            
				Modified = true;
				return true;
			}
			return false;			
		}
		
		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Picking a station copies its name, URL and start mode into the editor and makes it
			// SelectedStation.
			if (listView.SelectedItems.Count == 0)
				return;
			ListViewItem item = listView.SelectedItems[0];
			
			txtName.Text = item.Text;
			txtUrl.Text = item.SubItems[1].Text;

			Station tag = item.Tag as Station;
			if (tag != null)
			{
				SelectedStation = tag;
				SetAutoDetectMode((int)tag.Start_mode);

				// The handler is detached while the checkbox is set from whether this URL is the
				// saved auto-start URL; otherwise setting it would rewrite the auto-start
				// settings.
				cbAutoStart.CheckedChanged -= new System.EventHandler(this.cbAutoStart_CheckedChanged);

				cbAutoStart.Checked = txtUrl.Text.Equals(Properties.Settings.Default.StationURL);
				cbAutoStart.CheckedChanged += new System.EventHandler(this.cbAutoStart_CheckedChanged);
			}
		}

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			// Double-click connects to the selected station as a new target.
			ListViewItem item = listView.SelectedItems[0];
			
			txtName.Text = item.Text;
			txtUrl.Text = item.SubItems[1].Text;
			
			StartLoading(txtUrl.Text, true);
		}
		
		/// <summary>
		/// Keyboard commands for the list: Enter connects, Escape clears the selection, Ctrl+A
		/// selects all, Delete deletes, Ctrl+Up/Down and Ctrl+PageUp/PageDown reorder, and F2
		/// renames.
		/// </summary>
		private void listView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				if (listView.SelectedItems.Count > 0)
				{
					ListViewItem item = listView.SelectedItems[0];
					
					txtName.Text = item.Text;
					txtUrl.Text = item.SubItems[1].Text;
	
					e.Handled = true;
					StartLoading(txtUrl.Text, true);
				}
			}
			else if (e.KeyCode == Keys.Escape)
			{
				foreach (ListViewItem item in listView.Items)
				{
					item.Selected = false;
				}
				SelectedStation = null;
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.A)
			{
				foreach (ListViewItem item in listView.Items)
				{
					item.Selected = true;
				}
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Delete)
			{
				if (listView.SelectedItems.Count > 0)
				{
					DeleteItems();
				}
				e.Handled = true;
			}	
			else if (e.Control && e.KeyCode == Keys.Up)
			{
				ListViewItem item = listView.SelectedItems.Count > 0 ? listView.SelectedItems[0] : null;
				if (item != null && (item.Index > 0))
				{
					// Moves one place up by removing and reinserting. For example, the item at
					// index 3 is reinserted at 2.
					int newIndex = item.Index - 1;
					listView.Items.Remove(item);
                    listView.Items.Insert(newIndex, item);
					Modified = true;
				}
			}
			else if (e.Control && e.KeyCode == Keys.Prior)
			{
				ListViewItem item = listView.SelectedItems.Count > 0 ? listView.SelectedItems[0] : null;
				if (item != null && (item.Index > 0))
				{
					// Ctrl+PageUp moves the item to the top.
					listView.Items.Remove(item);
                    listView.Items.Insert(0, item);
					Modified = true;
				}
			}
			else if (e.Control && e.KeyCode == Keys.Down)
			{
				ListViewItem item = listView.SelectedItems.Count > 0 ? listView.SelectedItems[0] : null;
				// Moves only when a next item exists; for example, in a list of 4 the item at
				// index 3 stays put.
				if (item != null && (item.Index >= 0) && (item.Index + 1 < listView.Items.Count))
				{
					int newIndex = item.Index + 1;
					listView.Items.Remove(item);
                    listView.Items.Insert(newIndex, item);
					Modified = true;
				}
			}
			else if (e.Control && e.KeyCode == Keys.Next)
			{
				ListViewItem item = listView.SelectedItems.Count > 0 ? listView.SelectedItems[0] : null;
				if (item != null && (item.Index >= 0) && (item.Index + 1 < listView.Items.Count))
				{
					// Ctrl+PageDown moves the item to the end.
					listView.Items.Remove(item);
					listView.Items.Add(item);
					Modified = true;
				}
			}
			else if (e.KeyData == Keys.F2 && listView.SelectedItems.Count > 0)
			{
				if (listView.SelectedItems.Count > 0)
				{
					listView.SelectedItems[0].BeginEdit();
					e.Handled = true;
				}
			}
	    	else 
	    	{
	    	}
		}

		/// <summary>
		/// Label is null when the edit was cancelled; an unchanged name does not mark the list
		/// modified.
		/// </summary>
		void ListView_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			if (e.Label != null)
			{
				ListViewItem item = listView.Items[e.Item];
				Station tag = (Station)item.Tag;
				if (!e.Label.Equals(tag.Name))
				{
					tag.Name = e.Label;
					Modified = true;
				}
			}
		}

		/// <summary>
		/// Enter in the URL box connects as a new target.
		/// </summary>
		private void txtUrl_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				StartLoading(txtUrl.Text, true);
				e.Handled = true;
			}
		}

		/// <summary>
		/// The name and URL are saved only while checked; unchecking blanks them. The current mode
		/// is saved in both cases.
		/// </summary>
		private void cbAutoStart_CheckedChanged(object sender, EventArgs e)
		{
			Properties.Settings.Default.AutoStart = cbAutoStart.Checked;
			Properties.Settings.Default.StationName = cbAutoStart.Checked ? txtName.Text : "";
			Properties.Settings.Default.StationURL = cbAutoStart.Checked ? txtUrl.Text : "";
			Properties.Settings.Default.AutoDetectMode = (int)AutoDetectMode;
			Properties.Settings.Default.Save();
		}

		/// <summary>
		/// Flags 0, 1 and 2 map to no scaling, keep ratio, and stretch; other values return without
		/// any change. The setting is saved only when it differs, and a visible microBrowser
		/// reloads to apply it.
		/// </summary>
		private void SetMicroBrowserAutoScale(int flag)
        {
			switch (flag)
			{
				case 0: 
					microBrowser.autoScaleMode = MicroBrowser.AutoScaleMode.NO_SCALE; 
					break;
				case 1: 
					microBrowser.autoScaleMode = MicroBrowser.AutoScaleMode.SCALE_RATIO; 
					break;
				case 2: 
					microBrowser.autoScaleMode = MicroBrowser.AutoScaleMode.STRETCH;
					break;
				default: return;
			}

			if (flag != Properties.Settings.Default.AutoScale)
			{
				Properties.Settings.Default.AutoScale = flag;
				Properties.Settings.Default.Save();
			}

			if (IsMicroBrowserView)
			{
				microBrowser.Reload();
			}			
		}

		/// <summary>
		/// The checkbox can only select 0 or 1, and its icon changes to match.
		/// </summary>
		private void cbAutoScale_CheckedChanged(object sender, EventArgs e)
		{
			SetMicroBrowserAutoScale(cbAutoScale.Checked ? 1 : 0);
			cbAutoScale.Image = cbAutoScale.Checked ? Properties.Resources.ScaleDown : Properties.Resources.ScaleUp;
		}
		private void ClearAll()
		{
			if (listView.Items.Count > 0) 
			{
				// The items are copied into an ArrayList first so they can be removed while
				// iterating.
				foreach (ListViewItem item in new System.Collections.ArrayList(listView.Items)) 
				{
					listView.Items.Remove(item);
					item.Tag = null;
				}
			}

			txtName.Text = "Station";
			txtUrl.Text = "http://192.168.1.2/";
			// Unchecking here also fires cbAutoStart_CheckedChanged if it was checked, which
			// clears the saved auto-start station.
			cbAutoStart.Checked = false;
			
			Modified = true;
		}
		
		/// <summary>
		/// Modified is cleared only when SaveStations returns 0.
		/// </summary>
		private void SaveDocument(string filePath)
		{
			if (Station.SaveStations(filePath, listView) == 0)
				Modified = false;
		}
		private void SaveDocument()
		{
			SaveDocument(GetAppDataPath("MB_STATION.xml"));
		}

		/// <summary>
		/// Returns false only on Cancel; No discards the changes and lets the caller continue.
		/// </summary>
		private bool SaveModificationsIfNeed()
		{
			if (Modified)
			{
				DialogResult dr = MessageBox.Show(
					Strings.SaveDocument, 
					GetAppName(), 
					MessageBoxButtons.YesNoCancel, 
					MessageBoxIcon.Question);
				if (dr == DialogResult.Cancel)
					return false;
				if (dr == DialogResult.Yes)
					SaveDocument();
			}
			return true;
		}

		private void newToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!SaveModificationsIfNeed())
				return;
				
			ClearAll();
		}

		/// <summary>
		/// Stations from the chosen file are loaded into listView; the list counts as modified when
		/// at least one was loaded.
		/// </summary>
		private void importToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = "XML Files|*.xml";
			ofd.ValidateNames = true;
			ofd.Multiselect = false;

			using (OpenFileDialog dlg = ofd)
			{
				dlg.FileName = "MB_STATION.xml";
				if (dlg.ShowDialog() == DialogResult.OK)	
				{
					if (Station.LoadStations(dlg.FileName, listView) > 0)
						Modified = true;
				}
			}
		}

		private void saveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveDocument();
		}

		/// <summary>
		/// Export writes the current list to any chosen path through the same SaveDocument, so it
		/// also clears Modified on success.
		/// </summary>
		private void exportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Filter = "XML Files|*.xml";
			sfd.ValidateNames = true;

			using (SaveFileDialog dlg = sfd)
			{
				dlg.FileName = "MB_STATION.xml";
				if (dlg.ShowDialog() == DialogResult.OK)
					SaveDocument(dlg.FileName);				
			}
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Runs once at process exit, after every ChromiumWebBrowser use.
		/// </summary>
		private void Application_ApplicationExit(object sender, EventArgs e)
		{
			Cef.Shutdown();
		}

		/// <summary>
		/// The values must match the order in which listView_MouseClick adds menu items, because
		/// the clicked item's index is cast to this type.
		/// </summary>
		public enum ListViewContaxtMenuAction 
		{
			NO_ACTION = -1,
			MOVE_TO_TOP = 0,
			MOVE_UP = 1,
			MOVE_DOWN = 2,
			MOVE_TO_BOTTOM = 3,
			DELETE = 4
		};

		/// <summary>
		/// Each right-click builds a new menu whose items carry the click point in Tag. The menu
		/// disposes itself through BeginInvoke after closing, so disposal happens after the close
		/// event finishes.
		/// </summary>
		private void listView_MouseClick(object sender, MouseEventArgs e)
		{
			MouseButtons btn = e.Button;
			if (btn != MouseButtons.Right)
				return;

			ContextMenuStrip cms = new ContextMenuStrip();
			ToolStripItem tsi;
			tsi = cms.Items.Add(Strings.MoveToTop);
			tsi.Tag = e.Location;
			tsi = cms.Items.Add(Strings.MoveUp);
			tsi.Tag = e.Location;
			tsi = cms.Items.Add(Strings.MoveDown);
			tsi.Tag = e.Location;
			tsi = cms.Items.Add(Strings.MoveToBottom);
			tsi.Tag = e.Location;
			tsi = cms.Items.Add(Strings.DeleteItem);
			tsi.Tag = e.Location;
            
			cms.Show(Cursor.Position);
			cms.ItemClicked += new ToolStripItemClickedEventHandler(listViewContexMenu_ItemClicked);
			cms.Closed += delegate { BeginInvoke(new Action(cms.Dispose)); };
		}

		private void listViewContexMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			ToolStripItem tsi = e.ClickedItem;
			// The clicked item's position becomes the action, and the stored point is hit-tested
			// to find the list row under the original click.
			ListViewContaxtMenuAction action = (ListViewContaxtMenuAction)tsi.Owner.Items.IndexOf(tsi);
			ListViewHitTestInfo hti = listView.HitTest((Point)(tsi.Tag));
			if (hti == null || hti.Item == null)
				return;

			int idx = hti.Item.Index;
			System.Console.WriteLine("Action " + action + " on Item " + idx);
			ContextMenuStrip cms = (ContextMenuStrip)sender;
			cms.Visible = false;

			switch (action)
			{
				case ListViewContaxtMenuAction.MOVE_TO_TOP:
					if (idx > 0)
					{
						listView.Items.Remove(hti.Item);
                        listView.Items.Insert(0, hti.Item);
						Modified = true;
					}
					break;
				case ListViewContaxtMenuAction.MOVE_TO_BOTTOM:
					if (idx < listView.Items.Count - 1)
					{
						listView.Items.Remove(hti.Item);
						listView.Items.Add(hti.Item);
						Modified = true;
					}
					break;
				case ListViewContaxtMenuAction.MOVE_UP:
					// Move up reinserts at one index lower; for example, the item at 3 goes to 2,
					// and at 0 nothing happens.
					idx--;
					if (idx >= 0)
					{
						listView.Items.Remove(hti.Item);
                        listView.Items.Insert(idx, hti.Item);
						Modified = true;
					}
					break;
				case ListViewContaxtMenuAction.MOVE_DOWN:
					idx++;
					if (idx < listView.Items.Count)
					{
						listView.Items.Remove(hti.Item);
                        listView.Items.Insert(idx, hti.Item);
						Modified = true;
					}
					break;
				case ListViewContaxtMenuAction.DELETE:
					// Delete works on the current selection, not only on the row under the click.
					DeleteItems();
					break;
			}
		}
        
		/// <summary>
		/// The entry assembly's version is part of the registry checksum in checkForUpdate, so a
		/// new version gives a different checksum.
		/// </summary>
		public string GetVersion()
		{
			Assembly asm = Assembly.GetEntryAssembly();
			AssemblyName an = asm.GetName();
			Version version = an.Version;
			return version.ToString();
		}
		
		private string getSimKey()
		{
			string toEncrypt;
			DateTime now = DateTime.Now;

			// Built from today's day, month and year, so the hash passed to SetSimKey changes
			// every calendar day.
			toEncrypt = string.Format("zfg89374hcsad2ekdj09qDAY{0:D2}erzz92kj9d02sd28skdMONTH{1:D2}cwez2838kssnlbfuo898YEAR{2:D2}", now.Day, now.Month, now.Year);
			return EasyMD5.Hash(toEncrypt);
		}

		/// <summary>
		/// A licence counts only if the file in the app data folder loads with a positive result
		/// and then validates.
		/// </summary>
		private bool checkLicenceKey()
		{
			Licence l = new Licence();
			if (l.LoadFrom(GetAppDataPath("licence")) > 0)
			{
				return l.IsValid();
			}
			return false;
		}

		public bool IsValidLicence()
		{
			return !bShowAds;
		}

		/// <summary>
		/// Retry restarts the application so MainForm_Load re-reads the licence file.
		/// </summary>
		public void OpenLicenceForm()
		{
			LicenceForm f = new LicenceForm(GetAppDataPath("licence"));
			DialogResult dr = f.ShowDialog();
			if (dr == DialogResult.Retry)
			{
				Application.Restart();
			}
		}

		/// <summary>
		/// Returns true only when the registry checksum does not match and the current time lies
		/// outside the validity window, in which case the caller opens the update page and closes.
		/// A match skips all prompts; a first start inside the window shows a thank-you and writes
		/// the install date and checksum.
		/// </summary>
		private bool checkForUpdate()
		{
			DateTime now = DateTime.Now;
			if (DateTime.Compare(now, BegValidityDate) < 0)
			 	bCheckForUpdate = true;
			else if (DateTime.Compare(now, EndValidityDate) > 0)
				bCheckForUpdate = true;
			else
				bCheckForUpdate = false;

			// This serial is combined with the install date and the version, so a stored checksum
			// matches only on the same volume with the same version.
			var mainboardID = MicroBrowser.GetVolumeSerial(null);
			// CreateSubKey opens the key under the current user, creating it if missing, so the
			// reads below work on a first run.
			Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
				"Software\\ValtaVo\\AutomationBrowser\\Settings");
			string sInstDate = (string)rk.GetValue("InstallationDate");
			string sSum = (string)rk.GetValue("sum");
			bool firstMessage = false;
			if (sInstDate != null && sSum != null)
			{
				DateTime dt;
				if (DateTime.TryParse(sInstDate, out dt))
				{
					string toEncrypt = sInstDate + ":" + mainboardID + ":" + GetVersion();
					string sCheckSum = EasyMD5.Hash(toEncrypt);
					// The checksum is recomputed from the stored date string exactly as written,
					// so an unparsable date or an altered value leaves firstMessage false.
					firstMessage = sCheckSum.Equals(sSum);
				}
			}

			if (!firstMessage)
			{
				if (bCheckForUpdate)
				{
					MessageBox.Show(
						Strings.UpdateIsNeed, 
						GetAppName(), 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Warning);
				}
				else
				{
					MessageBox.Show(
						Strings.ThankYouForUsingApp, 
						GetAppName(), 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Information);

					// The date is written as yyyy/MM/dd and hashed with the serial and version; on
					// the next start the same values reproduce the hash and no message appears.
					sInstDate = now.ToString("yyyy/MM/dd");
					string toEncrypt = sInstDate + ":" + mainboardID + ":" + GetVersion();
					rk.SetValue("InstallationDate", sInstDate);
					rk.SetValue("sum", EasyMD5.Hash(toEncrypt));
					
					bShowAds = true;
				}
			}
			else 
			{
				
			}
			rk.Close();

			return firstMessage ? false : bCheckForUpdate;
		}
        
		/// <summary>
		/// Shows the next snippet and wraps: with 19 entries, after showing index 18 the index
		/// reaches 19 and resets to 0.
		/// </summary>
		private void timerForAds_Tick(object sender, EventArgs e)
		{
			if (bShowAds)
			{
				webAds.DocumentText = adsContents[adsIndex++];
				if (adsIndex >= adsContents.Length)
					adsIndex = 0;
			}
		}

		private void webAds_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			// Navigations whose URL doesn't begin with "http", such as the page load that setting
			// DocumentText causes, proceed normally inside the ad pane.
			if (e.Url == null)
				return;
			
			string url = e.Url.ToString();
			if (url.StartsWith("http"))
			{
				// A clicked ad link is probed as a new station in the main browser area, and its
				// navigation inside the ad pane is cancelled.
				StartLoading(e.Url.ToString(), true);
				e.Cancel = true;
			}
		}
		
		private void backButton_Click(object sender, EventArgs e)
		{
			// microBrowser has no history here, so back and forward act only on Chromium.
			if (IsMicroBrowserView)
			{
			}
			else
				if (Browser.CanGoBack)
			{
            	Browser.Back();
			}
		}
		
		private void forewardButton_Click(object sender, EventArgs e)
        {
			if (IsMicroBrowserView)
			{
			}
			else
				if (Browser.CanGoForward)
            {
                Browser.Forward();
            }
		}

		// BEGIN Licence
		private void licenceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OpenLicenceForm();
		}
		// END Licence

		private long LastScreenSelectTimeMS;
		/// <summary>
		/// Ignored without a licence, before any page has loaded, or for a screen whose menu item
		/// is disabled. A different screen while in full screen moves webForm there; the same
		/// screen, or windowed mode, toggles full screen.
		/// </summary>
		private void SelectScreen(int screenNr)
		{
			if (!IsValidLicence()) return;
			if (NoContent) return;
			if (screenNr == 1 && !fullScreenToolStripMenuItem.Enabled) return;
			if (screenNr == 2 && !fullScreen2ToolStripMenuItem.Enabled) return;
			if (screenNr == 3 && !fullScreen3ToolStripMenuItem.Enabled) return;
			
			long ms = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
			// Calls within 120 ms are dropped; for example, a call at 1100 ms after one at 1000 ms
			// is ignored because 1120 > 1100.
			if (LastScreenSelectTimeMS + 120 > ms) //avoid doubletouch
				return;
			LastScreenSelectTimeMS = ms;

			if (FullScreen > 0 && FullScreen != screenNr)
			{
				webForm.Hide();
				FullScreen = screenNr;
				webForm.Show(screenNr);
			}
			else
			{
				ToggleFullScreen(screenNr);
			}
		
			// The menu checks are refreshed from FullScreen after either path.
			fullScreenToolStripMenuItem.Checked = (FullScreen == 1);
			fullScreen2ToolStripMenuItem.Checked = (FullScreen == 2);
			fullScreen3ToolStripMenuItem.Checked = (FullScreen == 3);
		}

		// BEGIN FULLSCREEN
		private void ToggleFullScreen(int screenNr)
		{
			// Full screen turns off when already on; otherwise it turns on for screenNr. The
			// browser is moved only if webForm's visibility actually needs to change.
			FullScreen = FullScreen > 0 ? 0 : screenNr;
			if (FullScreen > 0)
			{
				if (!webForm.Visible)
				{
					SwitchWindow(true);
					webForm.Show(FullScreen);
				}
			}
			else 
			{
				if (webForm.Visible)
				{
					SwitchWindow(false);
					webForm.Hide();
				}
			}
		}

		private void fullScreenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (IsValidLicence())
			{
				SelectScreen(1);
				// The resulting FullScreen is saved so auto-start can restore it; without a
				// licence the licence dialog opens instead.
				Properties.Settings.Default.FullScreen = FullScreen;
				Properties.Settings.Default.Save();
			}
			else
			{
				OpenLicenceForm();
			}
		}
		private void fullScreen2ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (IsValidLicence())
			{
				SelectScreen(2);
				Properties.Settings.Default.FullScreen = FullScreen;
				Properties.Settings.Default.Save();
			}
			else
			{
				OpenLicenceForm();
			}
		}
		private void fullScreen3ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (IsValidLicence())
			{
				SelectScreen(3);
				Properties.Settings.Default.FullScreen = FullScreen;
				Properties.Settings.Default.Save();
			}
			else
			{
				OpenLicenceForm();
			}
		}
		
		/// <summary>
		/// Re-evaluated every second so menu items follow monitors being attached or removed.
		/// </summary>
		private void timerForScreen_Tick(object sender, EventArgs e)
		{
			fullScreenToolStripMenuItem.Enabled = Screen.AllScreens.Length >= 1;
			fullScreen2ToolStripMenuItem.Enabled = Screen.AllScreens.Length >= 2;
			fullScreen3ToolStripMenuItem.Enabled = Screen.AllScreens.Length >= 3;
		}
		// END FULLSCREEN
		

        private void ChromeBrowser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
			// Alt+F11 and Alt+F12 pick screens 1 and 2; screen 3 takes Alt+F13 or Alt+Shift+F1.
			if (e.Alt)
			{
				if (e.KeyCode == Keys.F11)
	        	    SelectScreen(1);
	        	else if (e.KeyCode == Keys.F12)
	        	    SelectScreen(2);
	        	else if (e.KeyCode == Keys.F13 || (e.Shift && e.KeyCode == Keys.F1))
	        	    SelectScreen(3);
	        }
        }

        /// <summary>
        /// Same shortcuts while microBrowser has focus.
        /// </summary>
        private void MicroBrowser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
			if (e.Alt)
			{
				if (e.KeyCode == Keys.F11)
	        	    SelectScreen(1);
	        	else if (e.KeyCode == Keys.F12)
	        	    SelectScreen(2);
	        	else if (e.KeyCode == Keys.F13 || (e.Shift && e.KeyCode == Keys.F1))
	        	    SelectScreen(3);
	        }
        }
        
        /// <summary>
        /// Characters go to microBrowser only while it is the active view.
        /// </summary>
        private void MicroBrowser_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (IsMicroBrowserView)
            {
                microBrowser.SetKeyChar(e.KeyChar);
            }
        }

        private void MainForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            MicroBrowser_KeyPress(sender, e);
        }
        
		/// <summary>
		/// With a list selection, F2 and Escape are left to the list for renaming and deselecting
		/// instead of going to microBrowser.
		/// </summary>
		private void MainForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (listView.SelectedItems.Count > 0 && 
			    (e.KeyCode == Keys.F2 || e.KeyCode == Keys.Escape))
				return;
			HandleKeyEvents(e, true);
		}

		private void MainForm_KeyUp(object sender, KeyEventArgs e)
		{
			if (listView.SelectedItems.Count > 0 && 
			    (e.KeyCode == Keys.F2 || e.KeyCode == Keys.Escape))
				return;
				
			HandleKeyEvents(e, false);
		}
		
		/// <summary>
		/// Keys in the full-screen window take the same route as keys in the main form.
		/// </summary>
		private void WebForm_KeyDown(object sender, KeyEventArgs e)
		{
			HandleKeyEvents(e, true);
		}

		private void WebForm_KeyUp(object sender, KeyEventArgs e)
		{
			HandleKeyEvents(e, false);
		}

		/// <summary>
		/// Forwards both key-down and key-up to microBrowser only while it is the active view;
		/// otherwise they are dropped here.
		/// </summary>
		private void HandleKeyEvents(KeyEventArgs e, bool isDown)
		{
			if (IsMicroBrowserView)
			{
				microBrowser.KeyEvents(e, isDown);
			}
		}
		/// <summary>
		/// Returning false leaves every key to Chromium's own handling.
		/// </summary>
		public bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            bool handled = false;
            return handled;
        }
        /// <summary>
        /// Turns a CEF key event into the matching Windows message and runs it through
        /// Application.FilterMessage and the control's PreProcessControlMessage on the UI thread,
        /// so form-level key handling sees keys typed in Chromium. Tab is returned unhandled
        /// straight away.
        /// </summary>
        public bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            var handled = false;
            isKeyboardShortcut = false;
            //try to handling the keydown event prevents the char event from happening
            //this way we can unhandle the event
            if (windowsKeyCode == (int)Keys.Tab)
            {
                return handled;
            }

            var control = browserControl as Control;
            var msgType = 0;
            switch (type) {
                case KeyType.RawKeyDown:
                    if (isSystemKey) {
                        msgType = 0x0104; //WM_SYSKEYDOWN
                    }else {
                        msgType = 0x0100; //WM_KEYDOWN
                    }
                    break;
                case KeyType.KeyUp:
                    if (isSystemKey) {
                        msgType = 0x0105; //WM_SYSKEYUP
                    }else {
                        msgType = 0x0101; //WM_KEYUP
                    }
                    break;
                case KeyType.Char:
                    if (isSystemKey) {
                        msgType = 0x0106; //WM_SYSCHAR
                    }else {
                        msgType = 0x0102; //WM_CHAR
                    }
                    break;
            }
            // Invoke blocks until the delegate has run, so state is assigned before it is examined
            // below.
            var state = PreProcessControlState.MessageNotNeeded;
            control.Invoke(new Action(() => {
                var message = new Message
                {
                    HWnd = control.Handle,
                                  Msg = msgType, WParam = new IntPtr(windowsKeyCode), LParam = new IntPtr(nativeKeyCode)
                };
                var result = Application.FilterMessage(ref message);
                if (result)
                {
                    state = PreProcessControlState.MessageProcessed;
                }
                else
                {
                    state = control.PreProcessControlMessage(ref message);
                }
            }));

            // MessageNeeded reports the key to CEF as a keyboard shortcut; MessageProcessed marks
            // it handled, so Chromium does not receive it.
            if (state == PreProcessControlState.MessageNeeded)
            {
                isKeyboardShortcut = true;
            }
            else if (state == PreProcessControlState.MessageProcessed)
            {
                handled = true;
            }
            return handled;
        }

		/// <summary>
		/// Stores the mode cast from int and sets the button text from Station.StartModeStr; a
		/// value outside the three known modes leaves the text unchanged.
		/// </summary>
		public void SetAutoDetectMode(int mode)
		{
			AutoDetectMode = (Station.StartMode)mode;
			switch (AutoDetectMode)
			{
				case Station.StartMode.AUTO_DETECT:
					btnAutoMB.Text = Station.StartModeStr[(int)Station.StartMode.AUTO_DETECT]; 
					break;
				case Station.StartMode.FORCE_HTML5: 
					btnAutoMB.Text = Station.StartModeStr[(int)Station.StartMode.FORCE_HTML5]; 
					break;
				case Station.StartMode.FORCE_MICROBROWSER: 
					btnAutoMB.Text = Station.StartModeStr[(int)Station.StartMode.FORCE_MICROBROWSER]; 
					break;
			}
		}

		private void btnAutoMB_Click(object sender, EventArgs e)
		{
			// Each click moves the mode one step through the cycle AUTO_DETECT → FORCE_HTML5 →
			// FORCE_MICROBROWSER → AUTO_DETECT.
			switch (AutoDetectMode)
			{
				case Station.StartMode.AUTO_DETECT:
					SetAutoDetectMode((int)Station.StartMode.FORCE_HTML5);
					break;
				case Station.StartMode.FORCE_HTML5:
					SetAutoDetectMode((int)Station.StartMode.FORCE_MICROBROWSER);
					break;
				case Station.StartMode.FORCE_MICROBROWSER:
					SetAutoDetectMode((int)Station.StartMode.AUTO_DETECT);
					break;
			}	
			// The new mode is written to the selected station if it differs. Otherwise it is saved
			// to settings when the URL box holds the saved auto-start URL.
			if (SelectedStation != null && SelectedStation.Start_mode != AutoDetectMode)
			{
				SelectedStation.Start_mode = AutoDetectMode;
				Modified = true;
			}
			else if (txtUrl.Text.Equals(Properties.Settings.Default.StationURL))
			{
				Properties.Settings.Default.AutoDetectMode = (int)AutoDetectMode;
				Properties.Settings.Default.Save();
			}
		}

		/// <summary>
		/// Its text always shows the current AutoDetectMode, as set by SetAutoDetectMode.
		/// </summary>
		private Button btnAutoMB;
        private SplitContainer splitContainer1;
        private ListView listView;
        private ColumnHeader columnHeader2;
        private TextBox txtUrl;
        private TextBox txtName;
        private Button btnAdd;
        private ColumnHeader columnHeader1;
        private Button btnConnect;
        private ToolStripMenuItem languagesToolStripMenuItem;
        private ToolStripMenuItem englishToolStripMenuItem;
        private ToolStripMenuItem frenchToolStripMenuItem;
        private CheckBox cbAutoStart;
        private ToolStripMenuItem systemToolStripMenuItem;
        private ToolStripMenuItem germanToolStripMenuItem;
        private Panel panelBrowser;
        private CheckBox cbAutoScale;
        private Panel panelStation;
		/// <summary>
		/// Removed from Panel2 at load when a licence is valid.
		/// </summary>
		private WebBrowser webAds;
		/// <summary>
		/// Ticks every 5 seconds while ads are shown.
		/// </summary>
		private Timer timerForAds;
		private Button backButton;
        /// <summary>
        /// Enabled at load only when auto-start is on; it stops itself after one tick.
        /// </summary>
        private Timer timerForAutoStart;
        private Label labelStatus;
        private Button forewardButton;
        private Button btnDelete;
		private System.Windows.Forms.ToolStripMenuItem fullScreen2ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem fullScreen3ToolStripMenuItem;
        /// <summary>
        /// Ticks every second once started under a licence, refreshing the full-screen menu items.
        /// </summary>
        private System.Windows.Forms.Timer timerForScreen;
        private MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem fullScreenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
		private ToolStripMenuItem licenceToolStripMenuItem;
		/// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container owns the three timers, so disposing it stops and releases
            // them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.listView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.labelStatus = new System.Windows.Forms.Label();
            this.webAds = new System.Windows.Forms.WebBrowser();
            this.panelStation = new System.Windows.Forms.Panel();
            this.btnDelete = new System.Windows.Forms.Button();
            this.forewardButton = new System.Windows.Forms.Button();
            this.backButton = new System.Windows.Forms.Button();
            this.txtName = new System.Windows.Forms.TextBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.cbAutoScale = new System.Windows.Forms.CheckBox();
            this.txtUrl = new System.Windows.Forms.TextBox();
            this.cbAutoStart = new System.Windows.Forms.CheckBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.panelBrowser = new System.Windows.Forms.Panel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.languagesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.systemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.englishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.frenchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.germanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fullScreenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fullScreen2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fullScreen3ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.licenceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timerForAds = new System.Windows.Forms.Timer(this.components);
            this.timerForAutoStart = new System.Windows.Forms.Timer(this.components);
            this.timerForScreen = new System.Windows.Forms.Timer(this.components);
            this.btnAutoMB = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panelStation.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.listView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.labelStatus);
            this.splitContainer1.Panel2.Controls.Add(this.webAds);
            this.splitContainer1.Panel2.Controls.Add(this.panelStation);
            this.splitContainer1.Panel2.Controls.Add(this.panelBrowser);
            // 
            // listView
            // 
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            resources.ApplyResources(this.listView, "listView");
            this.listView.FullRowSelect = true;
            this.listView.Name = "listView";
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
            this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
            this.listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView_KeyDown);
            this.listView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listView_MouseClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // labelStatus
            // 
            resources.ApplyResources(this.labelStatus, "labelStatus");
            this.labelStatus.Name = "labelStatus";
            // 
            // webAds
            // 
            resources.ApplyResources(this.webAds, "webAds");
            this.webAds.Name = "webAds";
            this.webAds.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webAds_Navigating);
            // 
            // panelStation
            // 
            this.panelStation.Controls.Add(this.btnAutoMB);
            this.panelStation.Controls.Add(this.btnDelete);
            this.panelStation.Controls.Add(this.forewardButton);
            this.panelStation.Controls.Add(this.backButton);
            this.panelStation.Controls.Add(this.txtName);
            this.panelStation.Controls.Add(this.btnAdd);
            this.panelStation.Controls.Add(this.cbAutoScale);
            this.panelStation.Controls.Add(this.txtUrl);
            this.panelStation.Controls.Add(this.cbAutoStart);
            this.panelStation.Controls.Add(this.btnConnect);
            resources.ApplyResources(this.panelStation, "panelStation");
            this.panelStation.Name = "panelStation";
            // 
            // btnDelete
            // 
            this.btnDelete.Image = global::AutomationBrowser.Properties.Resources.Delete;
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // forewardButton
            // 
            resources.ApplyResources(this.forewardButton, "forewardButton");
            this.forewardButton.Image = global::AutomationBrowser.Properties.Resources.Forewards;
            this.forewardButton.Name = "forewardButton";
            this.forewardButton.UseVisualStyleBackColor = true;
            this.forewardButton.Click += new System.EventHandler(this.forewardButton_Click);
            // 
            // backButton
            // 
            resources.ApplyResources(this.backButton, "backButton");
            this.backButton.Image = global::AutomationBrowser.Properties.Resources.Backwards;
            this.backButton.Name = "backButton";
            this.backButton.UseVisualStyleBackColor = true;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // txtName
            // 
            resources.ApplyResources(this.txtName, "txtName");
            this.txtName.Name = "txtName";
            // 
            // btnAdd
            // 
            this.btnAdd.Image = global::AutomationBrowser.Properties.Resources.Favorite;
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // cbAutoScale
            // 
            resources.ApplyResources(this.cbAutoScale, "cbAutoScale");
            this.cbAutoScale.Image = global::AutomationBrowser.Properties.Resources.ScaleUp;
            this.cbAutoScale.Name = "cbAutoScale";
            this.cbAutoScale.UseVisualStyleBackColor = true;
            // 
            // txtUrl
            // 
            resources.ApplyResources(this.txtUrl, "txtUrl");
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtUrl_KeyUp);
            // 
            // cbAutoStart
            // 
            resources.ApplyResources(this.cbAutoStart, "cbAutoStart");
            this.cbAutoStart.Name = "cbAutoStart";
            this.cbAutoStart.UseVisualStyleBackColor = true;
            // 
            // btnConnect
            // 
            resources.ApplyResources(this.btnConnect, "btnConnect");
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // panelBrowser
            // 
            resources.ApplyResources(this.panelBrowser, "panelBrowser");
            this.panelBrowser.Name = "panelBrowser";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.helpToolStripMenuItem});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.importToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            resources.ApplyResources(this.newToolStripMenuItem, "newToolStripMenuItem");
            this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // importToolStripMenuItem
            // 
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            resources.ApplyResources(this.importToolStripMenuItem, "importToolStripMenuItem");
            this.importToolStripMenuItem.Click += new System.EventHandler(this.importToolStripMenuItem_Click);
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            resources.ApplyResources(this.exportToolStripMenuItem, "exportToolStripMenuItem");
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.exportToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.languagesToolStripMenuItem,
            this.fullScreenToolStripMenuItem,
            this.fullScreen2ToolStripMenuItem,
            this.fullScreen3ToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            resources.ApplyResources(this.viewToolStripMenuItem, "viewToolStripMenuItem");
            // 
            // languagesToolStripMenuItem
            // 
            this.languagesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.systemToolStripMenuItem,
            this.englishToolStripMenuItem,
            this.frenchToolStripMenuItem,
            this.germanToolStripMenuItem});
            this.languagesToolStripMenuItem.Name = "languagesToolStripMenuItem";
            resources.ApplyResources(this.languagesToolStripMenuItem, "languagesToolStripMenuItem");
            // 
            // systemToolStripMenuItem
            // 
            this.systemToolStripMenuItem.Checked = true;
            this.systemToolStripMenuItem.CheckOnClick = true;
            this.systemToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.systemToolStripMenuItem.Name = "systemToolStripMenuItem";
            resources.ApplyResources(this.systemToolStripMenuItem, "systemToolStripMenuItem");
            this.systemToolStripMenuItem.Click += new System.EventHandler(this.systemToolStripMenuItem_Click);
            // 
            // englishToolStripMenuItem
            // 
            this.englishToolStripMenuItem.Name = "englishToolStripMenuItem";
            resources.ApplyResources(this.englishToolStripMenuItem, "englishToolStripMenuItem");
            this.englishToolStripMenuItem.Tag = "en";
            this.englishToolStripMenuItem.Click += new System.EventHandler(this.englishToolStripMenuItem_Click);
            // 
            // frenchToolStripMenuItem
            // 
            this.frenchToolStripMenuItem.CheckOnClick = true;
            this.frenchToolStripMenuItem.Name = "frenchToolStripMenuItem";
            resources.ApplyResources(this.frenchToolStripMenuItem, "frenchToolStripMenuItem");
            this.frenchToolStripMenuItem.Tag = "fr";
            this.frenchToolStripMenuItem.Click += new System.EventHandler(this.frenchToolStripMenuItem_Click);
            // 
            // germanToolStripMenuItem
            // 
            this.germanToolStripMenuItem.Name = "germanToolStripMenuItem";
            resources.ApplyResources(this.germanToolStripMenuItem, "germanToolStripMenuItem");
            this.germanToolStripMenuItem.Tag = "de";
            this.germanToolStripMenuItem.Click += new System.EventHandler(this.germanToolStripMenuItem_Click);
            // 
            // fullScreenToolStripMenuItem
            // 
            resources.ApplyResources(this.fullScreenToolStripMenuItem, "fullScreenToolStripMenuItem");
            this.fullScreenToolStripMenuItem.Name = "fullScreenToolStripMenuItem";
            this.fullScreenToolStripMenuItem.Click += new System.EventHandler(this.fullScreenToolStripMenuItem_Click);
            // 
            // fullScreen2ToolStripMenuItem
            // 
            resources.ApplyResources(this.fullScreen2ToolStripMenuItem, "fullScreen2ToolStripMenuItem");
            this.fullScreen2ToolStripMenuItem.Name = "fullScreen2ToolStripMenuItem";
            this.fullScreen2ToolStripMenuItem.Click += new System.EventHandler(this.fullScreen2ToolStripMenuItem_Click);
            // 
            // fullScreen3ToolStripMenuItem
            // 
            resources.ApplyResources(this.fullScreen3ToolStripMenuItem, "fullScreen3ToolStripMenuItem");
            this.fullScreen3ToolStripMenuItem.Name = "fullScreen3ToolStripMenuItem";
            this.fullScreen3ToolStripMenuItem.Click += new System.EventHandler(this.fullScreen3ToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.licenceToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // licenceToolStripMenuItem
            // 
            this.licenceToolStripMenuItem.Name = "licenceToolStripMenuItem";
            resources.ApplyResources(this.licenceToolStripMenuItem, "licenceToolStripMenuItem");
            this.licenceToolStripMenuItem.Click += new System.EventHandler(this.licenceToolStripMenuItem_Click);
            // 
            // timerForAds
            // 
            this.timerForAds.Interval = 5000;
            this.timerForAds.Tick += new System.EventHandler(this.timerForAds_Tick);
            // 
            // timerForAutoStart
            // 
            this.timerForAutoStart.Tick += new System.EventHandler(this.timerForAutoStart_Tick);
            // 
            // timerForScreen
            // 
            this.timerForScreen.Interval = 1000;
            this.timerForScreen.Tick += new System.EventHandler(this.timerForScreen_Tick);
            // 
            // btnAutoMB
            // 
            resources.ApplyResources(this.btnAutoMB, "btnAutoMB");
            this.btnAutoMB.Name = "btnAutoMB";
            this.btnAutoMB.UseVisualStyleBackColor = true;
            this.btnAutoMB.Click += new System.EventHandler(this.btnAutoMB_Click);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panelStation.ResumeLayout(false);
            this.panelStation.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
	}
}

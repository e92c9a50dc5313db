/*
 * Drives MainForm through its event handlers: start-up from saved stations and settings, editing
 * and saving the station list, the ads timer, connecting to local PLC pages, and the start-mode
 * button. BehindTheGate holds a form and reaches its controls and handlers by name, and Connect
 * runs a connection to a URL. PlcServer serves an applet page, a start page that refreshes to it,
 * and a plain page for anything else. This lets a test see which viewer the form picks: the
 * MicroBrowser for applet pages, Chromium for the rest.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using AutomationBrowser.Properties;
using CefSharp;
using CefSharp.WinForms;
using Xunit;

namespace AutomationBrowser.Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// Also used by MicroBrowserTests as the page that makes the form choose the MicroBrowser.
        /// </summary>
        internal const string AppletPage = "<html><body><applet code=\"imaster.class\" width=\"640\"></applet></body></html>";

        /// <summary>
        /// Fills the name and URL boxes and clicks Add, the same path a user takes. An entry with
        /// an empty name is not added, as the list test shows.
        /// </summary>
        private static void Add(BehindTheGate gate, string name, string url)
        {
            gate.Get<TextBox>("txtName").Text = name;
            gate.Get<TextBox>("txtUrl").Text = url;
            gate.Call("btnAdd_Click", gate.Form, EventArgs.Empty);
        }

        private static LoopbackServer PlcServer()
        {
            return new LoopbackServer(c =>
            {
                // Requests are told apart by RawUrl, the path and query exactly as sent.
                if (c.Request.RawUrl == "/applet")
                    LoopbackServer.Reply(c, 200, AppletPage);
                else if (c.Request.RawUrl == "/start")
                    LoopbackServer.Reply(c, 200, "<html><head><meta http-equiv=\"refresh\" content=\"0; url=/applet\"></head></html>");
                else
                    LoopbackServer.Reply(c, 200, "<html><body>PLC</body></html>");
            });
        }

        [Fact]
        public void StartLoadsTheStationsAndTheWindowThenStopsAtTheExpiryCheck()
        {
            // Two stations are written to the sandboxed MB_STATION.xml before the form exists,
            // with AutoStart off and a stored window size, so the start has known data to load.
            ListView stations = new ListView();
            foreach (Station s in new[] { new Station("Press", "http://127.0.0.1/press") { Start_mode = Station.StartMode.FORCE_MICROBROWSER }, new Station("Line", "http://127.0.0.1/line") })
                stations.Items.Add(new ListViewItem(new[] { s.Name, s.Href }) { Tag = s });
            Station.SaveStations(Sandbox.AppDataFile("MB_STATION.xml"), stations);
            Settings.Default.AutoStart = false;
            Settings.Default.Size = new Size(820, 600);

            string message = null;
            using (new DialogAnswerer(d => { message = Private.Get<string>(d, "msgbox_text"); d.DialogResult = DialogResult.OK; }))
            using (MainForm form = new MainForm())
            {
                Record.Exception(() => form.Show());   // however opening Strings.UrlForUpdate fails here

                // Both stations are listed and the first fills the edit boxes. Its
                // FORCE_MICROBROWSER mode shows as MicroBrowser on the start-mode button.
                Assert.Equal(2, Private.Get<ListView>(form, "listView").Items.Count);
                Assert.Equal("Press", Private.Get<TextBox>(form, "txtName").Text);
                Assert.Equal("http://127.0.0.1/press", Private.Get<TextBox>(form, "txtUrl").Text);
                Assert.Equal("MicroBrowser", Private.Get<Button>(form, "btnAutoMB").Text);
                Assert.Equal(new Size(820, 600), form.Size);

                // The expiry check's message box carried Strings.UpdateIsNeed. After it no WebForm
                // exists and the ads timer is off.
                Assert.Equal(Strings.UpdateIsNeed, message);
                Assert.Null(Private.Get<WebForm>(form, "webForm"));
                Assert.False(Private.Get<Timer>(form, "timerForAds").Enabled);

                // Chromium, as the start set it up, refuses a certificate that no one trusts.
                using (LoopbackServer https = new LoopbackServer(c => LoopbackServer.Reply(c, 200, "<html></html>"), true))
                {
                    LoadErrorEventArgs error = null;
                    ChromiumWebBrowser chromeBrowser = new ChromiumWebBrowser("");
                    chromeBrowser.LoadError += (s, e) => error = e;
                    chromeBrowser.Load(https.Url);
                    Assert.True(Sandbox.PumpUntil(() => error != null));
                }
            }
        }

        [Fact]
        public void StationListAddsRenamesAndMovesStations()
        {
            using (BehindTheGate gate = new BehindTheGate())
            {
                ListView listView = gate.Get<ListView>("listView");
                // The second add has an empty name and is skipped, so two items remain and the
                // list is marked modified.
                Add(gate, "PLC 1", "http://127.0.0.1/1");
                Add(gate, "", "http://127.0.0.1/empty");
                Add(gate, "PLC 2", "http://127.0.0.1/2");
                Assert.Equal(2, listView.Items.Count);
                Assert.True(gate.Get<bool>("Modified"));

                // Control+Up moves the selected item up one place: PLC 2 goes from index 1 to
                // index 0.
                listView.Items[1].Selected = true;
                gate.Call("listView_KeyDown", listView, new KeyEventArgs(Keys.Control | Keys.Up));
                Assert.Equal("PLC 2", listView.Items[0].Text);

                // Renaming through the label edit also updates the Station kept in the item's Tag,
                // not only the text shown.
                gate.Call("ListView_AfterLabelEdit", listView, new LabelEditEventArgs(0, "Press"));
                Assert.Equal("Press", ((Station)listView.Items[0].Tag).Name);
            }
        }

        [Fact]
        public void SaveWritesTheListClosingStoresTheWindowAndNewClears()
        {
            using (BehindTheGate gate = new BehindTheGate())
            {
                ListView listView = gate.Get<ListView>("listView");
                // Each URL uses the item count at that moment, giving /0, /1 and /2. The name with
                // angle brackets tests escaping on save.
                foreach (string name in new[] { "PLC <1>", "PLC 2", "PLC 3" })
                    Add(gate, name, "http://127.0.0.1/" + listView.Items.Count);
                string file = Sandbox.AppDataFile("MB_STATION.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // The file is held open with no sharing, so this first save fails and the list
                // stays modified. The second save, after the handle is closed, clears the flag.
                using (File.Open(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                    gate.Call("saveToolStripMenuItem_Click", gate.Form, EventArgs.Empty);
                Assert.True(gate.Get<bool>("Modified"));

                gate.Call("saveToolStripMenuItem_Click", gate.Form, EventArgs.Empty);
                Assert.False(gate.Get<bool>("Modified"));

                ListView loaded = new ListView();
                Assert.Equal(3, Station.LoadStations(file, loaded));
                Assert.Equal("PLC <1>", loaded.Items[0].Text);

                gate.Form.Size = new System.Drawing.Size(900, 640);
                // Closing stores the window size and splitter position in Settings. Reload rereads
                // the persisted values, so the asserts check what was saved and not only what is
                // in memory.
                gate.Call("MainForm_FormClosing", gate.Form, new FormClosingEventArgs(CloseReason.UserClosing, false));
                Settings.Default.Reload();
                Assert.Equal(gate.Form.Size, Settings.Default.Size);
                Assert.Equal(gate.Get<SplitContainer>("splitContainer1").SplitterDistance, Settings.Default.SplitterDistance);

                // New empties the list and leaves it marked modified.
                gate.Call("newToolStripMenuItem_Click", gate.Form, EventArgs.Empty);
                Assert.Empty(listView.Items);
                Assert.True(gate.Get<bool>("Modified"));
            }
        }

        [Fact]
        public void AdsTimerShowsTheNextAdAndAClickedAdIsLoaded()
        {
            using (LoopbackServer server = PlcServer())
            using (BehindTheGate gate = new BehindTheGate())
            {
                // With ads turned on, one tick advances adsIndex to 1.
                gate.Set("bShowAds", true);
                gate.Call("timerForAds_Tick", gate.Form, EventArgs.Empty);
                Assert.Equal(1, gate.Get<int>("adsIndex"));

                // A click in the ads view, passed in as its Navigating event, makes the form
                // request /ad from the local server.
                gate.Call("webAds_Navigating", gate.Form, new WebBrowserNavigatingEventArgs(new Uri(server.Url + "ad"), ""));
                Assert.True(Sandbox.PumpUntil(() => server.Requests.Any(r => r.RawUrl == "/ad")));
            }
        }

        [Fact]
        public void ConnectShowsAppletPagesInTheMicroBrowserAndOthersInChromium()
        {
            using (LoopbackServer server = PlcServer())
            using (BehindTheGate gate = new BehindTheGate())
            {
                Panel panelBrowser = gate.Get<Panel>("panelBrowser");
                // The start page refreshes to /applet at once. The form follows the refresh, finds
                // the applet, and shows the MicroBrowser with the final URL.
                gate.Connect(server.Url + "start");
                Assert.Same(gate.MicroBrowser, panelBrowser.Controls[0]);
                Assert.Equal(server.Url + "applet", gate.MicroBrowser.sHref);

                // A page without an applet goes to Chromium and leaves the status empty.
                gate.Connect(server.Url + "plain");
                Assert.Same(gate.ChromeBrowser, panelBrowser.Controls[0]);
                Assert.Equal("", gate.Status);
            }
        }

        [Fact]
        public void ConnectToARefusedAddressOrAnUntrustedCertificateShowsTheError()
        {
            using (LoopbackServer server = PlcServer())
            using (LoopbackServer https = new LoopbackServer(c => LoopbackServer.Reply(c, 200, "<html></html>"), true))
            using (BehindTheGate gate = new BehindTheGate())
            {
                // Disposing the server makes its port refuse connections. WebClient supplies the
                // expected error text, which the form must show after Strings.ErrorIs and a space.
                string url = server.Url;
                server.Dispose();
                string refused = Record.Exception(() => new WebClient().DownloadData(url)).Message;
                gate.Connect(url);
                Assert.Equal(Strings.ErrorIs + " " + refused, gate.Status);

                // For the HTTPS server with an untrusted certificate only the prefix is checked,
                // and no viewer is placed in the panel.
                gate.Connect(https.Url);
                Assert.StartsWith(Strings.ErrorIs, gate.Status);
                Assert.Empty(gate.Get<Panel>("panelBrowser").Controls);
            }
        }

        [Fact]
        public void StartModeButtonCyclesAndForcesTheView()
        {
            using (LoopbackServer server = PlcServer())
            using (BehindTheGate gate = new BehindTheGate())
            {
                ListView listView = gate.Get<ListView>("listView");
                Button btnAutoMB = gate.Get<Button>("btnAutoMB");
                Add(gate, "PLC", server.Url + "applet");
                listView.Items[0].Selected = true;
                // Selecting the item loads its Station into the editor, so the start-mode button
                // acts on that station.
                gate.Call("listView_SelectedIndexChanged", listView, EventArgs.Empty);

                // Each click moves to the next mode: from Auto to HTML 5, then MicroBrowser, then
                // back to Auto. HTML 5 forces Chromium even for an applet page.
                gate.Call("btnAutoMB_Click", btnAutoMB, EventArgs.Empty);
                Assert.Equal("HTML 5", btnAutoMB.Text);
                Assert.Equal(Station.StartMode.FORCE_HTML5, ((Station)listView.Items[0].Tag).Start_mode);
                gate.Connect(server.Url + "applet");
                Assert.Same(gate.ChromeBrowser, gate.Get<Panel>("panelBrowser").Controls[0]);

                gate.Call("btnAutoMB_Click", btnAutoMB, EventArgs.Empty);
                Assert.Equal("MicroBrowser", btnAutoMB.Text);
                gate.Call("btnAutoMB_Click", btnAutoMB, EventArgs.Empty);
                Assert.Equal("Auto", btnAutoMB.Text);
                Assert.Equal(Station.StartMode.AUTO_DETECT, ((Station)listView.Items[0].Tag).Start_mode);
            }
        }

        [Fact]
        public void AutoStartAndAutoScaleAreStoredInSettings()
        {
            using (BehindTheGate gate = new BehindTheGate())
            {
                gate.Get<TextBox>("txtName").Text = "Line 3";
                gate.Get<TextBox>("txtUrl").Text = "http://127.0.0.1/line3";
                CheckBox cbAutoStart = gate.Get<CheckBox>("cbAutoStart");
                cbAutoStart.Checked = true;
                // Turning auto start on stores the flag together with the name and URL currently
                // in the edit boxes.
                gate.Call("cbAutoStart_CheckedChanged", cbAutoStart, EventArgs.Empty);
                Assert.True(Settings.Default.AutoStart);
                Assert.Equal("Line 3", Settings.Default.StationName);
                Assert.Equal("http://127.0.0.1/line3", Settings.Default.StationURL);

                CheckBox cbAutoScale = gate.Get<CheckBox>("cbAutoScale");
                cbAutoScale.Checked = true;
                // Auto scale is stored as 1, and the MicroBrowser switches to SCALE_RATIO at once.
                gate.Call("cbAutoScale_CheckedChanged", cbAutoScale, EventArgs.Empty);
                Assert.Equal(1, Settings.Default.AutoScale);
                Assert.Equal(MicroBrowser.AutoScaleMode.SCALE_RATIO, gate.MicroBrowser.autoScaleMode);
            }
        }
    }
}

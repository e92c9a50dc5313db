/*
 * Drives the Chromium view against a LoopbackServer. MyRequestHandler's credentials and cookie
 * must reach the server, Back on the gate's form must return to the first page, and a key given to
 * the form's OnPreKeyEvent must come back as the view's PreviewKeyDown. Each load raises
 * LoadingStateChanged twice, once as it starts and once when its download ends, so the tests wait
 * for two counts per load.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Xunit;

namespace AutomationBrowser.Tests
{
    public class ChromiumViewTests
    {
        [Fact]
        public void RequestHandlerGivesTheChromiumViewItsCredentialsAndCookie()
        {
            using (LoopbackServer server = new LoopbackServer(c =>
            {
                if (c.Request.Headers["Authorization"] == "Basic dXNlcjpzZWNyZXQ=")   // user:secret
                    LoopbackServer.Reply(c, 200, "<html><head><title>PLC</title></head></html>");
                else
                    LoopbackServer.Reply(c, 401, "", "WWW-Authenticate", "Basic realm=\"PLC\"");
            }))
            {
                MyRequestHandler handler = new MyRequestHandler();
                // An empty address loads nothing, so the state count starts at zero.
                ChromiumWebBrowser browser = new ChromiumWebBrowser("") { RequestHandler = handler };
                int states = 0;
                LoadErrorEventArgs error = null;
                browser.LoadingStateChanged += (s, e) => Interlocked.Increment(ref states);
                browser.LoadError += (s, e) => error = e;

                browser.Load(server.Url);
                Assert.True(Sandbox.PumpUntil(() => states == 2));
                // With no credentials set, GetAuthCredentials returns false, so the 401 surfaces
                // as a LoadError whose code is the HTTP status.
                Assert.Equal(401, error.ErrorCode);

                error = null;
                handler.SetCredentials("user", "secret", false);
                handler.SetCookie("pwd=SECRET");
                browser.Load(server.Url);
                // This load makes two requests, the unauthorized one and the Basic retry; the last
                // one, the retry, must carry the cookie too.
                Assert.True(Sandbox.PumpUntil(() => states == 4));
                Assert.Null(error);
                Assert.Equal("pwd=SECRET", server.Requests.Last().Headers["Cookie"]);
            }
        }

        [Fact]
        public void BackButtonReturnsToTheFirstPageAndEnablesForward()
        {
            using (LoopbackServer server = new LoopbackServer(c => LoopbackServer.Reply(c, 200, "<html><body>" + c.Request.RawUrl + "</body></html>")))
            using (BehindTheGate gate = new BehindTheGate())
            {
                int states = 0;
                gate.ChromeBrowser.LoadingStateChanged += (s, e) => Interlocked.Increment(ref states);
                gate.Connect(server.Url + "first");
                gate.Connect(server.Url + "second");
                Assert.True(Sandbox.PumpUntil(() => states == 4));
                Button back = gate.Get<Button>("backButton");
                Button forward = gate.Get<Button>("forewardButton");
                Assert.True(back.Enabled);

                gate.Call("backButton_Click", back, System.EventArgs.Empty);
                Assert.True(Sandbox.PumpUntil(() => states == 6));
                // Back moves within the history without adding to it, so the newest request is
                // again for /first.
                Assert.Equal("/first", server.Requests.Last().RawUrl);
                Assert.True(forward.Enabled);
                Assert.False(back.Enabled);
            }
        }

        [Fact]
        public void KeysPressedInTheChromiumViewAreHandedBackToTheForm()
        {
            using (LoopbackServer server = new LoopbackServer(c => LoopbackServer.Reply(c, 200, "<html></html>")))
            using (BehindTheGate gate = new BehindTheGate())
            {
                gate.Connect(server.Url);
                Keys previewed = Keys.None;
                gate.ChromeBrowser.PreviewKeyDown += (s, e) => previewed = e.KeyCode;
                bool isKeyboardShortcut = false;

                // Calls the form's keyboard handler directly, as the view would for Alt+F11; the
                // form is expected to raise it again as the view's PreviewKeyDown.
                gate.Form.OnPreKeyEvent(gate.ChromeBrowser, null, KeyType.RawKeyDown, (int)Keys.F11, 0, CefEventFlags.AltDown, true, ref isKeyboardShortcut);

                Assert.Equal(Keys.F11, previewed);
            }
        }
    }
}

/*
 * Exercises the browser's login paths against a local HTTP server: HTTP Basic challenges (401 from
 * the server, 407 from a proxy), a password-only form page (SBC), a VPI login posted to a servlet,
 * and the Credentials store. Dialogs opened while a DialogAnswerer is in scope are handed to its
 * callback. Sandbox.PumpUntil waits for the reloads that the server counts. Credentials is reached
 * through static members, so its entries are shared state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AutomationBrowser.Tests
{
    public class LoginTests
    {
        private const string BasicAdminSecret = "Basic YWRtaW46c2VjcmV0";   // admin:secret

        /// <summary>Fills in the LoginBox (the user name unless null) and presses OK.</summary>
        private static void Answer(Form dialog, string username, string password, bool savePassword)
        {
            if (username != null)
                Private.Get<TextBox>(dialog, "txtUserName").Text = username;
            Private.Get<TextBox>(dialog, "txtPassword").Text = password;
            Private.Get<CheckBox>(dialog, "cbSavePassword").Checked = savePassword;
            // Setting DialogResult on a modal form closes it, which returns control to the code
            // that showed the dialog.
            dialog.DialogResult = DialogResult.OK;
        }

        [Fact]
        public void ServerLoginRetriesWithBasicCredentialsAndSavesThem()
        {
            using (LoopbackServer server = new LoopbackServer(c =>
            {
                // Only the exact Basic header is accepted. Any other request gets a 401 with realm
                // PLC Web, which makes the browser ask for a login.
                if (c.Request.Headers["Authorization"] == BasicAdminSecret)
                    LoopbackServer.Reply(c, 200, "<html><body>PLC</body></html>");
                else
                    LoopbackServer.Reply(c, 401, "", "WWW-Authenticate", "Basic realm=\"PLC Web\"");
            }))
            using (BehindTheGate gate = new BehindTheGate())
            {
                // Saved server logins are keyed by this URL without its trailing slash, plus the
                // #WWW suffix checked below.
                string baseUrl = server.Url.TrimEnd('/');
                List<string> shown = new List<string>();
                using (new DialogAnswerer(d =>
                {
                    // Each dialog is recorded as "server realm user:password saved", so the last
                    // assertion shows what was prefilled each time.
                    shown.Add(Private.Get<Label>(d, "labelServer").Text + " " + Private.Get<Label>(d, "labelRealm").Text + " "
                        + Private.Get<TextBox>(d, "txtUserName").Text + ":" + Private.Get<TextBox>(d, "txtPassword").Text + " " + Private.Get<CheckBox>(d, "cbSavePassword").Checked);
                    // The first dialog comes empty and is filled in. The second, raised by the
                    // second connect, is accepted as it comes.
                    if (shown.Count == 1)
                        Answer(d, "admin", "secret", true);
                    else
                        d.DialogResult = DialogResult.OK;   // as it is filled in
                }))
                {
                    gate.Connect(server.Url);
                    Assert.Same(gate.ChromeBrowser, gate.Get<Panel>("panelBrowser").Controls[0]);
                    Assert.True(Sandbox.PumpUntil(() => server.Requests.Count(r => r.Headers["Authorization"] == BasicAdminSecret) == 2));
                    // The credentials file in the sandboxed application data folder now holds
                    // exactly one entry, and the lookup below finds it by key.
                    Assert.Equal(1, Credentials.LoadFrom(Sandbox.AppDataFile(Credentials.DefaultFileName)));
                    Assert.Equal("admin", Credentials.GetCrentialsWithKey(baseUrl + "#WWW").Username);

                    gate.Connect(server.Url);
                }
                // The first dialog showed empty fields and an unchecked box. The second showed
                // admin:secret with the box checked, taken from the saved entry.
                Assert.Equal(new[] { baseUrl + " PLC Web : False", baseUrl + " PLC Web admin:secret True" }, shown);
            }
        }

        [Fact]
        public void ProxyChallengeAsksForProxyCredentialsWithItsRealm()
        {
            // Every request gets a 407 with a Proxy-Authenticate header, so the download stops at
            // the challenge.
            using (LoopbackServer server = new LoopbackServer(c => LoopbackServer.Reply(c, 407, "", "Proxy-Authenticate", "Basic realm=\"Gateway\"")))
            {
                Target proxied = new Target();
                // The target records RES_HTTP_AUTH, marks the challenge as coming from a proxy,
                // and takes the realm from the header's realm parameter.
                Assert.NotNull(Targets.Download(proxied, server.Url));
                Assert.Equal(Target.ResultCode.RES_HTTP_AUTH, proxied.Result);
                Assert.True(proxied.IsProxyAuth);
                Assert.Equal("Gateway", proxied.getRealm());
            }
        }

        [Fact]
        public void SbcLoginAsksForThePasswordAndReloadsWithItsCookie()
        {
            // Without the cookie the page is a form with only a password field that posts to
            // /login.cgi. With the cookie the normal page is served.
            using (LoopbackServer server = new LoopbackServer(c => LoopbackServer.Reply(c, 200, c.Request.Headers["Cookie"] == "pwd=SECRET"
                ? "<html><body>PLC</body></html>"
                : "<html><body><form method=\"post\" action=\"/login.cgi\"><input type=\"password\" name=\"pwd\"></form></body></html>")))
            using (BehindTheGate gate = new BehindTheGate())
            {
                bool userNameEnabled = true;
                using (new DialogAnswerer(d =>
                {
                    // The user name box is read while the dialog is open. It is expected to be
                    // disabled, since this login takes only a password.
                    userNameEnabled = Private.Get<TextBox>(d, "txtUserName").Enabled;
                    // The password is typed in lower case, yet the expected cookie carries it as
                    // pwd=SECRET.
                    Answer(d, null, "secret", false);
                }))
                    gate.Connect(server.Url);

                Assert.False(userNameEnabled);
                Assert.True(Sandbox.PumpUntil(() => server.Requests.Count(r => r.Headers["Cookie"] == "pwd=SECRET") == 2));
            }
        }

        [Fact]
        public void VpiLoginAsksAgainWhenRefusedAndReloadsWithTheSessionCookie()
        {
            using (LoopbackServer server = new LoopbackServer(c =>
            {
                // The servlet sets the session cookie only when the posted body is exactly
                // user=admin&password=secret. Pages requested without any cookie carry the
                // X-Vpi-Tag header that calls for the VPI login.
                if (c.Request.RawUrl == "/servlet/vpilogin")
                    LoopbackServer.Reply(c, 200, "", new StreamReader(c.Request.InputStream).ReadToEnd() == "user=admin&password=secret"
                        ? new[] { "Set-Cookie", "Session-ID=5bd007fb; path=/" } : new string[0]);
                else
                    LoopbackServer.Reply(c, 200, "<html></html>", c.Request.Headers["Cookie"] == null ? new[] { "X-Vpi-Tag", "VPI-Login" } : new string[0]);
            }))
            using (BehindTheGate gate = new BehindTheGate())
            {
                int asked = 0;
                // The first answer is refused, so the dialog must come back; after the correct
                // password the counter stands at 2.
                using (new DialogAnswerer(d => Answer(d, "admin", ++asked == 1 ? "wrong" : "secret", false)))
                    gate.Connect(server.Url);

                Assert.Equal(2, asked);
                Assert.True(Sandbox.PumpUntil(() => server.Requests.Count(r => r.Headers["Cookie"] == "Session-ID=5bd007fb") == 2));
            }
        }

        [Fact]
        public void CredentialsAreSavedLoadedReplacedByKeyAndRemoved()
        {
            // The random directory is not created here, so the first load finds no file and SaveTo
            // has to write to a new path.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), Credentials.DefaultFileName);
            Credentials.LoadFrom(file);
            // The password holds XML special characters that must survive a save and load
            // unchanged. The SBC entry has no user name.
            Credentials.Add(new Credentials("http://plc#WWW", "admin", "a<b&c"));
            Credentials.Add(new Credentials("http://plc#SBC", null, "SECRET"));
            Assert.True(Credentials.Modified);
            Credentials.SaveTo(file);
            Assert.False(Credentials.Modified);

            Assert.Equal(2, Credentials.LoadFrom(file));
            Assert.Equal("a<b&c", Credentials.GetCrentialsWithKey("http://plc#WWW").Password);
            Assert.Null(Credentials.GetCrentialsWithKey("http://plc#SBC").Username);

            // Adding an entry whose key already exists replaces that entry rather than adding a
            // second one.
            Credentials.Add(new Credentials("http://plc#WWW", "operator", "new"));
            Assert.Equal("operator", Credentials.GetCrentialsWithKey("http://plc#WWW").Username);
            Credentials.Remove(Credentials.GetCrentialsWithKey("http://plc#SBC"));
            Credentials.SaveTo(file);
            Assert.Equal(1, Credentials.LoadFrom(file));
            Assert.Null(Credentials.GetCrentialsWithKey("http://plc#SBC"));

            // A missing file loads zero entries instead of failing.
            Assert.Equal(0, Credentials.LoadFrom(file + ".missing"));
        }
    }
}

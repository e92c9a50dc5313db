using System.IO;
using System.Linq;
using Xunit;

namespace AutomationBrowser.Tests
{
    public class LoginTests
    {
        [Fact]
        public void ServerAndProxyChallengesAskForCredentialsWithTheirRealm()
        {
            using (LoopbackServer server = new LoopbackServer(c =>
            {
                if (c.Request.RawUrl == "/proxy")
                    LoopbackServer.Reply(c, 407, "", "Proxy-Authenticate", "Basic realm=\"Gateway\"");
                else if (c.Request.Headers["Authorization"] == "Basic YWRtaW46c2VjcmV0")   // admin:secret
                    LoopbackServer.Reply(c, 200, "<html><body>PLC</body></html>");
                else
                    LoopbackServer.Reply(c, 401, "", "WWW-Authenticate", "Basic realm=\"PLC Web\"");
            }))
            {
                Target target = new Target();
                Assert.NotNull(Targets.Download(target, server.Url).Error);
                Assert.Equal(Target.ResultCode.RES_HTTP_AUTH, target.Result);
                Assert.False(target.IsProxyAuth);
                Assert.Equal("PLC Web", target.getRealm());

                target.httpUsername = "admin";
                target.httpPassword = "secret";
                Assert.Null(Targets.Download(target, server.Url));
                Assert.Equal(Target.ResultCode.RES_NULL, target.Result);
                Assert.False(target.IsApplet);

                Target proxied = new Target();
                Targets.Download(proxied, server.Url + "proxy");
                Assert.Equal(Target.ResultCode.RES_HTTP_AUTH, proxied.Result);
                Assert.True(proxied.IsProxyAuth);
                Assert.Equal("Gateway", proxied.getRealm());
            }
        }

        [Fact]
        public void SbcLoginFormAsksForThePasswordCookie()
        {
            using (LoopbackServer server = new LoopbackServer(c => LoopbackServer.Reply(c, 200, c.Request.Headers["Cookie"] == "pwd=SECRET"
                ? "<html><body>PLC</body></html>"
                : "<html><body><form method=\"post\" action=\"/login.cgi\"><input type=\"password\" name=\"pwd\"></form></body></html>")))
            {
                Target target = new Target();
                Assert.Null(Targets.Download(target, server.Url));
                Assert.Equal(Target.ResultCode.RES_SBC_LOGIN, target.Result);

                target.Cookie = "pwd=SECRET";
                Assert.Null(Targets.Download(target, server.Url));
                Assert.Equal(Target.ResultCode.RES_NULL, target.Result);
            }
        }

        [Fact]
        public void VpiLoginReloadsWithTheSessionCookieOrAsksAgain()
        {
            bool accept = true;
            using (LoopbackServer server = new LoopbackServer(c =>
            {
                if (c.Request.RawUrl != "/servlet/vpilogin")
                    LoopbackServer.Reply(c, 200, "<html></html>", "X-Vpi-Tag", "VPI-Login");
                else if (accept && new StreamReader(c.Request.InputStream).ReadToEnd() == "user=admin&password=secret")
                    LoopbackServer.Reply(c, 200, "", "Set-Cookie", "Session-ID=5bd007fb; path=/");
                else
                    LoopbackServer.Reply(c, 200, "");
            }))
            {
                Target target = new Target();
                Assert.Null(Targets.Download(target, server.Url));
                Assert.Equal(Target.ResultCode.RES_VPI_LOGIN, target.Result);

                Assert.Null(Targets.Await(target, () => target.SendVpiLoginRequest("admin", "secret")));
                Assert.Equal(Target.ResultCode.RES_RELOAD, target.Result);
                Assert.Equal("Session-ID=5bd007fb", target.Cookie);

                accept = false;
                Target refused = new Target();
                Targets.Download(refused, server.Url);
                Assert.Null(Targets.Await(refused, () => refused.SendVpiLoginRequest("admin", "secret")));
                Assert.Equal(Target.ResultCode.RES_VPI_LOGIN, refused.Result);
                Assert.Null(refused.Cookie);
            }
        }

        [Fact]
        public void CredentialsAreSavedLoadedReplacedByKeyAndRemoved()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), Credentials.DefaultFileName);
            Credentials.LoadFrom(file);
            Credentials.Add(new Credentials("http://plc#WWW", "admin", "a<b&c"));
            Credentials.Add(new Credentials("http://plc#SBC", null, "SECRET"));
            Assert.True(Credentials.Modified);
            Credentials.SaveTo(file);
            Assert.False(Credentials.Modified);

            Assert.Equal(2, Credentials.LoadFrom(file));
            Assert.Equal("a<b&c", Credentials.GetCrentialsWithKey("http://plc#WWW").Password);
            Assert.Null(Credentials.GetCrentialsWithKey("http://plc#SBC").Username);

            Credentials.Add(new Credentials("http://plc#WWW", "operator", "new"));
            Assert.Equal("operator", Credentials.GetCrentialsWithKey("http://plc#WWW").Username);
            Credentials.Remove(Credentials.GetCrentialsWithKey("http://plc#SBC"));
            Credentials.SaveTo(file);
            Assert.Equal(1, Credentials.LoadFrom(file));
            Assert.Null(Credentials.GetCrentialsWithKey("http://plc#SBC"));

            Assert.Equal(0, Credentials.LoadFrom(file + ".missing"));
        }
    }
}

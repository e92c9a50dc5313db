/*
 * Checks that selecting screen 1 toggles full-screen mode. The first call moves the Chromium view
 * out of the main form's browser panel into a visible WebForm that covers the first screen. The
 * second call hides that form and puts the view back in the panel.
 */
using System.Windows.Forms;
using Xunit;

namespace AutomationBrowser.Tests
{
    public class FullScreenTests
    {
        [Fact]
        public void SelectScreenMovesTheViewIntoWebFormAndBack()
        {
            using (LoopbackServer server = new LoopbackServer(c => LoopbackServer.Reply(c, 200, "<html></html>")))
            using (BehindTheGate gate = new BehindTheGate())
            {
                gate.Call("InitializeWebForm");
                gate.Connect(server.Url);
                Panel panelBrowser = gate.Get<Panel>("panelBrowser");
                WebForm webForm = gate.Get<WebForm>("webForm");

                // Screen number 1 is checked against Screen.AllScreens[0], so the number
                // SelectScreen takes counts from one.
                gate.Call("SelectScreen", 1);
                Assert.True(webForm.Visible);
                Assert.Equal(Screen.AllScreens[0].Bounds, webForm.Bounds);
                Assert.Same(gate.ChromeBrowser, webForm.Controls[0]);
                Assert.Empty(panelBrowser.Controls);

                Sandbox.Pump(150);
                gate.Call("SelectScreen", 1);
                Assert.False(webForm.Visible);
                Assert.Same(gate.ChromeBrowser, panelBrowser.Controls[0]);
            }
        }
    }
}

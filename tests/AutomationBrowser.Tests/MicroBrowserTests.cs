/*
 * Tests the MicroBrowser engine. A URL_jump to the page already shown sends no new request, and
 * the load state still drops below FIRST_REDRAW. A jump to another URL fetches it, writes it into
 * the URL box and starts the engine on it. PPO_write and PPO_read share a store of named values.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AutomationBrowser.Tests
{
    public class MicroBrowserTests
    {
        /// <summary>
        /// Reads isInitialized from m_MBP; the asserts compare it with the MB_INITIALIZED
        /// constants.
        /// </summary>
        private static int LoadState(BehindTheGate gate)
        {
            MicroBrowser.T_MBUpdParam update = gate.MicroBrowser.m_MBP;
            return update.isInitialized;
        }

        [Fact]
        public void UrlJumpOfTheEngineLoadsTheNewUrlOrConfirmsTheOneShown()
        {
            // Declared outside the using so the repaint timer can still be checked after the form
            // is disposed.
            BehindTheGate gate;
            using (LoopbackServer server = new LoopbackServer(c => LoopbackServer.Reply(c, 200, MainFormTests.AppletPage)))
            using (gate = new BehindTheGate())
            {
                gate.Connect(server.Url);
                Assert.True(Sandbox.PumpUntil(() => LoadState(gate) == MicroBrowser.MB_INITIALIZED_ALL_INITIALIZED));

                // The request count is taken first, to show that the jump to the same URL fetches
                // nothing.
                int requests = server.Requests.Count;
                gate.MicroBrowser.URL_jump(server.Url);
                Assert.True(Sandbox.PumpUntil(() => LoadState(gate) < MicroBrowser.MB_INITIALIZED_FIRST_REDRAW));
                Assert.Equal(requests, server.Requests.Count);

                Assert.True(Sandbox.PumpUntil(() => LoadState(gate) == MicroBrowser.MB_INITIALIZED_ALL_INITIALIZED));
                gate.MicroBrowser.URL_jump(server.Url + "next");
                Assert.True(Sandbox.PumpUntil(() => server.Requests.Any(r => r.RawUrl == "/next")));
                Assert.Equal(server.Url + "next", gate.Get<TextBox>("txtUrl").Text);
                // The running engine is stopped before it starts the new page.
                Assert.True(Sandbox.PumpUntil(() => gate.MicroBrowser.sHref == server.Url + "next" && LoadState(gate) < MicroBrowser.MB_INITIALIZED_FIRST_REDRAW));
            }
            // Closing the window stops the repaint timer with the engine.
            Assert.False(Private.Get<Timer>(gate.MicroBrowser, "repaintTimer").Enabled);
        }

        [Fact]
        public void PpoReadAnswersWhatPpoWriteWrote()
        {
            using (MicroBrowser microBrowser = new MicroBrowser())
            {
                microBrowser.PPO_write("Motor.Speed", "1500");

                Assert.Equal("1500", microBrowser.PPO_read("Motor.Speed"));
                // A name that was never written reads as null.
                Assert.Null(microBrowser.PPO_read("Motor.Never"));
            }
        }
    }
}

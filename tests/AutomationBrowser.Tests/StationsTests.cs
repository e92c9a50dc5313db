/*
 * Round-trips stations through MB_STATION.xml. Names with XML special characters are escaped in
 * the file and restored on load, and the start mode and modified time come back. A station whose
 * Modified_time is not a time loads with null and AUTO_DETECT, and the empty station does not come
 * back.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace AutomationBrowser.Tests
{
    public class StationsTests
    {
        [Fact]
        public void StationsFileKeepsEscapedNamesAndStartModesAndDropsWhatIsBroken()
        {
            // The random directory is not created here, so SaveStations writes to a new path.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "MB_STATION.xml");
            ListView saved = new ListView();
            Station plc = new Station("PLC <1> & 2", "http://127.0.0.1/?a=1&b=2") { Start_mode = Station.StartMode.FORCE_MICROBROWSER };
            Station broken = new Station("Line", "http://127.0.0.1/line") { Modified_time = "not a time" };
            foreach (Station s in new[] { plc, broken, new Station("", "") })
                saved.Items.Add(new ListViewItem(new[] { s.Name, s.Href }) { Tag = s });
            Station.SaveStations(file, saved);

            Assert.Contains("PLC &lt;1&gt; &amp; 2", File.ReadAllText(file));
            ListView loaded = new ListView();
            Assert.Equal(2, Station.LoadStations(file, loaded));

            Station first = (Station)loaded.Items[0].Tag;
            Assert.Equal(plc.Name, first.Name);
            // The URL is compared through the item's second column, which the loaded list fills
            // from Href.
            Assert.Equal(plc.Href, loaded.Items[0].SubItems[1].Text);
            Assert.Equal(Station.StartMode.FORCE_MICROBROWSER, first.Start_mode);
            Assert.Equal(plc.Modified_time, first.Modified_time);
            Station second = (Station)loaded.Items[1].Tag;
            Assert.Equal(Station.StartMode.AUTO_DETECT, second.Start_mode);
            Assert.Null(second.Modified_time);
        }
    }
}

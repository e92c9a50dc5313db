/*
 * Checks that the current thread's UI culture sets the language of both the Strings resources and
 * the menu of a newly built MainForm. The previous culture is restored afterwards so later tests
 * run with it.
 */
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AutomationBrowser.Tests
{
    public class LanguageTests
    {
        /// <summary>
        /// A new form is built for each read so its menu text comes from the culture set at that
        /// moment, and the form is disposed at once.
        /// </summary>
        private static string FileMenuText()
        {
            using (MainForm form = new MainForm())
            {
                return ((MenuStrip)form.MainMenuStrip).Items[0].Text;
            }
        }

        [Fact]
        public void GermanUiCultureGivesGermanStringsAndMenus()
        {
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Equal("Wird geladen... ", Strings.Loading);
                Assert.Equal("&Datei", FileMenuText());

                // With the invariant culture the test expects the strings asserted below, not the
                // German ones.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                Assert.Equal("正在下載...。 ", Strings.Loading);
                Assert.Equal("檔案(&F)", FileMenuText());
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}

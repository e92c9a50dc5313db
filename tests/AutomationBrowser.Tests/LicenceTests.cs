/*
 * Covers licence loading, the licence entry dialog, the about box and the system report.
 * Licence.LoadFrom returns a status number: 0 for a file that is not there, and 2 once the dialog
 * has written a key entered for another machine. IsValid stays false in both cases.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace AutomationBrowser.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void NoLicenceFileOrAKeyEnteredForAnotherMachineIsNotValid()
        {
            // The random directory is not created here, so the first load finds no file.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "licence");
            Licence licence = new Licence();
            Assert.Equal(0, licence.LoadFrom(file));
            Assert.False(licence.IsValid());

            using (LicenceForm form = new LicenceForm(file))
            {
                Private.Get<TextBox>(form, "txtName").Text = "ACME Automation";
                Private.Get<TextBox>(form, "txtKey").Text = "0123456789abcdef0123456789abcdef";
                // OK with a key that does not fit this machine leaves the dialog with Retry. The
                // entry is still written, as the second LoadFrom shows.
                Private.Call(form, "btnOK_Click", form, EventArgs.Empty);
                Assert.Equal(DialogResult.Retry, form.DialogResult);
            }
            Assert.Equal(2, licence.LoadFrom(file));
            Assert.False(licence.IsValid());
        }

        [Fact]
        public void AboutBoxNamesTheProductAndReportsTheSystem()
        {
            using (AboutBox1 about = new AboutBox1())
            {
                Assert.Equal("AutomationBrowser", about.GetAppName());
                Assert.Equal("Version " + typeof(MainForm).Assembly.GetName().Version, Private.Get<Label>(about, "labelVersion").Text);
                Assert.Contains(" OS Name:  " + SystemInfo.GetOsName(), Private.Get<TextBox>(about, "textBoxDescription").Text);
            }
        }

        [Fact]
        public void SystemInfoReportListsTheOsNameAndLeavesOutWhatIsUnknown()
        {
            string report = SystemInfo.GetSystemInfo();

            // Each report line ends with CRLF. A field with no value, such as the service pack, is
            // left out, while the Processor heading still appears.
            Assert.Contains(" OS Name:  " + SystemInfo.GetOsName() + "\r\n", report);
            Assert.DoesNotContain("OS Service Pack", report);
            Assert.Contains("Processor:\r\n", report);
        }
    }
}

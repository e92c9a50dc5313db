using System.IO;
using Xunit;

namespace AutomationBrowser.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void NoLicenceFileOrAKeyOfAnotherMachineIsNotValid()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Licence licence = new Licence();
            Assert.Equal(0, licence.LoadFrom(file));
            Assert.False(licence.IsValid());

            File.WriteAllLines(file, new[] { "ACME Automation", "0123456789abcdef0123456789abcdef" });
            Assert.Equal(2, licence.LoadFrom(file));
            Assert.False(licence.IsValid());
        }

        [Fact]
        public void SystemInfoReportListsTheOsNameAndLeavesOutWhatIsUnknown()
        {
            string report = SystemInfo.GetSystemInfo();

            Assert.Contains(" OS Name:  " + SystemInfo.GetOsName() + "\r\n", report);
            Assert.DoesNotContain("OS Service Pack", report);
            Assert.Contains("Processor:\r\n", report);
        }
    }
}

/*
 * Checks that Targets.Download decodes a body before searching it for an applet. The same page is
 * served gzip-compressed under /gzip and as UTF-16 with a byte-order mark otherwise. Both must be
 * recognised as webvisu.class and give RES_WEBVISU_V2.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace AutomationBrowser.Tests
{
    public class TargetTests
    {
        [Fact]
        public void GzipAndUtf16PagesAreDecodedBeforeTheAppletIsLookedFor()
        {
            const string page = "<html><body><applet code=\"webvisu.class\"></applet></body></html>";
            using (LoopbackServer server = new LoopbackServer(c =>
            {
                byte[] body = Encoding.UTF8.GetBytes(page);
                if (c.Request.RawUrl == "/gzip")
                {
                    // No Content-Encoding header is sent, so the compressed body can only be
                    // recognised from its bytes.
                    MemoryStream zipped = new MemoryStream();
                    using (GZipStream gzip = new GZipStream(zipped, CompressionMode.Compress))
                        gzip.Write(body, 0, body.Length);
                    // ToArray is read after the GZipStream is disposed, because the last
                    // compressed bytes are written on dispose.
                    body = zipped.ToArray();
                }
                else
                {
                    // GetPreamble gives the byte-order mark of Encoding.Unicode, placed ahead of
                    // the UTF-16 text.
                    body = Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes(page)).ToArray();
                }
                c.Response.OutputStream.Write(body, 0, body.Length);
            }))
            {
                foreach (string path in new[] { "gzip", "utf16" })
                {
                    Target target = new Target();
                    Assert.Null(Targets.Download(target, server.Url + path));
                    Assert.Equal(Target.ResultCode.RES_WEBVISU_V2, target.Result);
                    Assert.True(target.IsApplet);
                }
            }
        }
    }
}

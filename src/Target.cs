/*
 * Probes a URL with an asynchronous download and classifies the reply, so the caller knows which
 * view or login step comes next. StartUrlJump sends the request with any Basic, proxy and cookie
 * headers. Its completion handler records an authentication challenge or a VPI login tag, or else
 * decodes the body and passes it to CheckHtmlFileContent, which looks for a meta refresh, an
 * applet or a login form. Each outcome is reported through MyEvent, with an error or null, and the
 * caller then reads Result, Href, Realm, IsApplet and Cookie. SendVpiLoginRequest and getRealm
 * continue from the state StartUrlJump leaves, and Abort cancels its pending download.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace AutomationBrowser
{
    /// <summary>
    /// One instance is reused across jumps. StartUrlJump resets Result, Href and location each
    /// time, but Realm, Cookie, the credentials and auth persist until a later step overwrites
    /// them.
    /// </summary>
    class Target
    {
        /// <summary>
        /// Holds the raw challenge header from a 401 or 407 response, or the marker login.cgi from
        /// a login form, and is null when no challenge text is known. getRealm parses it.
        /// </summary>
        private string auth;
        /// <summary>
        /// Holds the meta refresh target found by CheckHtmlFileContent. It is cleared at each
        /// StartUrlJump, so an earlier redirect is never reused.
        /// </summary>
        private string location;

        /// <summary>
        /// Holds the most recent download client so that Abort can cancel it.
        /// </summary>
        private MyWebClient client;
        /// <summary>
        /// Holds the UI culture captured at StartUrlJump for the case-insensitive charset search in
        /// decodeFileContent, which therefore needs StartUrlJump to have run first.
        /// </summary>
        private CultureInfo culture;

        /// <summary>
        /// Carries the failure to MyEvent subscribers. When there is no error, MyEvent is raised
        /// with null args rather than with an empty instance.
        /// </summary>
        public class TargetEventArgs : EventArgs
        {
            public readonly Exception Error;
            public TargetEventArgs(Exception error) { Error = error; }
        }

        public delegate void TargetEventHandler(object sender, TargetEventArgs e);
        /// <summary>
        /// Raised to report the outcome of a jump, redirect or VPI login. Subscribers inspect
        /// Result to decide the next step.
        /// </summary>
        public event TargetEventHandler MyEvent;

        public Target() { }
        public String Href { get; set; }
        /// <summary>
        /// True for the StartMicroBrowser path and false for the StartChromium path. Only those two
        /// methods set it.
        /// </summary>
        public bool IsApplet { get; set; }

        /// <summary>
        /// A Basic Authorization header is sent only when both the name and the password are
        /// non-null, and an empty string still counts.
        /// </summary>
        public String httpUsername { get; set; }
        public String httpPassword { get; set; }
        /// <summary>
        /// Follows the same rule as the server credentials, but is sent as Proxy-Authorization.
        /// </summary>
        public String proxyUsername { get; set; }
        public String proxyPassword { get; set; }

        public ResultCode Result { get; set; }
        /// <summary>
        /// Scheme, host, non-default port and an optional /remote/ segment of the last URL, as
        /// computed by getBaseUrl.
        /// </summary>
        public String BaseUrl { get; set; }

        /// <summary>
        /// Tells whether the last RES_HTTP_AUTH came from a 407 proxy challenge (true) or from a
        /// 401 server challenge (false).
        /// </summary>
        public bool IsProxyAuth { get; set; }

        /// <summary>
        /// Cached realm text. Null means getRealm must parse auth again, while an empty string
        /// means parsing already found none.
        /// </summary>
        public String Realm { get; set; }

        public String Server { get; set; }

        /// <summary>
        /// Sent verbatim as the Cookie header on each StartUrlJump. SendVpiLoginRequest fills it
        /// with the Session-ID pair.
        /// </summary>
        public String Cookie { get; set; }

        /// <summary>
        /// Values 1, 2, 9 and 12 come from CheckHtmlFileContent. Values 10, 11 and 20 are set by
        /// the download and login handlers and by the redirect step in parseHtmlFile. RES_NULL
        /// after a successful parse leads to StartChromium.
        /// </summary>
        public enum ResultCode {

            RES_NULL = 0,
            RES_IMASTER = 1,
            RES_WEBVISU_V2 = 2,

            RES_META_REDIRECT = 9,
            RES_HTTP_AUTH = 10,
            RES_VPI_LOGIN = 11,
            RES_SBC_LOGIN = 12,

            /// <summary>
            /// Tells the caller to load Href again, either after a meta redirect rewrote it or
            /// after a VPI login set Cookie.
            /// </summary>
            RES_RELOAD = 20,
        };

        /// <summary>
        /// Only starts the request, and the outcome arrives later through MyEvent from the
        /// completion handler. A malformed sUrl makes new Uri throw, and the catch then reports it
        /// through MyEvent synchronously.
        /// </summary>
        public void StartUrlJump(String sUrl)
        {

            culture = CultureInfo.CurrentUICulture;
            
            Result = ResultCode.RES_NULL;
            Href = sUrl;
            // Cleared so that the redirect target can come only from this response.
            location = null;

            Console.WriteLine("Target: Start " + sUrl);

            try
            {
                Uri uri = new Uri(sUrl);
                // Also assigned to the field so that Abort can reach the pending download.
                using (MyWebClient client = this.client = new MyWebClient())
                {
                    String fileName = Path.GetFileName(sUrl);
                    // Relies on Href having just been set to sUrl, because getBaseUrl parses Href.
                    BaseUrl = getBaseUrl(sUrl);

                    if (String.IsNullOrEmpty(fileName))
                    {
                        fileName = "default.html";
                    }

                    if (httpUsername != null && httpPassword != null)
                    {
                        // For example, user and pass give user:pass, which becomes Base64
                        // dXNlcjpwYXNz and is sent as Basic dXNlcjpwYXNz. Encoding.ASCII turns
                        // non-ASCII characters into '?' before encoding.
                        String up = httpUsername + ":" + httpPassword;
                        String auth = Convert.ToBase64String(Encoding.ASCII.GetBytes(up));
                        client.Headers[HttpRequestHeader.Authorization] = "Basic " + auth;
                    }

                    if (proxyUsername != null && proxyPassword != null)
                    {
                        String up = proxyUsername + ":" + proxyPassword;
                        String auth = Convert.ToBase64String(Encoding.ASCII.GetBytes(up));
                        client.Headers[HttpRequestHeader.ProxyAuthorization] = "Basic " + auth;
                    }

                    if (Cookie != null)
                    {
                        client.Headers[HttpRequestHeader.Cookie] = Cookie;
                    }

                    // Gzip bodies are recognised by their leading bytes and unpacked in
                    // decodeFileContent.
                    client.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";

                    // Accept only certificates that pass the usual checks (https)
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                        delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) { return errors == SslPolicyErrors.None; }
                    );

                    // Runs when the download ends. Every branch either records state and raises
                    // MyEvent, or hands the body to parseHtmlFile.
                    client.DownloadDataCompleted += delegate (object o, DownloadDataCompletedEventArgs e)
                    {
                        if (e.Error != null)
                        {
                            Console.WriteLine("Target: Error: " + e.Error.Message);
                            // This is an exact type match, so only a plain WebException is
                            // inspected for status codes. Any other error is reported with Result
                            // left at RES_NULL.
                            if (e.Error.GetType() == typeof(WebException))
                            {
                                WebException we = e.Error as WebException;
                                // A response is present for HTTP error statuses. Without one, the
                                // status falls back to the client's HttpStatusCode property below.
                                HttpWebResponse response = we != null ? we.Response as HttpWebResponse : null;
                                if (response != null)
                                {
                                    int statecode = (int)response.StatusCode;
                                    Console.WriteLine("Target: " + statecode + " " + response.StatusCode);

                                    // The challenge header is kept in auth and Realm is cleared,
                                    // so the next getRealm parses the new challenge instead of
                                    // returning an old realm.
                                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                                    {
                                        Result = ResultCode.RES_HTTP_AUTH;
                                        Console.WriteLine("Target: Server Authentication");
                                        auth = response.Headers[HttpResponseHeader.WwwAuthenticate];
                                        Realm = null;
                                        IsProxyAuth = false;
                                    }
                                    else if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                                    {
                                        Result = ResultCode.RES_HTTP_AUTH;
                                        Console.WriteLine("Target: Proxy Authentication");
                                        auth = response.Headers[HttpResponseHeader.ProxyAuthenticate];
                                        Realm = null;
                                        IsProxyAuth = true;
                                    }
                                }
                                else if (client.HttpStatusCode == HttpStatusCode.Unauthorized)
                                {
                                    Result = ResultCode.RES_HTTP_AUTH;
                                    Console.WriteLine("Target: Server Authentication!");
                                    auth = null;
                                    Realm = null;
                                    IsProxyAuth = false;
                                }
                                else if (client.HttpStatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                                {
                                    Result = ResultCode.RES_HTTP_AUTH;
                                    Console.WriteLine("Target: Proxy Authentication!");
                                    auth = null;
                                    Realm = null;
                                    IsProxyAuth = true;
                                }
                            }

                            // Raised with the error even when Result became RES_HTTP_AUTH, so
                            // subscribers must check Result before treating this as a plain
                            // failure.
                            MyEvent?.Invoke(this, new TargetEventArgs(e.Error));
                        }
                        else
                        {
                            WebHeaderCollection headers = client.ResponseHeaders;
                            Server = headers["Server"];

                            String vpiTag = headers["X-Vpi-Tag"];
                            // A header starting with VPI-Login marks a login gate. The body is not
                            // parsed, and SendVpiLoginRequest is the matching next step.
                            if (vpiTag != null && vpiTag.StartsWith("VPI-Login"))
                            {
                                Console.WriteLine("Target: " + vpiTag);
                                Result = ResultCode.RES_VPI_LOGIN;
                                Realm = "VPI-Login";
                                auth = null;
                                MyEvent?.Invoke(this, null);
                            }
                            else
                            {
                                String contentType = headers["Content-Type"];
                                // After HTTP redirects, ResponseUri is the final address. Href
                                // follows it so that a relative meta redirect resolves against the
                                // page actually served.
                                if (client.ResponseUri != null)
                                    Href = client.ResponseUri.ToString();

                                parseHtmlFile(fileName, e, contentType);
                            }
                        }
                    };

                    // Returns at once, and results arrive only through the handler registered
                    // above, which must be attached before this call.
                    client.DownloadDataAsync(uri);
                }
            }
            catch (Exception ex)
            {
                // Catches synchronous failures such as a malformed URL and reports them the same
                // way as download errors.
                MyEvent?.Invoke(this, new TargetEventArgs(ex));
            }
        }

        /// <summary>
        /// Posts the VPI credentials to /servlet/vpilogin on the host and port of Href. Href must
        /// hold an absolute URL, because new Uri(Href) sits outside the try and throws to the
        /// caller.
        /// </summary>
        public void SendVpiLoginRequest(String vpiun, String vpipw)
        {
            Uri u = new Uri(Href);
            String hostAndPort = u.GetLeftPart(UriPartial.Authority);
            String vpiloginPage = hostAndPort + "/servlet/vpilogin";
            u = new Uri(vpiloginPage);

            NameValueCollection param = new NameValueCollection();
            param["user"] = vpiun;
            param["password"] = vpipw;

            using (WebClient client = new WebClient())
            {
                try
                {
                    client.UploadValuesCompleted += new UploadValuesCompletedEventHandler(delegate (object sender, UploadValuesCompletedEventArgs e)
                    {
                        if (e.Error != null)
                        {
                            // "(401) Unauthorized"

                            Console.WriteLine("VPI-Login Failed, " + e.Error.Message);
                            MyEvent?.Invoke(this, new TargetEventArgs(e.Error));
                        }
                        else
                        {
                            // Session-ID=5bd007fb; path=/
                            WebHeaderCollection headers = client.ResponseHeaders;
                            String setCookie = headers["Set-Cookie"];
                            // For example, Session-ID=abc; path=/ keeps Session-ID=abc, the part
                            // before the first semicolon, which StartUrlJump then sends as the
                            // Cookie header.
                            if (setCookie != null && setCookie.Contains("Session-ID="))
                            {
                                int i = setCookie.IndexOf(';');
                                Cookie = i >= 0 ? setCookie.Substring(0, i) : setCookie;

                                Console.WriteLine("VPI-Login Succeed");
                                // RES_RELOAD asks the caller to load Href again, this time
                                // carrying the session cookie.
                                Result = ResultCode.RES_RELOAD;
                                MyEvent?.Invoke(this, null);
                            }
                            else
                            {
                                // A successful reply without the session cookie is treated as a
                                // rejected login and returns the caller to the VPI login step.
                                Result = ResultCode.RES_VPI_LOGIN;
                                Realm = "VPI-Login";
                                auth = null;
                                MyEvent?.Invoke(this, null);
                            }
                        }
                    });
                    // Exceptions thrown while starting the upload are caught below and raise no
                    // event.
                    client.UploadValuesAsync(u, param);
                }
                catch (Exception) { }
            }
        }

        public String getBaseUrl(String sUrl)
        {
            String baseUrl = null;
            if (sUrl != null)
            {
                try
                {
                    Uri u = new Uri(Href);
                    // IsDefaultPort is true for port 80 with http and port 443 with https, so
                    // those URLs get no port suffix.
                    if (u.IsDefaultPort)
                    {
                        baseUrl = u.Scheme + "://" + u.Host; // http://url
                    }
                    else
                    {
                        baseUrl = u.Scheme + "://" + u.Host + ":" + u.Port; // http://url:1234
                    }
                    if (u.AbsolutePath != null)
                    {
                        if (u.AbsolutePath.StartsWith("/remote/"))
                        {
                            // Searches from index 8, the length of /remote/, for the slash that
                            // ends the next segment. With no such slash, as in /remote/abc,
                            // nothing is appended.
                            int i = u.AbsolutePath.IndexOf('/', 8);
                            if (i > 0)
                            {
                                baseUrl += u.AbsolutePath.Substring(0, i);
                            }
                        }
                    }
                }
                catch (UriFormatException) { }
            }
            return baseUrl;
        }

        /// <summary>
        /// Returns the cached Realm or parses it once from auth. For example, Basic
        /// realm="VPI-Login" gives VPI-Login, and Basic realm=abc def gives abc. Without auth or
        /// realm= the result is an empty string, which is cached too.
        /// </summary>
        public String getRealm()
        {
            // WWW-Authenticate: Basic realm="VPI-Login"
            if (Realm != null) return Realm;

            // Set to empty before parsing so that a failed parse is remembered and not repeated.
            Realm = "";
            if (auth != null)
            {
                int i = auth.IndexOf("realm=");
                if (i > 0)
                {
                    i += 6;
                    // A quoted value runs to the next quote, and an unquoted one runs to the next
                    // space or to the end of the header.
                    if (auth[i] == '\"')
                    {
                        i++;
                        int j = auth.IndexOf('"', i);
                        if (j > 0)
                        {
                            Realm = auth.Substring(i, j - i);
                        }
                    }
                    else
                    {
                        int j = auth.IndexOf(' ', i);
                        if (j < 0) j = auth.Length;
                        if (j > 0)
                        {
                            Realm = auth.Substring(i, j - i);
                        }
                    }
                }
            }
            return Realm;
        }

        /// <summary>
        /// Unpacks a whole gzip body in memory. A corrupt stream throws, and parseHtmlFile catches
        /// and reports it.
        /// </summary>
        private static byte[] Decompress(byte[] data)
        {
            using (var input = new MemoryStream(data))
            {
                using (var decompressed = new GZipStream(input, CompressionMode.Decompress))
                {
                    using (var output = new MemoryStream())
                    {
                        decompressed.CopyTo(output);
                        return output.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the text encoding in a fixed order: gzip unpacking, byte order mark, charset in
        /// Content-Type, then the system default. Each later step runs only while fileContent is
        /// still null.
        /// </summary>
        private string decodeFileContent(byte[] buffer, string sContentType)
        {
            String fileContent = null;

            if (buffer.Length >= 3)
            {
                // These leading bytes open a gzip stream, so the body is unpacked before any
                // encoding check.
                if (buffer[0] == 0x1F && buffer[1] == 0x8B && buffer[2] == 0x08)
                {
                    buffer = Decompress(buffer);
                }
            }

            // Check Byte Order Mark
            if (buffer.Length > 3)
            {
                // At least four bytes are needed because the UTF-16 and UTF-32 tests read
                // buffer[3]. FF FE starts both UTF-16 LE and UTF-32 LE, so the UTF-16 test
                // requires a non-zero third or fourth byte and FF FE 00 00 reaches the UTF-32
                // branch.
                if (buffer[0] == 0xEF && buffer[1] == 0xBB && buffer[2] == 0xBF)
                {
                    // UTF8
                    fileContent = Encoding.UTF8.GetString(buffer);
                }
                else if (buffer[0] == 0xFF && buffer[1] == 0xFE && (buffer[2] != 0 || buffer[3] != 0))
                {
                    // UTF16 LITTLE_ENDIAN
                    fileContent = Encoding.Unicode.GetString(buffer);
                }
                else if (buffer[0] == 0xFE && buffer[1] == 0xFF)
                {
                    // UTF16 BIG_ENDIAN
                    fileContent = Encoding.BigEndianUnicode.GetString(buffer);
                }
                else if (buffer[0] == 0xFF && buffer[1] == 0xFE && buffer[2] == 0 && buffer[3] == 0)
                {
                    // UTF32
                    fileContent = Encoding.UTF32.GetString(buffer);
                }
            }

            // Reached only when no byte order mark decided the encoding.
            if (fileContent == null && !String.IsNullOrEmpty(sContentType))
            {
                // Check Character-Encoding of HTML Header
                int i = culture.CompareInfo.IndexOf(sContentType, "charset=", CompareOptions.IgnoreCase);
                if (i >= 0)
                {
                    // Any utf-8 after charset= counts, case-insensitively, so text/html;
                    // charset=UTF-8 decodes as UTF-8 here.
                    int j = culture.CompareInfo.IndexOf(sContentType, "utf-8", i + 8, CompareOptions.IgnoreCase);
                    if (j >= 0)
                    {
                        fileContent = Encoding.UTF8.GetString(buffer);
                    }
                    else
                    {
                        String charset = null;
                        char[] separators = { ' ', ';', '"', '\t' };
                        // For example, text/html; charset="ISO-8859-1" leaves "ISO-8859-1", and
                        // splitting on space, semicolon, quote and tab gives ISO-8859-1 as the
                        // first word.
                        String sub = sContentType.Substring(i + 8);
                        String[] words = sub.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                        if (words.Length > 0)
                        {
                            charset = words[0];
                            if (!String.IsNullOrEmpty(charset))
                            {
                                try
                                {
                                    // An unknown charset name throws. The exception is swallowed
                                    // and decoding falls back to the system default below.
                                    Encoding enc = Encoding.GetEncoding(charset);
                                    fileContent = enc.GetString(buffer);
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                }
            }

            if (fileContent == null)
            {
                // Default (system code page)
                fileContent = Encoding.Default.GetString(buffer);
            }

            return fileContent;
        }

        /// <summary>
        /// Decodes the body, classifies it, and then either raises MyEvent or hands over to
        /// StartMicroBrowser or StartChromium, which raise it themselves. Empty decoded text raises
        /// no event. Any exception, including a gzip failure, is reported through MyEvent.
        /// </summary>
        private void parseHtmlFile(string fileName, DownloadDataCompletedEventArgs e, String sContentType)
        {
            try
            {
                String fileContent = decodeFileContent(e.Result, sContentType);

                if (!String.IsNullOrEmpty(fileContent))
                {
                    Result = CheckHtmlFileContent(fileContent);
                    if (Result == ResultCode.RES_META_REDIRECT && location != null)
                    {
                        try
                        {
                            Uri absoluteUri;
                            // Relative-Redirect?
                            if (location.StartsWith("http://") || location.StartsWith("https://"))
                            {
                                absoluteUri = new Uri(location);
                            }
                            else
                            {
                                Uri baseUri = new Uri(Href);
                                absoluteUri = new Uri(baseUri, location);
                            }
                            Href = absoluteUri.ToString();
                            // RES_RELOAD tells the caller to start again with the rewritten Href.
                            Result = ResultCode.RES_RELOAD;
                            MyEvent?.Invoke(this, null);
                        }
                        catch (Exception ex)
                        {
                            MyEvent?.Invoke(this, new TargetEventArgs(ex));
                        }
                    }
                    else if (Result == ResultCode.RES_SBC_LOGIN)
                    {
                        // SBC Web-Server
                        MyEvent?.Invoke(this, null);
                    }
                    else if (Result == ResultCode.RES_IMASTER || Result == ResultCode.RES_WEBVISU_V2)
                    {
                        // Chromium (MicroBrowser)
                        StartMicroBrowser();
                    }
                    else
                    {
                        // Chromium (CefSharp)
                        StartChromium();
                    }
                }
            }
            catch (Exception ex)
            {
                MyEvent?.Invoke(this, new TargetEventArgs(ex));
            }
        }

        /// <summary>
        /// Cancels the download of the latest StartUrlJump, and does nothing before the first call.
        /// </summary>
        public void Abort()
        {
            if (client != null)
            {
                client.CancelAsync();
            }
        }

        /// <summary>
        /// Scans the page for markers in a fixed order: meta refresh, applet, then login form. The
        /// first match decides, and RES_NULL means none matched. Positions found in the lowercased
        /// copy s are reused on fileContent, which assumes lowercasing keeps every character at its
        /// index.
        /// </summary>
        private ResultCode CheckHtmlFileContent(String fileContent)
        {
            ResultCode res = ResultCode.RES_NULL;

            int j, k;

            String s = fileContent.ToLower();

            j = s.IndexOf("<html>");
            if (j == -1)
            {
                j = s.IndexOf("<!doctype html>");
            }
            // When a document start is found, text from </html> onward is cut off, so markers
            // after the closing tag are ignored.
            if (j != -1)
            {
                k = j;
                j = s.IndexOf("</html>", k + 6);
                if (j > 0) s = s.Substring(0, j);
            }

            // META HTTP-EQUIV="refresh" CONTENT="0;url=externalpage.js" 
            j = s.IndexOf("<meta http-equiv=\"refresh\"");
            if (j >= 0)
            {
                // 26 is the length of <meta http-equiv="refresh", so the search for > starts after
                // it. Every later match must lie before that > to belong to the same tag.
                k = j + 26;
                j = s.IndexOf('>', k);
                if (j > 0)
                {
                    int endString = j;
                    // Only a refresh whose content value starts with 0 is followed.
                    j = s.IndexOf("content=\"0", k);
                    if (j > 0 && j < endString)
                    {
                        k = j + 10;
                        j = s.IndexOf("url=", k);
                        if (j > 0 && j < endString)
                        {
                            k = j + 4;
                            j = s.IndexOf('\"', k);
                            if (j > 0 && j < endString)
                            {
                                // For example, <meta http-equiv="refresh"
                                // content="0;url=visu/start.htm"> yields visu/start.htm, cut from
                                // the original text so that its case is kept.
                                location = fileContent.Substring(k, j - k);
                                Console.WriteLine("Target: HTML Redirection to [" + location + "]");
                                return ResultCode.RES_META_REDIRECT;
                            }
                        }
                    }
                }
            }

            // For example, <applet code="imaster.class"> gives RES_IMASTER. An unquoted
            // code=webvisu.class ends at the next space or > and gives RES_WEBVISU_V2. Other
            // applet codes fall through to the form check.
            j = s.IndexOf("<applet ");
            if (j > 0)
            {
                k = j + 8;
                j = s.IndexOf('>', k);
                if (j > 0)
                {
                    int endString = j;
                    j = s.IndexOf("code=", k);
                    if (j > 0 && j < endString)
                    {
                        // 5 is the length of code=, so k now points at the value or at its opening
                        // quote.
                        k = j + 5;
                        if (s[k] == '"')
                        {
                            k++;
                            endString = s.IndexOf('"', k);
                        }
                        else
                        {
                            int space = s.IndexOf(' ', k);
                            if (space > 0 && space < endString)
                                endString = space;
                        }
                        String code = s.Substring(k, endString - k);
                        Console.WriteLine("Target: Applet [" + code + "]");
                        if (code.StartsWith("imaster"))
                        {
                            res = ResultCode.RES_IMASTER;
                        }
                        else if (code.StartsWith("webvisu"))
                        {
                            res = ResultCode.RES_WEBVISU_V2;
                        }

                        if (res != ResultCode.RES_NULL) return res;
                    }
                }
            }

            // For example, <form action="/login.cgi" method="post"> contains login.cgi inside the
            // tag, so the result is RES_SBC_LOGIN.
            j = s.IndexOf("<form ");
            if (j > 0)
            {
                int endString = s.IndexOf(">", j);
                if (endString > 0)
                {
                    String form = s.Substring(j, endString - j);
                    j = form.IndexOf("login.cgi");
                    if (j > 0)
                    {
                        // auth holds this marker instead of a challenge header, and Realm is set
                        // directly so that getRealm returns it without parsing.
                        auth = "login.cgi";
                        Realm = "PCD Web-Server Login";
                        res = ResultCode.RES_SBC_LOGIN;
                        Console.WriteLine("Target: SBC Login [" + auth + "]");
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Only marks the non-applet path and raises MyEvent, leaving the subscriber to decide how
        /// to show Href.
        /// </summary>
        private void StartChromium()
        {
            Console.WriteLine("Target: Start Chromium with " + Href);
            IsApplet = false;
            MyEvent?.Invoke(this, null);
        }

        /// <summary>
        /// Works like StartChromium, but sets IsApplet for the StartMicroBrowser path.
        /// </summary>
        private void StartMicroBrowser()
        {
            Console.WriteLine("Target: Start MicroBrowser with " + Href);
            IsApplet = true;
            MyEvent?.Invoke(this, null);
        }

    }
}

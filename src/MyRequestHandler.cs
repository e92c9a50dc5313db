/*
 * Holds one site credential pair, one proxy pair and one cookie string, set by the caller before
 * or between loads and read from whatever thread the browser calls in on, with no locking.
 * GetAuthCredentials answers a challenge from the pair that matches isProxy. OnBeforeResourceLoad
 * puts the cookie on every request and replaces any Cookie header already there.
 */
using System;
using System.Net;
using CefSharp;

namespace AutomationBrowser
{
    /// <summary>
    /// Hands the credentials and the cookie that MainForm got for the current station to the
    /// Chromium view.
    /// </summary>
    class MyRequestHandler : IRequestHandler
    {
        private String httpUsername;
        private String httpPassword;
        private String proxyUsername;
        private String proxyPassword;
        private String cookie;

        public void SetCredentials(String username, String password, bool isProxy)
        {
            if (isProxy)
            {
                proxyUsername = username;
                proxyPassword = password;
            }
            else
            {
                httpUsername = username;
                httpPassword = password;
            }
        }

        public void SetCookie(String cookie)
        {
            this.cookie = cookie;
        }

        public void OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, WebHeaderCollection headers)
        {
            if (!String.IsNullOrEmpty(cookie))
            {
                headers[HttpRequestHeader.Cookie] = cookie;
            }
        }

        public bool GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, String originUrl, bool isProxy, String host, int port, String realm, String scheme, IAuthCallback callback)
        {
            String username = isProxy ? proxyUsername : httpUsername;
            String password = isProxy ? proxyPassword : httpPassword;
            // Both halves must be set, though an empty string counts as set. With either one null
            // it returns false and declines the challenge, so the load fails with the server's 401
            // or 407, as the first test shows.
            if (username == null || password == null)
            {
                return false;
            }
            callback.Continue(username, password);
            return true;
        }
    }
}

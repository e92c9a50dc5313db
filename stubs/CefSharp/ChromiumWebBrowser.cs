// Stand-in for CefSharp.WinForms.ChromiumWebBrowser. It downloads each page for real (headers and
// credentials from the RequestHandler, Basic authorization) and keeps a back/forward history, but it
// renders no HTML: it shows the page's title and address as plain text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public interface IWinFormsWebBrowser : IWebBrowser
    {
    }

    public class ChromiumWebBrowser : Control, IWinFormsWebBrowser
    {
        private readonly TextBox view;
        private readonly List<string> history = new List<string>();
        private int historyIndex = -1;

        public ChromiumWebBrowser(string address)
        {
            Dock = DockStyle.Fill;
            view = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill };
            view.KeyDown += (s, e) => e.Handled = HandKey(KeyType.RawKeyDown, e.KeyValue, e.Modifiers, e.Alt);
            view.KeyUp += (s, e) => e.Handled = HandKey(KeyType.KeyUp, e.KeyValue, e.Modifiers, e.Alt);
            view.KeyPress += (s, e) => e.Handled = HandKey(KeyType.Char, e.KeyChar, ModifierKeys, (ModifierKeys & Keys.Alt) != 0);
            Controls.Add(view);
            if (!string.IsNullOrEmpty(address))
                Load(address);
        }

        public IKeyboardHandler KeyboardHandler { get; set; }
        public IRequestHandler RequestHandler { get; set; }

        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public bool CanGoBack
        {
            get { lock (history) return historyIndex > 0; }
        }

        public bool CanGoForward
        {
            get { lock (history) return historyIndex < history.Count - 1; }
        }

        public void Load(string url)
        {
            lock (history)
            {
                history.RemoveRange(historyIndex + 1, history.Count - historyIndex - 1);
                history.Add(url);
                historyIndex++;
            }
            Navigate(url);
        }

        public void Back()
        {
            string url;
            lock (history)
            {
                if (historyIndex <= 0) return;
                url = history[--historyIndex];
            }
            Navigate(url);
        }

        public void Forward()
        {
            string url;
            lock (history)
            {
                if (historyIndex >= history.Count - 1) return;
                url = history[++historyIndex];
            }
            Navigate(url);
        }

        private void Navigate(string url)
        {
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(CanGoBack, CanGoForward));
            ThreadPool.QueueUserWorkItem(delegate { Download(url); });
        }

        private void Download(string url)
        {
            string authorization = null;
            HttpRequestHeader authorizationHeader = HttpRequestHeader.Authorization;
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    if (Cef.Settings != null && Cef.Settings.IgnoreCertificateErrors)
                        request.ServerCertificateValidationCallback = delegate { return true; };
                    if (RequestHandler != null)
                        RequestHandler.OnBeforeResourceLoad(this, null, request.Headers);
                    if (authorization != null)
                        request.Headers[authorizationHeader] = authorization;

                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        Match title = Regex.Match(reader.ReadToEnd(), "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        ShowText(title.Groups[1].Value.Trim() + Environment.NewLine + response.ResponseUri);
                    }
                }
                catch (WebException ex)
                {
                    HttpWebResponse response = ex.Response as HttpWebResponse;
                    int status = response != null ? (int)response.StatusCode : 0;
                    AuthCallback callback = new AuthCallback();
                    if (attempt == 0 && (status == 401 || status == 407) && RequestHandler != null)
                    {
                        bool isProxy = status == 407;
                        Uri uri = new Uri(url);
                        string challenge = response.Headers[isProxy ? HttpResponseHeader.ProxyAuthenticate : HttpResponseHeader.WwwAuthenticate];
                        string realm = Regex.Match(challenge ?? "", "realm=\"?([^\"]*)").Groups[1].Value;
                        // Unlike CefSharp, which passes the IBrowser and the challenge's own
                        // scheme and lets the handler call Continue after returning true, this
                        // stub passes null and always "basic". It also needs Continue to be called
                        // before GetAuthCredentials returns, and then retries once with a Basic
                        // header.
                        if (RequestHandler.GetAuthCredentials(this, null, url, isProxy, uri.Host, uri.Port, realm, "basic", callback) && callback.Username != null)
                        {
                            authorizationHeader = isProxy ? HttpRequestHeader.ProxyAuthorization : HttpRequestHeader.Authorization;
                            authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(callback.Username + ":" + callback.Password));
                            continue;
                        }
                    }
                    RaiseLoadError(status != 0 ? status : -(int)ex.Status, ex.Message);
                }
                catch (Exception ex)
                {
                    RaiseLoadError(-1, ex.Message);
                }
                break;
            }
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(CanGoBack, CanGoForward));
        }

        private void RaiseLoadError(int errorCode, string errorText)
        {
            ShowText(errorText);
            LoadError?.Invoke(this, new LoadErrorEventArgs(errorCode, errorText));
        }

        private void ShowText(string text)
        {
            if (IsHandleCreated)
                BeginInvoke(new Action(() => view.Text = text));
        }

        private bool HandKey(KeyType type, int keyCode, Keys modifiers, bool isSystemKey)
        {
            IKeyboardHandler handler = KeyboardHandler;
            if (handler == null)
                return false;
            CefEventFlags flags = CefEventFlags.None;
            if ((modifiers & Keys.Shift) != 0) flags |= CefEventFlags.ShiftDown;
            if ((modifiers & Keys.Control) != 0) flags |= CefEventFlags.ControlDown;
            if ((modifiers & Keys.Alt) != 0) flags |= CefEventFlags.AltDown;
            bool isKeyboardShortcut = false;
            // Passes null for the browser and 0 as the native key code, where CefSharp passes the
            // IBrowser and the platform key code.
            if (handler.OnPreKeyEvent(this, null, type, keyCode, 0, flags, isSystemKey, ref isKeyboardShortcut))
                return true;
            return handler.OnKeyEvent(this, null, type, keyCode, 0, flags, isSystemKey);
        }

        private class AuthCallback : IAuthCallback
        {
            public string Username;
            public string Password;

            public void Continue(string username, string password)
            {
                Username = username;
                Password = password;
            }

            /// <summary>
            /// This stub's Cancel does nothing, whereas CefSharp's cancels the pending request. A
            /// declined challenge still ends in LoadError because Username stays null.
            /// </summary>
            public void Cancel()
            {
            }
        }
    }
}

// Stand-in for CefSharp: no registry here serves it and its Chromium engine cannot run on this
// machine. It holds only the members that AutomationBrowser uses.
using System;
using System.Net;

namespace CefSharp
{
    public class CefSettings
    {
        public bool IgnoreCertificateErrors { get; set; }
    }

    public static class Cef
    {
        internal static CefSettings Settings { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            Settings = settings;
            return true;
        }

        public static void Shutdown()
        {
            Settings = null;
        }
    }

    public enum KeyType
    {
        RawKeyDown,
        KeyDown,
        KeyUp,
        Char
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0,
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3
    }

    public interface IBrowser
    {
    }

    public interface IWebBrowser
    {
        IRequestHandler RequestHandler { get; set; }
        bool CanGoBack { get; }
        bool CanGoForward { get; }
        void Back();
        void Forward();
    }

    public interface IKeyboardHandler
    {
        bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut);
        bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey);
    }

    public interface IAuthCallback
    {
        void Continue(string username, string password);
        void Cancel();
    }

    public interface IRequestHandler
    {
        /// <summary>Called before each request is sent; the handler may add headers, such as a cookie.</summary>
        void OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, WebHeaderCollection headers);

        /// <summary>Called on a 401 (isProxy false) or 407 (isProxy true) challenge. Returns true when
        /// it answers through the callback.</summary>
        bool GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback);
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(int errorCode, string errorText)
        {
            ErrorCode = errorCode;
            ErrorText = errorText;
        }

        public int ErrorCode { get; private set; }
        public string ErrorText { get; private set; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool canGoBack, bool canGoForward)
        {
            CanGoBack = canGoBack;
            CanGoForward = canGoForward;
        }

        public bool CanGoBack { get; private set; }
        public bool CanGoForward { get; private set; }
    }
}

using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Xunit;

// The program's windows share one display and one set of settings: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutomationBrowser.Tests
{
    /// <summary>
    /// Points the app-data folder and the settings at a folder of this test run's own.
    /// </summary>
    static class Sandbox
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "AutomationBrowser.Tests." + Process.GetCurrentProcess().Id);

        static Sandbox()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "data"));
        }

        /// <summary>Runs the static constructor, before anything reads a folder or a setting.</summary>
        public static void Enter()
        {
        }

        public static string AppDataFile(string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValtaVo\\AutomationBrowser", fileName);
        }

        /// <summary>Runs the window's messages until the condition holds; false after 10 s.</summary>
        public static bool PumpUntil(Func<bool> condition)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > 10000)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public static void Pump(int ms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            PumpUntil(() => sw.ElapsedMilliseconds >= ms);
        }
    }

    /// <summary>
    /// The main window behind the licence check: MainForm is created, and given what MainForm_Load
    /// creates before the check (the MicroBrowser, the Chromium view, the request handler), but
    /// MainForm_Load itself, and so the check, never runs.
    /// </summary>
    sealed class BehindTheGate : IDisposable
    {
        public readonly MainForm Form;
        public readonly MicroBrowser MicroBrowser;
        public readonly ChromiumWebBrowser ChromeBrowser;

        public BehindTheGate()
        {
            Sandbox.Enter();
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Form = new MainForm();
            Form.Load -= Handler<EventHandler>("MainForm_Load");

            MicroBrowser = new MicroBrowser { HandleKey = false };
            MicroBrowser.MyEvent += Handler<MicroBrowser.MicroBrowserEventHandler>("MicroBrowser_OnEvent");

            Cef.Initialize(new CefSettings());
            ChromeBrowser = new ChromiumWebBrowser("");
            ChromeBrowser.KeyboardHandler = Form;
            ChromeBrowser.LoadError += Handler<EventHandler<LoadErrorEventArgs>>("ChromeBrowser_LoadError");
            ChromeBrowser.LoadingStateChanged += Handler<EventHandler<LoadingStateChangedEventArgs>>("OnBrowserLoadingStateChanged");
            ChromeBrowser.PreviewKeyDown += Handler<PreviewKeyDownEventHandler>("ChromeBrowser_PreviewKeyDown");
            MyRequestHandler requestHandler = new MyRequestHandler();
            ChromeBrowser.RequestHandler = requestHandler;

            Set("microBrowser", MicroBrowser);
            Set("chromeBrowser", ChromeBrowser);
            Set("requestHandler", requestHandler);
            typeof(MainForm).GetProperty("Browser").SetValue(Form, ChromeBrowser);
            Form.Show();
        }

        public T Get<T>(string field)
        {
            return Private.Get<T>(Form, field);
        }

        public void Set(string field, object value)
        {
            Private.Set(Form, field, value);
        }

        /// <summary>Calls one of MainForm's own methods, such as a handler.</summary>
        public object Call(string method, params object[] args)
        {
            return Private.Call(Form, method, args);
        }

        public string Status
        {
            get { return Get<Label>("labelStatus").Text; }
        }

        /// <summary>Types the URL and presses Connect, then waits until the status line has no "Loading".</summary>
        public void Connect(string url)
        {
            Get<TextBox>("txtUrl").Text = url;
            Call("btnConnect_Click", this, EventArgs.Empty);
            Assert.True(Sandbox.PumpUntil(() => Status != Strings.Loading), "still loading " + url);
        }

        private T Handler<T>(string method) where T : class
        {
            return Delegate.CreateDelegate(typeof(T), Form, method) as T;
        }

        public void Dispose()
        {
            Set("Modified", false);
            Form.Close();
            Form.Dispose();
            Sandbox.Pump(50);
        }
    }

    /// <summary>
    /// Runs one of Target's requests to its event.
    /// </summary>
    static class Targets
    {
        /// <summary>Starts the download and waits for Target's event; answers its arguments.</summary>
        public static Target.TargetEventArgs Download(Target target, string url)
        {
            bool done = false;
            Target.TargetEventArgs args = null;
            Target.TargetEventHandler handler = (s, e) => { args = e; done = true; };
            target.MyEvent += handler;
            target.StartUrlJump(url);
            Assert.True(Sandbox.PumpUntil(() => done));
            target.MyEvent -= handler;
            return args;
        }
    }

    /// <summary>
    /// Answers each modal dialog that opens while it lives, as a user would: a WinForms timer hands
    /// the dialog to the test's answer, which reads what it shows, fills its fields and sets its
    /// DialogResult.
    /// </summary>
    sealed class DialogAnswerer : IDisposable
    {
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 20 };
        private Form answered;

        public DialogAnswerer(Action<Form> answer)
        {
            timer.Tick += delegate
            {
                // A dialog shown again keeps its last DialogResult: it is told apart by being hidden between.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && f != answered);
                if (dialog != null)
                {
                    answered = dialog;
                    dialog.VisibleChanged -= Hidden;
                    dialog.VisibleChanged += Hidden;
                    answer(dialog);
                }
            };
            timer.Start();
        }

        private void Hidden(object sender, EventArgs e)
        {
            if (!((Form)sender).Visible)
                answered = null;
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    /// <summary>
    /// Reaches the private fields and handlers of the program's windows, as their events would.
    /// </summary>
    static class Private
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, Members).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, Members).SetValue(target, value);
        }

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethods(Members)
                    .First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }

    /// <summary>
    /// An HTTP server on 127.0.0.1 that answers each request through the test's handler and keeps
    /// what came in; with https, it shows a self-signed certificate that no one trusts.
    /// </summary>
    sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string Url;
        public readonly ConcurrentQueue<HttpListenerRequest> Requests = new ConcurrentQueue<HttpListenerRequest>();

        public LoopbackServer(Action<HttpListenerContext> handler, bool https = false)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            Url = (https ? "https" : "http") + "://127.0.0.1:" + port + "/";
            probe.Stop();
            if (https)
            {
                // Mono's HttpListener takes the port's certificate and key from this folder.
                string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener", port.ToString());
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                OpenSsl("req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=127.0.0.1 -keyout " + file + ".pem -outform DER -out " + file + ".cer");
                OpenSsl("rsa -in " + file + ".pem -outform PVK -pvk-none -out " + file + ".pvk");
            }
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        Requests.Enqueue(context.Request);
                        handler(context);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        private static void OpenSsl(string arguments)
        {
            using (Process openssl = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                openssl.StandardError.ReadToEnd();
                openssl.WaitForExit();
            }
        }

        public static void Reply(HttpListenerContext context, int status, string body, params string[] headers)
        {
            context.Response.StatusCode = status;
            for (int i = 0; i + 1 < headers.Length; i += 2)
                context.Response.AddHeader(headers[i], headers[i + 1]);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}

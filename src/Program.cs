/*
 * Starts the Windows Forms application on an STA thread, first switching the UI culture to the
 * saved Language setting so that localized resources load in that language.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace AutomationBrowser
{
    internal static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // An empty or missing setting keeps the system's UI culture.
            if (!String.IsNullOrEmpty(Properties.Settings.Default.Language))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Properties.Settings.Default.Language);
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}

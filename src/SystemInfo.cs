/*
 * Reports facts about the running Windows machine, drawn from the WMI Win32_OperatingSystem class,
 * the registry and .NET culture settings. GetOsName returns just the system caption, while
 * GetSystemInfo builds a multi-line text report with CRLF line breaks covering the operating
 * system, the first processor and the UI languages.
 */
using System;
using System.Management;
using Microsoft.Win32;
using System.Globalization;

namespace AutomationBrowser
{
    class SystemInfo
    {
        private const string CRLF = "\r\n";

        public static String GetOsName()
        {
            // Returned as is when the query yields no object with a Caption.
            string name = "Windows";

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem");

            // If several objects came back, the last one with a Caption wins.
            foreach (ManagementObject os in searcher.Get())
            {
                if (os["Caption"] != null) {
                    name = os["Caption"].ToString();
                    // The prefix is ten characters long, so "Microsoft Windows 10 Pro" becomes
                    // "Windows 10 Pro".
                    if (name.StartsWith("Microsoft ")) name = name.Substring(10);    // Remove "Microsoft " prefix
                }
            }

            return name;
        }

        public static String GetSystemInfo()
        {
            string msg;

            msg = "Operating System:" + CRLF;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem");

            foreach (ManagementObject os in searcher.Get())
            {
                // Each property adds its line only when WMI gives a value, so the report leaves
                // out missing fields rather than printing blanks.
                if (os["Caption"] != null) {
                    msg += " OS Name:  " + os["Caption"].ToString() + CRLF;
                }
                if (os["Version"] != null) {
                    msg += " OS Version:  " + os["Version"].ToString() + CRLF;
                }
                if (os["OSArchitecture"] != null) {
                    msg += " OS Architecture:  " + os["OSArchitecture"].ToString() + CRLF;
                }
                if (os["CSDVersion"] != null) {
                    msg += " OS Service Pack:  " + os["CSDVersion"].ToString() + CRLF;
                }
                if (os["FreePhysicalMemory"] != null) {
                    msg += " Free Physical Memory:  " + os["FreePhysicalMemory"].ToString() + CRLF;
                }
                if (os["FreeVirtualMemory"] != null) {
                    msg += " Free Virtual Memory:  " + os["FreeVirtualMemory"].ToString() + CRLF;
                }
                if (os["NumberOfProcesses"] != null) {
                    msg += " Number Of Processes:  " + os["NumberOfProcesses"].ToString() + CRLF;
                }
            }

            msg += "Processor:" + CRLF;
            String cpu;
            cpu = "Undefined";
            // Only processor 0 is read, with read-only access; a missing key or value leaves
            // "Undefined" in the report.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey("Hardware\\Description\\System\\CentralProcessor\\0", RegistryKeyPermissionCheck.ReadSubTree);
            if (rk != null) {
                if (rk.GetValue("ProcessorNameString") != null) {
                    cpu = rk.GetValue("ProcessorNameString").ToString();
                }
                rk.Close();
            }
            msg += " " + cpu + CRLF;

            // Installed is the UI language the system was set up with; current is the one this
            // thread uses, and the two can differ.
            CultureInfo info = CultureInfo.InstalledUICulture;
            msg += "Languages:" + CRLF;
            msg += " Installed: " + info.DisplayName + " (" + info.Name + ")" + CRLF;
            info = CultureInfo.CurrentUICulture;
            msg += " Current: " + info.DisplayName + " (" + info.Name + ")" + CRLF;

            return msg;
        }

    }
}

/*
 * Keeps every saved login in one static list shared by the whole process, and writes it to and
 * reads it from an XML file of credentials elements under a credentials_list root. Add and Remove
 * set Modified, and only LoadFrom or a successful SaveTo clear it. LoadFrom empties the list
 * before reading, so it replaces the list and never merges into it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;

namespace AutomationBrowser
{
    /// <summary>
    /// One saved login, and the store of all saved logins, which MainForm keeps in the credentials
    /// file of the app-data folder.
    /// </summary>
    class Credentials
    {
        public const String DefaultFileName = "MB_CREDENTIALS.xml";

        private static readonly List<Credentials> credentialsList = new List<Credentials>();

        // [Constructor]

        public Credentials(String key, String username, String password)
        {
            Key = key;
            Username = username;
            Password = password;
        }

        // [Properties]

        public String Key { get; private set; }
        public String Username { get; private set; }
        public String Password { get; private set; }

        /// <summary>
        /// Stays true after a SaveTo that fails with an IOException.
        /// </summary>
        public static bool Modified { get; private set; }

        // [Methods]

        public String ToXmlString()
        {
            // A login without a user name (the SBC password) leaves the element out, so it loads
            // back as null.
            string xmlStr = "<credentials><key>" + SecurityElement.Escape(Key) + "</key>";
            if (Username != null)
                xmlStr += "<username>" + SecurityElement.Escape(Username) + "</username>";
            xmlStr += "<password>" + SecurityElement.Escape(Password) + "</password></credentials>";
            return xmlStr;
        }

        // [Static Methods]

        public static Credentials GetCrentialsWithKey(String key)
        {
            // Keys match ordinally and case-sensitively, and a key with no login gives null. Add
            // keeps keys unique but LoadFrom does not, so when a loaded file repeats a key, the
            // earliest login wins.
            return credentialsList.Find(c => c.Key == key);
        }

        /// <summary>
        /// Replaces the login saved under the same key.
        /// </summary>
        public static void Add(Credentials credentials)
        {
            // Removing first keeps one login per key. The new login goes to the end, so SaveTo
            // writes logins in the order they were last added.
            credentialsList.RemoveAll(c => c.Key == credentials.Key);
            credentialsList.Add(credentials);
            Modified = true;
        }

        public static void Remove(Credentials credentials)
        {
            // Removes by reference, since Equals is not overridden, so the argument must be the
            // instance the store holds, such as one from GetCrentialsWithKey. Modified is set even
            // when nothing matched.
            credentialsList.Remove(credentials);
            Modified = true;
        }

        /// <summary>
        /// Replaces the store with the logins of the file; a missing or broken file loads nothing.
        /// </summary>
        public static int LoadFrom(String fileName)
        {
            credentialsList.Clear();
            Modified = false;

            // Only XML and I/O failures are caught, and they arrive from Load, before any login is
            // added, so the list is left empty. Other exceptions, such as
            // UnauthorizedAccessException, reach the caller.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fileName);

                // The absolute path ignores the node it is called on, so only credentials elements
                // directly under a credentials_list root load, and any other root loads nothing.
                foreach (XmlNode credentialsNode in xmlDoc.DocumentElement.SelectNodes("/credentials_list/credentials"))
                {
                    String key = null, username = null, password = null;
                    foreach (XmlNode node in credentialsNode.ChildNodes)
                    {
                        if (node.Name.Equals("key")) key = node.InnerText;
                        else if (node.Name.Equals("username")) username = node.InnerText;
                        else if (node.Name.Equals("password")) password = node.InnerText;
                    }
                    // A missing user name is allowed, as ToXmlString writes for password-only
                    // logins, but a login without a key or a password is skipped. A repeated child
                    // element keeps its last value.
                    if (key != null && password != null)
                        credentialsList.Add(new Credentials(key, username, password));
                }
            }
            catch (XmlException e)
            {
                Console.WriteLine(e.Message);
            }
            catch (IOException)
            {
                Console.WriteLine("File not found: " + fileName);
            }

            return credentialsList.Count;
        }

        public static void SaveTo(String filePath)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                using (StreamWriter sw = new StreamWriter(File.Create(filePath), Encoding.UTF8))
                {
                    sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\" ?>");
                    sw.WriteLine("<credentials_list>");
                    foreach (Credentials credentials in credentialsList)
                    {
                        sw.WriteLine(credentials.ToXmlString());
                    }
                    sw.WriteLine("</credentials_list>");
                }
                Modified = false;
            }
            catch (IOException e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}

/*
 * Keeps a list of named links (stations), each with a start mode and a modification time, and
 * moves that list between a ListView and an XML file. LoadStations reads a file whose root is a
 * stations element and adds one ListView row per usable station element, storing the Station
 * object in the row's Tag. SaveStations walks the rows in order and rewrites the whole file from
 * each row's Station, or from the row's text when it has none. ToXmlString produces the
 * per-station element that LoadStations parses back.
 */
using System;
using System.Text;
using System.Windows.Forms;

using System.IO;
using System.Security;
using System.Xml;

namespace AutomationBrowser
{
    class Station       // 我天馬放送局
    {
        /// <summary>
        /// Entries line up by position with the StartMode values, so (int)mode picks the matching
        /// label, e.g. FORCE_HTML5 (1) gives "HTML 5".
        /// </summary>
        public static readonly String[] StartModeStr = { "Auto", "HTML 5", "MicroBrowser" };
        /// <summary>
        /// The numeric values are what ToXmlString writes into start_mode and what LoadStations
        /// compares against "1" and "2", so renumbering them changes how saved files are read.
        /// </summary>
        public enum StartMode
        {
            AUTO_DETECT = 0,
            FORCE_HTML5 = 1,
            FORCE_MICROBROWSER = 2
        }

        // [Constructor]

        public Station()
        {
        }

        public Station(String name, String href)
        {
            Name = name;
            Href = href;
            // Stamps the current local time with its UTC offset, so rows rebuilt in SaveStations
            // get a time that parses back.
            DateTime dt = DateTime.Now;
            String format = "yyyy-MM-dd HH:mm:ss zzz";
            Modified_time = dt.ToString(format);
            Start_mode = StartMode.AUTO_DETECT;
        }

        // [Properties]

        public string Name
        {
            get;
            set;
        }

        public string Href
        {
            get;
            set;
        }

        public string Modified_time
        {
            get;
            set;
        }

        public StartMode Start_mode
        {
            get;
            set;
        }

        // [Methods]

        public override string ToString()
        {
            return Name + " " + Href;
        }

        public String ToXmlString()
        {
            // Escaping keeps names and links containing characters such as & or < from breaking
            // the element.
            string xmlStr = "<station><name>" + SecurityElement.Escape(Name) + "</name><href>" + SecurityElement.Escape(Href) + "</href>";
            // AUTO_DETECT is never written; a station loaded without start_mode keeps the enum
            // default 0, which is AUTO_DETECT.
            if (Start_mode != StartMode.AUTO_DETECT ) {
                int start_mode = (int)Start_mode;
                xmlStr += String.Format("<start_mode>{0}</start_mode>", start_mode);
            }
            if (!String.IsNullOrEmpty(Modified_time)) {
                DateTime dtTmp;
                // The parse only checks that the text is a date and time; the original text is
                // written, not the parsed value.
                if (DateTime.TryParse(Modified_time, out dtTmp)) {
                    xmlStr += ("<modified_time>" + Modified_time + "</modified_time>");
                }
            }
            xmlStr += "</station>";
            
            return xmlStr;
        }

        // [Static Methods]

        public static int LoadStations(String fileName, ListView listView)
        {
            int i = 0;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external resources referenced by the file are not fetched
                // while loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fileName);

                // The root element must be stations for this absolute path to find anything.
                XmlNode xmlNode = xmlDoc.DocumentElement.SelectSingleNode("/stations");
                foreach (XmlNode stationNode in xmlNode.ChildNodes)
                {
                    // Other child nodes, such as comments or differently named elements, are
                    // skipped.
                    if (stationNode.Name.Equals("station"))
                    {
                        Station station = new Station();

                        foreach (XmlNode node in stationNode.ChildNodes)
                        {
                            if (node.Name.Equals("name")) {
                                station.Name = node.InnerText;
                            }
                            else if (node.Name.Equals("href")) {
                                station.Href = node.InnerText;
                            }
                            else if (node.Name.Equals("modified_time")) {
                                station.Modified_time = node.InnerText;
                            }
                            else if (node.Name.Equals("start_mode")) {
                                // Any text other than "1" or "2", e.g. "0" or "abc", falls back to
                                // AUTO_DETECT.
                                if (node.InnerText.Equals("1")) station.Start_mode = StartMode.FORCE_HTML5;
                                else if (node.InnerText.Equals("2")) station.Start_mode = StartMode.FORCE_MICROBROWSER;
                                else station.Start_mode = StartMode.AUTO_DETECT;
                            }
                        }
                        // A station needs a name or a link to be listed; one with neither is
                        // dropped and not counted.
                        if (!String.IsNullOrEmpty(station.Name) || !String.IsNullOrEmpty(station.Href)) {
                            ListViewItem lvi = new ListViewItem(station.Name);
                            lvi.SubItems.Add(station.Href);
                            // Keeping the whole Station lets SaveStations write back the start
                            // mode and time, which the two columns do not hold.
                            lvi.Tag = station;      // Tag is "a place for programmer to attach custom data to object"
                            listView.Items.Add(lvi);
                            i++;
                        }
                    }
                }
            }
            catch (XmlException e)
            {
                // Rows added before the error stay in the list, and the count returned covers only
                // those.
                Console.WriteLine(e.Message);
            }
            catch (IOException)
            {
                // Missing files and missing directories are both IOException subclasses, so both
                // end up here and return the count so far.
                Console.WriteLine("File not found: " + fileName);
            }

            return i;
        }	// End of LoadStations


        /// <summary>
        /// Overwrites the file in full each time and returns 0, or -1 when the write failed.
        /// </summary>
        public static int SaveStations(String filePath, ListView listView)
        {
            try
            {
                // Succeeds without change when the directory already exists.
                DirectoryInfo di = System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));

                Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(filePath));

                //使用StreamWriter來往文件裏寫內容
                using (StreamWriter sw = new StreamWriter(File.Create(filePath), Encoding.UTF8))
                {
                    // The declared encoding matches the UTF-8 writer.
                    sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\" ?>");
                    sw.WriteLine("<stations>");
                    foreach (ListViewItem lvi in listView.Items)
                    {
                        Station station = (Station)lvi.Tag;
                        // Rows without a Station are rebuilt from the text and second column,
                        // getting a new timestamp and AUTO_DETECT.
                        if (station != null)
                            sw.WriteLine(station.ToXmlString());
                        else
                            sw.WriteLine(new Station(lvi.Text, lvi.SubItems[1].Text).ToXmlString());
                    }
                    sw.WriteLine("</stations>");
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Only I/O and access errors become -1; any other exception reaches the caller.
                Console.WriteLine(e.Message);
                return -1;
            }

            return 0;
        }   // End of SaveStations
    }
}

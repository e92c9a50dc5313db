using System;
using System.IO;

namespace AutomationBrowser
{
    /// <summary>
    /// The licence file: the licensee's name on the first line and the key on the second. The key
    /// belongs to one machine, the one whose volume serial it was made for.
    /// </summary>
    class Licence
    {
        public String Name { get; private set; }
        public String Key { get; private set; }

        /// <summary>
        /// Answers how many of the file's values were read, 0 when there is no file.
        /// </summary>
        public int LoadFrom(String fileName)
        {
            Name = null;
            Key = null;
            if (!File.Exists(fileName))
                return 0;

            String[] lines = File.ReadAllLines(fileName);
            if (lines.Length > 0 && lines[0].Trim().Length > 0)
                Name = lines[0].Trim();
            if (lines.Length > 1 && lines[1].Trim().Length > 0)
                Key = lines[1].Trim();

            return (Name != null ? 1 : 0) + (Key != null ? 1 : 0);
        }

        public bool IsValid()
        {
            if (Name == null || Key == null)
                return false;

            string toEncrypt = Name + ":" + MicroBrowser.GetVolumeSerial(null);
            return Key.Equals(EasyMD5.Hash(toEncrypt));
        }

        public static void SaveTo(String fileName, String name, String key)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllLines(fileName, new String[] { name, key });
        }
    }
}

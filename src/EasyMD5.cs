/*
 * Turns text into a 32-character digest string, two hex digits for each of MD5's 16 bytes, so
 * equal text always gives equal strings; null text throws in GetBytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace AutomationBrowser
{
    static class EasyMD5
    {
        /// <summary>
        /// The MD5 of the text's UTF-8 bytes, as lowercase hex.
        /// </summary>
        public static String Hash(String text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}

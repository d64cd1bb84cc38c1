using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net; /* Network libs */
using System.Windows.Controls;

namespace Launcher
{
    /// <summary>
    /// Helper Class, always used by method in a namespace
    /// </summary>
    public static class GeneralHelper
    {
        /// <summary>
        /// Global proxy
        /// </summary>
        public static WebProxy Proxy;
        /// <summary>
        /// Returns the data from the given address
        /// </summary>
        /// <param name="url"></param>URL or path to read the data from
        /// <returns></returns>
        public static string GetXml(string url)
        {
            // Null or empty input gives an empty string, with no request made.
            if (String.IsNullOrEmpty(url))
                return String.Empty;

            var wc = new WebClient();
            StreamReader sr = null;

            if (Proxy != null)
                wc.Proxy = Proxy;

            // Some servers reject requests that have no browser-like agent string.
            wc.Headers["User-Agent"] =
                "Mozilla/4.0 (Compatible; Windows NT 5.1; MSIE 8.0) " +
                "(compatible; MSIE 8.0; Windows NT 5.1;)";
            try
            {
                sr = new StreamReader(wc.OpenRead(url));
                var firstline = sr.ReadLine();

                // Only the first line is checked for an XML encoding declaration; if one is found,
                // the source is read a second time with that encoding.
                if (firstline.Contains("encoding"))
                {
                    //skip past encoding, the equals sign, any spaces and the opening quote, double or single
                    var encoding = firstline.Substring(firstline.IndexOf("encoding") + 8).TrimStart(' ', '=', '"', '\'');
                    var declared = System.Text.Encoding.GetEncoding(encoding.Substring(0, encoding.IndexOfAny(new[] { '"', '\'' })));
                    sr.Close();
                    sr = new StreamReader(wc.OpenRead(url), declared);
                    firstline = "";
                }
                else if (!sr.EndOfStream)
                {
                    // Puts back the line break that ReadLine took off the first line.
                    firstline += "\n";
                }

                // When no declaration was found, the first line has already been consumed and must
                // be prepended again.
                var data = firstline + sr.ReadToEnd();
                sr.Close();
                return data;
            }
            catch (Exception)
            {
                // Any network, read or decoding failure returns an empty string, so callers cannot
                // tell it apart from an empty document.
                return String.Empty;
            }
            finally
            {
                // Closing the reader closes the response stream, on the error path too.
                if (sr != null) sr.Close();
                wc.Dispose();
            }
        }
    }
}

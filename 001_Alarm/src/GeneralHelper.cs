using System;
using System.Text;
using System.Windows;
using System.Windows.Media.Animation;
using MetroSidebarTile;

namespace Alarm
{
    public static class GeneralHelper
    {
        /// <summary>
        /// When null, WebClient keeps its default proxy.
        /// </summary>
        public static System.Net.WebProxy Proxy;

        /// <summary>
        /// Get an URL as string
        /// </summary>
        /// <param name="url">URL to fetch</param>
        /// <returns>String with the content</returns>
        public static string GetXml(string url)
        {
            if (string.IsNullOrEmpty(url)) {
                return string.Empty;
            }

            var aClient = new System.Net.WebClient();

            if (Proxy != null) {
                aClient.Proxy = Proxy;
            }

            aClient.Headers["User-Agent"] = "Mozilla/4.0 (Compatible; Windows NT 5.1; MSIE 8.0) (compatible; MSIE 8.0; Windows NT 5.1;)";

            try
            {
                var aReader = new System.IO.StreamReader(aClient.OpenRead(url));
                string xmlHeaderLine = aReader.ReadLine();

                // An empty body makes ReadLine return null, so this throws and the method returns
                // empty text.
                if (xmlHeaderLine.Contains("encoding"))
                {
                    // Skips the 10 characters of "encoding=" plus the opening quote, so
                    // encoding="utf-8" leaves utf-8 and the text after it up to the next quote.
                    string aArg = xmlHeaderLine.Substring(xmlHeaderLine.IndexOf("encoding") + 10);
                    aArg = aArg.Substring(0, aArg.IndexOf('"'));

                    aReader.Close();

                    // Downloads the address a second time so the whole body is decoded with the
                    // declared encoding; the first line is dropped because the new reader returns
                    // it again.
                    aReader = new System.IO.StreamReader(aClient.OpenRead(url), Encoding.GetEncoding(aArg));
                    xmlHeaderLine = "";
                }

                return xmlHeaderLine + aReader.ReadToEnd();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}

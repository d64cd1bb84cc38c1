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
            System.IO.StreamReader aReader = null;

            if (Proxy != null) {
                aClient.Proxy = Proxy;
            }

            aClient.Headers["User-Agent"] = "Mozilla/4.0 (Compatible; Windows NT 5.1; MSIE 8.0) (compatible; MSIE 8.0; Windows NT 5.1;)";

            try
            {
                aReader = new System.IO.StreamReader(aClient.OpenRead(url));
                string xmlHeaderLine = aReader.ReadLine();

                // An empty body makes ReadLine return null, so this throws and the method returns
                // empty text.
                if (xmlHeaderLine.Contains("encoding"))
                {
                    // Skips "encoding", the equals sign, any spaces and the opening quote, double or
                    // single, so encoding="utf-8" leaves utf-8 and the text after it up to the next
                    // quote. The encoding is looked up before the second download, so an unknown
                    // name leaves no stream open.
                    string aArg = xmlHeaderLine.Substring(xmlHeaderLine.IndexOf("encoding") + 8).TrimStart(' ', '=', '"', '\'');
                    Encoding aEncoding = Encoding.GetEncoding(aArg.Substring(0, aArg.IndexOfAny(new[] { '"', '\'' })));

                    aReader.Close();

                    // Downloads the address a second time so the whole body is decoded with the
                    // declared encoding; the first line is dropped because the new reader returns
                    // it again.
                    aReader = new System.IO.StreamReader(aClient.OpenRead(url), aEncoding);
                    xmlHeaderLine = "";
                }
                else if (!aReader.EndOfStream)
                {
                    // Puts back the line break that ReadLine took off the first line.
                    xmlHeaderLine += "\n";
                }

                return xmlHeaderLine + aReader.ReadToEnd();
            }
            catch (Exception)
            {
                return string.Empty;
            }
            finally
            {
                // Closing the reader closes the response stream.
                if (aReader != null) {
                    aReader.Close();
                }
                aClient.Dispose();
            }
        }
    }
}

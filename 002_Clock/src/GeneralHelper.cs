using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;

namespace Clock
{
    public static class GeneralHelper
    {
        public static WebProxy Proxy;

        /// <summary>
        /// Downloads a URL as text and returns an empty string on empty input or any failure.
        /// </summary>
        public static string GetXml(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            WebClient webClient = new WebClient();
            StreamReader streamReader = null;

            if (Proxy != null)
            {
                webClient.Proxy = Proxy;
            }

            webClient.Headers["User-Agent"] = "Mozilla/4.0 (Compatible; Windows NT 5.1; MSIE 8.0) (compatible; MSIE 8.0; Windows NT 5.1;)";

            try
            {
                streamReader = new StreamReader(webClient.OpenRead(url));
                string inputLine = streamReader.ReadLine();
                // If the first line declares an encoding, the URL is requested again and decoded
                // with it. The name starts past `encoding`, the equals sign, any spaces and the
                // opening quote, double or single.
                if (inputLine.Contains("encoding"))
                {
                    string encoding = inputLine.Substring(inputLine.IndexOf("encoding") + 8).TrimStart(' ', '=', '"', '\'');
                    Encoding declared = Encoding.GetEncoding(encoding.Substring(0, encoding.IndexOfAny(new[] { '"', '\'' })));
                    streamReader.Close();
                    streamReader = new StreamReader(webClient.OpenRead(url), declared);
                    // The first line is dropped after the reopen because the new reader reads it
                    // again.
                    inputLine = "";
                }
                else if (!streamReader.EndOfStream)
                {
                    // Puts back the line break that ReadLine took off the first line.
                    inputLine += "\n";
                }
                return (inputLine + streamReader.ReadToEnd());
            }
            catch (Exception)
            {
                return string.Empty;
            }
            finally
            {
                // Closing the reader closes the response stream.
                if (streamReader != null)
                {
                    streamReader.Close();
                }
                webClient.Dispose();
            }
        }
    }

}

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

            if (Proxy != null)
            {
                webClient.Proxy = Proxy;
            }

            webClient.Headers["User-Agent"] = "Mozilla/4.0 (Compatible; Windows NT 5.1; MSIE 8.0) (compatible; MSIE 8.0; Windows NT 5.1;)";

            try
            {
                StreamReader streamReader = new StreamReader(webClient.OpenRead(url));
                string inputLine = streamReader.ReadLine();
                // If the first line declares an encoding, the URL is requested again and decoded
                // with it. The offset of 10 skips past `encoding="`.
                if (inputLine.Contains("encoding"))
                {
                    string encoding = inputLine.Substring(inputLine.IndexOf("encoding") + 10);
                    encoding = encoding.Substring(0, encoding.IndexOf('"'));
                    streamReader.Close();
                    streamReader = new StreamReader(webClient.OpenRead(url), Encoding.GetEncoding(encoding));
                    // The first line is dropped after the reopen because the new reader reads it
                    // again.
                    inputLine = "";
                }
                return (inputLine + streamReader.ReadToEnd());
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }

}

using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;

namespace Power
{
    /// <summary>
    /// Static helper with no instance state; Proxy is shared by every call to GetXml.
    /// </summary>
    public static class GeneralHelper
    {
        public static WebProxy Proxy;

        #region GetXML
        public static string GetXml(string url)
        {
            // Empty or null url yields an empty string without any network request.
            if (string.IsNullOrEmpty(url)) return string.Empty;
            WebClient client = new WebClient();
            StreamReader reader = null;
            if (Proxy != null)
                client.Proxy = Proxy;
            client.Headers["User-Agent"] = "Mozilla/4.0 (Compatible; Windows NT 5.1; MSIE 8.0) (compatible; MSIE 8.0; Windows NT 5.1;)";
            try
            {
                // Reads the first line with the reader's default encoding, only to look for an XML
                // declaration.
                reader = new StreamReader(client.OpenRead(url));

                string all = reader.ReadLine();
                if (all.Contains("encoding"))
                {
                    // Skips "encoding", the equals sign, any spaces and the opening quote, double or
                    // single, so for encoding="utf-8" the text starts at utf-8.
                    string encoding = all.Substring(all.IndexOf("encoding") + 8).TrimStart(' ', '=', '"', '\'');
                    Encoding declared = Encoding.GetEncoding(encoding.Substring(0, encoding.IndexOfAny(new[] { '"', '\'' })));

                    reader.Close();
                    // Re-downloads the document so the whole body is decoded with the declared
                    // encoding; the first line is dropped and read again.
                    reader = new StreamReader(client.OpenRead(url), declared);
                    all = "";
                }
                else if (!reader.EndOfStream)
                {
                    // Puts back the line break that ReadLine took off the first line.
                    all += "\n";
                }

                all += reader.ReadToEnd();
                reader.Close();
                return all;
            }
            catch
            {
                // Any failure, including a bad encoding name or a null first line, becomes an
                // empty string.
                return string.Empty;
            }
            finally
            {
                // Closing the reader closes the response stream, on the error path too.
                if (reader != null) reader.Close();
                client.Dispose();
            }
        }
        #endregion
    }
}

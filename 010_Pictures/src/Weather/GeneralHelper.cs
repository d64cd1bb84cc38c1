using System;
using System.IO;
using System.Net;

namespace Weather {
	public static class GeneralHelper {
		public static WebProxy Proxy;

		/// <summary>
		/// Get web page
		/// </summary>
		/// <param name="url">web page url</param>
		/// <returns>web page</returns>
		public static string GetXml(string url) {
			if (string.IsNullOrEmpty(url)) {
				return string.Empty;
			} else {
				WebClient webClient = new WebClient();
				if (Proxy != null) {
					webClient.Proxy = Proxy;
				}
				webClient.Headers["User-Agent"] = "Mozilla/4.0 (Compatible; Windows NT 5.1; MSIE 8.0) (compatible; MSIE 8.0; Windows NT 5.1;)";

				try {
					StreamReader reader = new StreamReader(webClient.OpenRead(url));

					string result = reader.ReadLine();
					if(result.Contains("encoding")) {
						// Skips the ten characters of `encoding="` so the name starts here. For
						// example, `encoding="utf-8"` gives `utf-8` once the text is cut at the
						// closing quote.
						string encoding = result.Substring(result.IndexOf("encoding") + 10);
						encoding = encoding.Substring(0, encoding.IndexOf('"'));
						reader.Close();

						// The response is opened a second time with the declared encoding, and the
						// first line is cleared because the whole document is read again.
						reader = new StreamReader(webClient.OpenRead(url), System.Text.Encoding.GetEncoding(encoding));
						result = "";
					}
					
					result += reader.ReadToEnd();

					return result;
				} catch (Exception) {
					return string.Empty;
				}
			}
		}
	}
}

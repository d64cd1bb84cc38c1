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
				StreamReader reader = null;
				if (Proxy != null) {
					webClient.Proxy = Proxy;
				}
				webClient.Headers["User-Agent"] = "Mozilla/4.0 (Compatible; Windows NT 5.1; MSIE 8.0) (compatible; MSIE 8.0; Windows NT 5.1;)";

				try {
					reader = new StreamReader(webClient.OpenRead(url));

					string result = reader.ReadLine();
					if(result.Contains("encoding")) {
						// Skips `encoding`, the equals sign, any spaces and the opening quote,
						// double or single, so the name starts here. For example,
						// `encoding="utf-8"` gives `utf-8` once the text is cut at the closing quote.
						string encoding = result.Substring(result.IndexOf("encoding") + 8).TrimStart(' ', '=', '"', '\'');
						System.Text.Encoding declared = System.Text.Encoding.GetEncoding(encoding.Substring(0, encoding.IndexOfAny(new[] { '"', '\'' })));
						reader.Close();

						// The response is opened a second time with the declared encoding, and the
						// first line is cleared because the whole document is read again.
						reader = new StreamReader(webClient.OpenRead(url), declared);
						result = "";
					} else if (!reader.EndOfStream) {
						// Puts back the line break that ReadLine took off the first line.
						result += "\n";
					}
					
					result += reader.ReadToEnd();

					return result;
				} catch (Exception) {
					return string.Empty;
				} finally {
					// Closing the reader closes the response stream.
					if (reader != null) {
						reader.Close();
					}
					webClient.Dispose();
				}
			}
		}
	}
}

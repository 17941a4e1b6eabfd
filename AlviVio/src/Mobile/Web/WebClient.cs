/*
 * Sends form-encoded HTTP requests through HttpWebRequest, resolves paths starting with "~/"
 * against a base URL, and hands the raw response back to the caller, who then reads it with one of
 * the Read or Download helpers. PerformRequestAsync races the request against a timeout.
 * PerformRequestAsyncInternal builds and sends the request and turns unexpected or failing status
 * codes into HttpRequestException. Each synchronous method blocks on its async twin and rethrows
 * the inner exception. Every request and status is written to the shared Log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using AlviVio.Mobile.Logging;

namespace AlviVio.Mobile.Web
{
	public class WebClient
	{
		/// <summary>
		/// Last-resort timeout in milliseconds, used when neither the call nor the instance gives
		/// one; changing it affects every instance.
		/// </summary>
		public static int DefaultTimeoutForAllRequests = 5000;

		protected readonly string _baseUrl;
		protected CookieCollection _cookies;
		protected int _defaultTimeout;

		public WebClient (string baseUrl, int defaultTimeout = 0)
		{
			// Adds a trailing slash so that a base "root" and a path "~/api" join as "root/api"; a
			// null base is accepted, but "~/" paths then throw.
			if (baseUrl != null && !baseUrl.EndsWith ("/"))
				baseUrl += "/";
			_baseUrl = baseUrl;
			_defaultTimeout = defaultTimeout;
		}

		public HttpWebResponse PerformRequest (string method, string url, Dictionary<string, string> parameters = null, HttpStatusCode expectedStatusCode = HttpStatusCode.OK, int timeout = 0)
		{
			try {
				// Blocks on the async version and strips the AggregateException wrapper, so
				// callers see the same exception type as with await.
				return PerformRequestAsync (method, url, parameters, expectedStatusCode, timeout).Result;
			} catch (AggregateException ex) {
				throw ex.InnerException;
			}
		}

		public async Task<HttpWebResponse> PerformRequestAsync (string method, string url, Dictionary<string, string> parameters = null, HttpStatusCode expectedStatusCode = HttpStatusCode.OK, int timeout = 0)
		{
			// The per-call timeout wins, then the instance default, then the static value; with
			// both zero, the wait is 5000 ms unless the static value was changed.
			timeout = timeout != 0 ? timeout : _defaultTimeout;
			timeout = timeout != 0 ? timeout : DefaultTimeoutForAllRequests;
			try {
				var requestTask = PerformRequestAsyncInternal (method, url, parameters, expectedStatusCode);
				// Whichever task finishes first wins; nothing cancels the request, so it keeps
				// running after a timeout.
				await Task.WhenAny (requestTask, Task.Delay (timeout)).ConfigureAwait (false);
				// A faulted request also counts as completed, and reading Result then throws an
				// AggregateException that the catch unwraps.
				if (requestTask.IsCompleted)
					return requestTask.Result;
				// A response that arrives after the timeout is disposed, so its connection is released.
				_ = requestTask.ContinueWith (t => t.Result.Dispose (), TaskContinuationOptions.OnlyOnRanToCompletion);
			} catch (AggregateException ex) {
				throw ex.InnerException;
			}
			throw new TimeoutException ("PerformRequestAsync has timed out");
		}

		protected async Task<HttpWebResponse> PerformRequestAsyncInternal (string method, string url, Dictionary<string, string> parameters = null, HttpStatusCode expectedStatusCode = HttpStatusCode.OK)
		{
			if (url.StartsWith ("~/")) {
				if (_baseUrl == null)
					throw new InvalidOperationException ("Cannot resolve ~/ without base url");
				url = _baseUrl + url.Substring (2);
			}

			try {
				string paramString = null;
				if (parameters != null) {
					var builder = new StringBuilder ();
					// Each key and value is URL-encoded and the pairs are joined with '&', so
					// {a:"1 2", b:"x"} gives "a=1+2&b=x".
					foreach (var key in parameters.Keys)
						builder.Append (HttpUtility.UrlEncode (key) + "=" + HttpUtility.UrlEncode (parameters [key]) + "&");
					paramString = builder.ToString ().TrimEnd ('&');

					// GET and DELETE carry the parameters in the URL, appended after any existing
					// query string.
					if (method == "GET" || method == "DELETE") {
						if (url.Contains ("?"))
							url = url + "&" + paramString;
						else
							url = url + "?" + paramString;
					}
				}

				Log.WriteLine ("Performing " + method + " request to " + url + "...");

				var request = (HttpWebRequest)WebRequest.Create (url);
				request.Method = method;
				// Redirects are not followed, so a redirect status reaches the status check below
				// instead of the target's response.
				request.AllowAutoRedirect = false;

				if (method == "POST" || method == "PUT") {
					if (paramString == null)
						paramString = "";
					request.ContentType = "application/x-www-form-urlencoded";
					// UrlEncode output is ASCII, so the character count equals the number of bytes
					// the UTF-8 writer sends.
					request.ContentLength = paramString.Length;
					using (var writer = new StreamWriter (await request.GetRequestStreamAsync ().ConfigureAwait (false))) {
						writer.Write (paramString);
					}
				} else {
					request.ContentLength = 0;
				}

				var response = (HttpWebResponse)await request.GetResponseAsync ().ConfigureAwait (false);
				Log.WriteLine (string.Format ("Status code is {0} - {1}: {2}", (int)response.StatusCode, response.StatusCode, response.StatusDescription));

				// HttpStatusCode.Unused as the expected code turns the check off and returns any
				// status; otherwise a mismatch disposes the response before throwing.
				if (expectedStatusCode != HttpStatusCode.Unused && expectedStatusCode != response.StatusCode) {
					Log.WriteLine (string.Format ("Throwing exception because status code is not expected value {0}", expectedStatusCode));
					using (response)
						throw new HttpRequestException (response.StatusCode, response.StatusDescription, null);
				}
				return response;
			} catch (WebException ex) {
				// Error statuses arrive as a WebException that carries the response; exceptions
				// without one, such as connection failures, are rethrown unchanged.
				var errorResponse = (HttpWebResponse)ex.Response;
				if (errorResponse == null)
					throw;
				Log.WriteLine (string.Format ("Request FAILED with status code {0} - {1}: {2}", (int)errorResponse.StatusCode, errorResponse.StatusCode, errorResponse.StatusDescription));
				using (errorResponse)
					throw new HttpRequestException (errorResponse.StatusCode, errorResponse.StatusDescription, ex);
			}
		}

		public string ReadResponse (HttpWebResponse response)
		{
			try {
				return ReadResponseAsync (response).Result;
			} catch (AggregateException ex) {
				throw ex.InnerException;
			}
		}

		public async Task<string> ReadResponseAsync (HttpWebResponse response)
		{
			// Disposing the reader closes the response stream, but the response object itself
			// still belongs to the caller.
			using (var reader = new StreamReader (response.GetResponseStream ())) {
				return await reader.ReadToEndAsync ().ConfigureAwait (false);
			}
		}

		public byte[] ReadResponseBytes (HttpWebResponse response, int count)
		{
			try {
				return ReadResponseBytesAsync (response, count).Result;
			} catch (AggregateException ex) {
				throw ex.InnerException;
			}
		}

		public async Task<byte[]> ReadResponseBytesAsync (HttpWebResponse response, int count)
		{
			var buffer = new byte[count];
			int read = 0, n;
			// Loops because one read may return fewer bytes than asked; it stops at count bytes or
			// at the end of the stream.
			while (read < buffer.Length && (n = await response.GetResponseStream ().ReadAsync (buffer, read, buffer.Length - read).ConfigureAwait (false)) > 0)
				read += n;
			// Shrinks the buffer to what was read, so asking for 100 bytes of a 60-byte body
			// returns 60 bytes.
			Array.Resize (ref buffer, read);
			return buffer;
		}

		public string ParseResponse (string response, string errorMessage)
		{
			// Replies use a one-character prefix: '=' marks a value, returned without the prefix
			// ("=42" gives "42"), '*' marks an error reason added to the exception text, and
			// anything else is reported with a fixed message.
			if (response.StartsWith ("="))
				return response.Substring (1);
			var reason = response.StartsWith ("*") ? response.Substring (1) : "Onverwachte response";
			throw new ApplicationException (errorMessage + ", " + reason);
		}

		protected int DownloadResponseToFile (HttpWebResponse response, Stream toStream)
		{
			return DownloadResponseToFileAsync (response, toStream).Result;
		}

		protected async Task<int> DownloadResponseToFileAsync (HttpWebResponse response, Stream toStream)
		{
			await response.GetResponseStream ().CopyToAsync (toStream).ConfigureAwait (false);
			// Returns the target stream's total length, which equals the bytes copied only when
			// the stream starts empty; the stream must support Length.
			return (int)toStream.Length;
		}
	}
}

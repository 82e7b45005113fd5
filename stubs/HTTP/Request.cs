// Stands in for the HTTP client plug-in (namespace HTTP: Request and Response) that CoreWebClient uses, on
// System.Net.Http.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;

namespace HTTP
{
	public class Request
	{
		private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		private readonly string method;
		private readonly string uri;
		private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = uri;
		}

		/// <summary>
		/// The body sent with the request; none when null.
		/// </summary>
		public byte[] bytes { get; set; }

		/// <summary>
		/// Set by SendAndWait once the whole answer has arrived, whatever its status.
		/// </summary>
		public Response response { get; private set; }

		public void AddHeader(string name, string value)
		{
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>
		/// Blocks until the answer has arrived; throws when the request fails or takes longer than
		/// timeout milliseconds.
		/// </summary>
		public void SendAndWait(int timeout)
		{
			using (var message = new HttpRequestMessage(new HttpMethod(method), uri))
			using (var cancel = new CancellationTokenSource(timeout))
			{
				if (bytes != null)
				{
					message.Content = new ByteArrayContent(bytes);
				}
				foreach (var header in headers)
				{
					if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
					{
						message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
				using (var answer = client.SendAsync(message, cancel.Token).GetAwaiter().GetResult())
				{
					response = new Response(answer.Content.ReadAsByteArrayAsync(cancel.Token).GetAwaiter().GetResult());
				}
			}
		}
	}

	public class Response
	{
		public Response(byte[] bytes)
		{
			this.bytes = bytes;
		}

		public byte[] bytes { get; private set; }
	}
}

// Stand-in for the Unity engine (written from the game's callers): WWW and WWWForm on System.Net.Http. The request runs on
// a worker thread; isDone turns true when it has finished (a coroutine may yield the WWW). A file:// URL reads the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> m_files = new List<Tuple<string, byte[], string, string>>();
		readonly string m_boundary = "----" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { m_files.Add(Tuple.Create(fieldName, contents, fileName, mimeType ?? "application/octet-stream")); }

		// URL-encoded when there are only fields; multipart/form-data when binary parts were added.
		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + m_boundary + "\"";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				if (m_files.Count == 0)
				{
					StringBuilder sb = new StringBuilder();
					foreach (KeyValuePair<string, string> f in m_fields)
						sb.Append(sb.Length > 0 ? "&" : "").Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				MemoryStream ms = new MemoryStream();
				void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
				foreach (KeyValuePair<string, string> f in m_fields)
					Write("--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f.Value + "\r\n");
				foreach (Tuple<string, byte[], string, string> f in m_files)
				{
					Write("--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
					ms.Write(f.Item2 ?? new byte[0], 0, f.Item2?.Length ?? 0);
					Write("\r\n");
				}
				Write("--" + m_boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		readonly Task m_task;
		byte[] m_bytes;
		string m_error;
		Texture2D m_texture;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			responseHeaders = new Dictionary<string, string>();
			m_task = Task.Run(() => Fetch(url, postData, headers));
		}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = new Uri(url).LocalPath;
					if (File.Exists(path))
						m_bytes = File.ReadAllBytes(path);
					else
						m_error = "Couldn't open file " + path;
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
				if (postData != null)
					request.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
				using (HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false))
				{
					m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					// No STATUS entry is added here, while Unity's responseHeaders also holds the
					// response status line under that key.
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
						responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
						responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					if (!response.IsSuccessStatusCode)
						m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = (e.InnerException ?? e).Message;
				m_bytes = null;
			}
		}

		public string url { get; private set; }
		public bool isDone { get { return m_task.IsCompleted; } }
		public Dictionary<string, string> responseHeaders { get; private set; }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone && m_bytes != null ? m_bytes : new byte[0]; } }
		public string text { get { return isDone && m_bytes != null ? Encoding.UTF8.GetString(m_bytes) : ""; } }

		// A blank texture, sized from a PNG header when there is one.
		public Texture2D texture
		{
			get
			{
				if (m_texture == null)
				{
					byte[] b = bytes;
					bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
					m_texture = png ? new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]) : new Texture2D(8, 8);
					m_texture.name = url;
				}
				return m_texture;
			}
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }

		/// <summary>
		/// Dispose has an empty body in this stub; in Unity it aborts a download still in progress
		/// and frees the request.
		/// </summary>
		public void Dispose() { }
	}
}

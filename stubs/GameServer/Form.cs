// Stand-in for the game's server: reads the form a request carries, URL-encoded or multipart (as the engine's WWWForm
// and the game's own web client send it); text fields as UTF-8, binary parts as bytes.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace GameServer
{
	public class Form
	{
		private readonly Dictionary<string, byte[]> values = new Dictionary<string, byte[]>(StringComparer.Ordinal);

		public static Form Read(string contentType, byte[] body)
		{
			var form = new Form();
			contentType = contentType ?? "";
			if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			{
				form.ReadMultipart(Boundary(contentType), body);
			}
			else if (body.Length > 0)
			{
				foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
				{
					int i = pair.IndexOf('=');
					string key = WebUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i));
					string value = i < 0 ? "" : WebUtility.UrlDecode(pair.Substring(i + 1));
					form.values[key] = Encoding.UTF8.GetBytes(value);
				}
			}
			return form;
		}

		public string this[string key]
		{
			get
			{
				byte[] value;
				return values.TryGetValue(key, out value) ? Encoding.UTF8.GetString(value) : null;
			}
		}

		public byte[] Bytes(string key)
		{
			byte[] value;
			return values.TryGetValue(key, out value) ? value : null;
		}

		public Guid Guid(string key)
		{
			Guid value;
			return System.Guid.TryParse(this[key], out value) ? value : System.Guid.Empty;
		}

		public int Int(string key)
		{
			int value;
			return int.TryParse(this[key], out value) ? value : 0;
		}

		private static string Boundary(string contentType)
		{
			foreach (string part in contentType.Split(';'))
			{
				string p = part.Trim();
				if (p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
				{
					return p.Substring("boundary=".Length).Trim('"');
				}
			}
			throw new FormatException("multipart form without boundary");
		}

		/// <summary>
		/// Each part runs from the line after "--boundary" to the CRLF before the next "--boundary".
		/// </summary>
		private void ReadMultipart(string boundary, byte[] body)
		{
			byte[] marker = Encoding.ASCII.GetBytes("--" + boundary);
			int start = IndexOf(body, marker, 0);
			while (start >= 0)
			{
				int partStart = start + marker.Length;
				if (partStart + 1 < body.Length && body[partStart] == '-' && body[partStart + 1] == '-')
				{
					break;
				}
				int next = IndexOf(body, marker, partStart);
				if (next < 0)
				{
					break;
				}
				int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
				if (headerEnd < 0 || headerEnd > next)
				{
					break;
				}
				string headers = Encoding.UTF8.GetString(body, partStart, headerEnd - partStart);
				int contentStart = headerEnd + 4;
				int contentEnd = next;
				if (contentEnd - 2 >= contentStart && body[contentEnd - 2] == '\r' && body[contentEnd - 1] == '\n')
				{
					contentEnd -= 2;
				}
				string name = HeaderValue(headers, "name");
				if (name != null)
				{
					byte[] content = new byte[contentEnd - contentStart];
					Buffer.BlockCopy(body, contentStart, content, 0, content.Length);
					values[name] = content;
				}
				start = next;
			}
		}

		private static string HeaderValue(string headers, string name)
		{
			string key = " " + name + "=\"";
			int i = headers.IndexOf(key, StringComparison.OrdinalIgnoreCase);
			if (i < 0)
			{
				key = ";" + name + "=\"";
				i = headers.IndexOf(key, StringComparison.OrdinalIgnoreCase);
			}
			if (i < 0)
			{
				return null;
			}
			i += key.Length;
			int end = headers.IndexOf('"', i);
			return end < 0 ? null : headers.Substring(i, end - i);
		}

		private static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			for (int i = from; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
				{
					j++;
				}
				if (j == pattern.Length)
				{
					return i;
				}
			}
			return -1;
		}
	}
}

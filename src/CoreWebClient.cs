/*
 * Performs blocking HTTP GET and multipart POST requests through HTTP.Request, each waiting up to
 * the shared timeout value. Before sending, the text and byte request methods install Validator as
 * the process-wide certificate callback, which accepts a server only when SslPolicyErrors is None.
 * A null postData map routes the call to the matching GET overload; otherwise GetMultipartFormData
 * builds the body. Any exception is written to the Unity log and the method returns null, so
 * callers must treat null as failure.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;
using System.Linq;

using UnityEngine;

using Core;
using Core.Data;
using Core.Helpers;

public class CoreWebClient : IWebClient {
	/// <summary>
	/// Passed to every SendAndWait call, so all four request methods share it.
	/// </summary>
	private static int timeout = 60000;

	/// <summary>
	/// Returning true accepts the certificate; any chain, name or availability error makes it
	/// false, and the TLS handshake fails.
	/// </summary>
	public static bool Validator (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
		return sslPolicyErrors == SslPolicyErrors.None;
	}

	#region IWebClient implementation
	public string GetText (string url) {
		try {
			Env.Logger.LogInfo("Making text request to " + url);
			
			ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(Validator);
			
			HTTP.Request request = new HTTP.Request("GET", url);
			request.SendAndWait(timeout);
			HTTP.Response response = request.response;
			// StreamReader defaults to UTF-8 and honours a byte order mark; a null response.bytes
			// throws here and lands in the catch, which returns null.
			StreamReader reader = new StreamReader(new MemoryStream(response.bytes));
			string text = reader.ReadToEnd();
			
			Env.Logger.LogInfo("Received " + (text == null ? "NULL" : text.Length.ToString()) + " characters of text");
			
			return text;
		} catch (Exception e) {
			Debug.Log(e);
			return null;
		}
	}

	private void WriteString (Stream stream, string value) {
        byte[] contents = Encoding.Default.GetBytes(value);

        stream.Write(contents, 0, contents.Length);
    }
	
	/// <summary>
	/// Builds a multipart/form-data body. Example with boundary B and {"a": "1"}:
	/// "--B\r\nContent-Disposition: form-data; name=\"a\"\r\n\r\n1" followed by the footer
	/// "\r\n--B--\r\n".
	/// </summary>
	private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
    {
        Stream formDataStream = new System.IO.MemoryStream();
		bool needsCRLF = false;
		
		Encoding encoding = Encoding.UTF8;
    
        foreach (var param in postParameters)
        {
			// CRLF is written only between parts; the footer's leading CRLF ends the last part.
			if (needsCRLF)
                formDataStream.Write(encoding.GetBytes("\r\n"), 0, encoding.GetByteCount("\r\n"));

            needsCRLF = true;
			
			
            // A byte array becomes a file part that uses the key as both field name and filename,
            // with an octet-stream content type. Any other value is written as its ToString text,
            // and string.Format renders a null value as an empty string.
            if (param.Value is byte[])
            {
                byte[] bytes = (byte[])param.Value;

                string header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\";\r\nContent-Type: {3}\r\n\r\n", boundary, param.Key, param.Key, "application/octet-stream");
				formDataStream.Write(encoding.GetBytes(header), 0, encoding.GetByteCount(header));
				formDataStream.Write(bytes, 0, bytes.Length);
            }
            else
            {
				string header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}", boundary, param.Key, param.Value);
                formDataStream.Write(encoding.GetBytes(header), 0, encoding.GetByteCount(header));
			}
        }
		
        // Add the end of the request.  Start with a newline
        string footer = "\r\n--" + boundary + "--\r\n";
		formDataStream.Write(encoding.GetBytes(footer), 0, encoding.GetByteCount(footer));
    
        // Dump the Stream into a byte[]
        formDataStream.Position = 0;
        // The whole stream is copied out at once; MemoryStream.Read returns everything requested
        // in one call, so a single Read is enough.
        byte[] formData = new byte[formDataStream.Length];
        formDataStream.Read(formData, 0, formData.Length);
        formDataStream.Close();
    
        return formData;
    }

	public string GetText (string url, System.Collections.Generic.Dictionary<string, object> postData) {
		ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(Validator);
		
		// The certificate callback is set before this check, so the GET path also runs under
		// Validator when postData is null.
		if (postData == null)
			return GetText(url);
		
		Env.Logger.LogInfo("Making text request to " + url);
		
		Env.Logger.LogInfo("Form Data");
		// Byte values are logged by length only, so binary payloads never appear in the log text.
		foreach (var i in postData) {
			if (i.Value == null)
				Env.Logger.LogInfo(i.Key + ": NULL");
			else if (i.Value is byte[])
				Env.Logger.LogInfo(i.Key + ": " + ((byte[]) i.Value).Length + " bytes");
			else
				Env.Logger.LogInfo(i.Key + ": " + i.Value.ToString());
		}
		
		Env.Logger.LogInfo("Form Data End");
		
		try {			
			HTTP.Request request = new HTTP.Request("POST", url);
			string boundary = "---------B0ound4Ry123454321";
			byte [] bytes = GetMultipartFormData(postData, boundary);
			
			// The boundary in this header must match the one passed to GetMultipartFormData, or
			// the server can't split the parts.
			request.AddHeader("content-type", "multipart/form-data; boundary="+boundary);
			request.bytes = bytes;
						
			request.SendAndWait(timeout);
			
			HTTP.Response response = request.response;
			StreamReader reader = new StreamReader(new MemoryStream(response.bytes));
			string text = reader.ReadToEnd();
			
			Env.Logger.LogInfo("Received " + (text == null ? "NULL" : text.Length.ToString()) + " characters of text");
			
			return text;
		} catch (Exception e) {
			Debug.Log(e);
			return null;
		}
	}
	
	public string GetArchiveFile (string url) {
		UnityEngine.WWW www = new WWW(url);
		// Spins on the calling thread until WWW reports completion, then returns the body text.
		while (!www.isDone)
			{}
		return www.text;
	}

	public string Encode (string value) {
		// Null passes through unchanged in both directions; other strings use Unity's URL
		// escaping.
		if (value == null)
			return null;
		
		return WWW.EscapeURL(value);
	}
	
	public string Decode (string value) {
		if (value == null)
			return null;
		
		return WWW.UnEscapeURL(value);
	}
	
	/// <summary>
	/// Copies the stream in bufferSize chunks until Read returns 0, so it handles streams of
	/// unknown length.
	/// </summary>
	private byte [] ReadAllBytes(Stream stream, int bufferSize = 1024) {
		MemoryStream result = new MemoryStream();
		byte [] buffer = new byte[bufferSize];
		int bytesRead = 0;
		
		do {
			bytesRead = stream.Read(buffer, 0, bufferSize);
			if (bytesRead > 0)
				result.Write(buffer, 0, bytesRead);
		} while (bytesRead > 0);
		
		return result.ToArray();
	}

	public byte[] GetBytes (string url) {
		// A null or empty URL returns null before any request is made or the certificate callback
		// is changed.
		if (string.IsNullOrEmpty(url)) {
			Env.Logger.LogWarning("Cannot request empty URL");
		
			return null;
		}
		
		Env.Logger.LogInfo("Making bianry request to " + url);
		
		ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(Validator);
		
		try {
			HTTP.Request request = new HTTP.Request("GET", url);
			request.SendAndWait(timeout);
			HTTP.Response response = request.response;
			// Unlike GetText, the raw body is returned as is and may be null, in which case the
			// log shows NULL.
			byte [] bytes = response.bytes;
			
			Env.Logger.LogInfo("Received " + (bytes == null ? "NULL" : bytes.Length.ToString()) + " bytes");
			
			return bytes;
		} catch (Exception e) {
			Debug.Log(e);
			
			return null;
		}
	}

	public byte[] GetBytes (string url, Dictionary<string, object> postData) {
		ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(Validator);
		
		if (postData == null)
			return GetBytes(url);
		
		Env.Logger.LogInfo("Making bianry request to " + url);
		
		Env.Logger.LogInfo("Form Data Start");
		foreach (var i in postData) {
			if (i.Value == null)
				Env.Logger.LogInfo(i.Key + ": NULL");
			else if (i.Value is byte[])
				Env.Logger.LogInfo(i.Key + ": " + ((byte[]) i.Value).Length + " bytes");
			else
				Env.Logger.LogInfo(i.Key + ": " + i.Value.ToString());
		}
		
		Env.Logger.LogInfo("Form Data End");
		
		try {			
			// Same multipart POST as the text overload, but the response body is returned as bytes
			// without decoding.
			HTTP.Request request = new HTTP.Request("POST", url);
			string boundary = "---------B0ound4Ry123454321";
			byte [] bytes = GetMultipartFormData(postData, boundary);
			
			request.AddHeader("content-type", "multipart/form-data; boundary="+boundary);
			request.bytes = bytes;
						
			request.SendAndWait(timeout);
			
			HTTP.Response response = request.response;
			byte [] returnBytes = response.bytes;
			
			Env.Logger.LogInfo("Received " + (returnBytes == null ? "NULL" : returnBytes.Length.ToString()) + " bytes");
			
			return returnBytes;
		} catch (Exception e) {
			Debug.Log(e);
			
			return null;
		}
	}
	#endregion
}

using System;
using System.Collections.Generic;
using System.Text;
using Core.Services;
using Ionic.Zlib;

namespace Core.Remoting
{
	/// <summary>
	/// A WebService whose replies are read as server results. Each call ends in exactly one of
	/// its two callbacks.
	/// </summary>
	public abstract class RemoteService : WebService
	{
		protected RemoteService()
		{
		}

		/// <summary>
		/// Posts the data and hands back the reply as text. With readAsGzip the reply body is
		/// gunzipped first; a body that won't unzip counts as badResponse.
		/// </summary>
		protected void RequestAsync(Action<WebServiceResponse, string> callback, string url, Dictionary<string, object> data = null, bool readAsGzip = false)
		{
			if (!readAsGzip)
			{
				base.RequestAsync(callback, url, data, true);
				return;
			}

			base.RequestAsyncBytes((response, bytes) =>
			{
				string text = null;
				if (response == WebServiceResponse.ok)
				{
					try
					{
						text = Encoding.UTF8.GetString(GZipStream.UncompressBuffer(bytes));
					}
					catch (Exception e)
					{
						Env.Logger.LogError("Could not unzip the reply from " + url + " - " + e.Message);
						response = WebServiceResponse.badResponse;
					}
				}
				callback(response, text);
			}, url, data, true);
		}

		/// <summary>
		/// Fetches the url with a GET and no form data.
		/// </summary>
		protected void RequestAsyncBytes(Action<WebServiceResponse, byte[]> callback, string url)
		{
			base.RequestAsyncBytes(callback, url, null, false);
		}

		/// <summary>
		/// Reads a JSON reply into a Response for the callback. A failed request or an unreadable
		/// reply goes to errorCallback instead, and so does a callback that throws, as
		/// callbackException.
		/// </summary>
		protected void ReadJson<T>(WebServiceResponse response, string json, Action<Response<T>> callback, Action<WebServiceResponse> errorCallback) where T : BaseResult
		{
			if (response != WebServiceResponse.ok)
			{
				errorCallback(response);
				return;
			}

			T result;
			try
			{
				result = Core.Helpers.Data.DeserialiseJson<T>(Encoding.UTF8.GetBytes(json), false);
			}
			catch (Exception e)
			{
				Env.Logger.LogError("Could not read " + typeof(T).Name + " - " + e.Message);
				result = null;
			}
			if (result == null)
			{
				errorCallback(WebServiceResponse.badResponse);
				return;
			}

			var reply = new Response<T>
			{
				Ok = string.IsNullOrEmpty(result.ErrorCode),
				Result = result,
				ErrorCode = result.ErrorCode
			};
			Callback(() => callback(reply), errorCallback);
		}

		/// <summary>
		/// Hands the bytes of a successful reply to the callback; anything else goes to
		/// errorCallback.
		/// </summary>
		protected void ReadBytes(WebServiceResponse response, byte[] bytes, Action<byte[]> callback, Action<WebServiceResponse> errorCallback)
		{
			if (response != WebServiceResponse.ok || bytes == null)
			{
				errorCallback(response == WebServiceResponse.ok ? WebServiceResponse.badResponse : response);
				return;
			}
			Callback(() => callback(bytes), errorCallback);
		}

		private static void Callback(Action call, Action<WebServiceResponse> errorCallback)
		{
			try
			{
				call();
			}
			catch (Exception e)
			{
				Env.Logger.LogError(e);
				errorCallback(WebServiceResponse.callbackException);
			}
		}
	}
}

/*
 * Sends mail requests to the server. Each method builds a dictionary of named fields, posts it
 * asynchronously to an endpoint under ServerUrl, and passes the reply to ReadJson. ReadJson then
 * either invokes callback with a typed Response or calls errorCallback. The sender or fetcher is
 * identified by profile id plus private token, and both calls ask for the reply not to be read as
 * gzip.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Remoting;
using Core.Services;
using MelviNex.GameState.Entities;
using MelviNex.GameState.Entities.Messages;
using MelviNex.Services.Remoting.Results.Messaging;

namespace MelviNex.Services.Remoting
{
	public class MessagingService : RemoteService, MelviNex.Services.Remoting.IMessagingService
	{

		public void SendMail(Guid fromProfileId, Guid fromPrivateToken, Guid toProfileId, Guid toPublicToken, int dataSetVersion, ItemData itemAttachment, System.Action<Core.Remoting.Response<SendMailResult>> callback, System.Action<WebServiceResponse> errorCallback)
		{
			Dictionary<string, object> data = new Dictionary<string, object> { 
				{
					"fromProfileId",
					fromProfileId
				},
				{
					"toProfileId",
					toProfileId
				},
				{
					"dataSetVersion",
					dataSetVersion
				},
				{
					"fromPrivateToken",
					fromPrivateToken
				},
				{
					"toPublicToken",
					toPublicToken
				}
			};
			// The attachment item is serialised to binary JSON and travels as a byte array under
			// itemAttachmentData; the logged length is the size of that array.
			byte[] bytes = Core.Helpers.Data.SerialiseJsonBinary(itemAttachment, true, null);
			data["itemAttachmentData"] = bytes;
			Core.Env.Logger.Log($"Sending {bytes.Length} bytes");
			// The callbacks run when the asynchronous request finishes, not before SendMail
			// returns.
			RequestAsync(delegate(WebServiceResponse jsonResponse, string jsonContent)
			{
				ReadJson(jsonResponse, jsonContent, callback, errorCallback);
			}, $"{ServerUrl}messaging/sendmail", data, readAsGzip: false);
		}

		public void FetchMail(Guid profileId, Guid privateToken, int dataSetVersion, System.Action<Core.Remoting.Response<FetchMailResult>> callback, System.Action<WebServiceResponse> errorCallback)
		{
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{
					"profileId",
					profileId
				},
				{
					"privateToken",
					privateToken
				},
				{
					"dataSetVersion",
					dataSetVersion
				}
			};
			RequestAsync(delegate(WebServiceResponse jsonResponse, string jsonContent)
			{
				ReadJson(jsonResponse, jsonContent, callback, errorCallback);
			}, $"{ServerUrl}messaging/fetchmail", data, readAsGzip: false);
		}
	}
}

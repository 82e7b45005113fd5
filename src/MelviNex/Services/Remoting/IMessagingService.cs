/*
 * Declares the two callback-based mail calls: fetching a profile's mail, and sending an item
 * attachment from one profile to another. Both take the dataset version and report success as a
 * Response or failure as a web service response.
 */
using System;
using Core.Remoting;
using MelviNex.GameState.Entities;
using MelviNex.Services.Remoting.Results.Messaging;

namespace MelviNex.Services.Remoting
{
    public interface IMessagingService
    {
        void FetchMail(
            Guid profileId,
            Guid privateToken,
            int dataSetVersion,
            Action<Response<FetchMailResult>> callback,
            Action<Core.Services.WebServiceResponse> errorCallback);

        /// <summary>
        /// The sender is identified by its private token and the recipient by its public token.
        /// </summary>
        void SendMail(
            Guid fromProfileId,
            Guid fromPrivateToken,
            Guid toProfileId,
            Guid toPublicToken,
            int dataSetVersion,
            ItemData itemAttachment,
            Action<Response<SendMailResult>> callback,
            Action<Core.Services.WebServiceResponse> errorCallback);

    }
}

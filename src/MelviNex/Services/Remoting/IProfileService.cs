/*
 * Declares the callback-based profile calls: registering with or without a Facebook token, linking
 * or restoring through Facebook, checking server and profile status, and loading, saving or
 * downloading profile data. Calls that act on an existing profile take its id together with its
 * private token, and nearly all pass the client's dataset version. Success arrives through a
 * callback, wrapped in Response for every call except the raw download, and failure through an
 * error callback that takes the web service response.
 */
using System;
using Core;
using Core.Remoting;

using MelviNex.Services.Remoting.Results.Profile;

namespace MelviNex.Services.Remoting
{
	public interface IProfileService
    {
        /// <summary>
        /// The downloaded bytes go straight to the callback, with no Response wrapper.
        /// </summary>
        void DownloadProfile(
            string url,
            Action<byte[]> callback,
            Action<Core.Services.WebServiceResponse> errorCallback);

        void GetServerStatus(
            string serverUrl,
            string groupKey,
            Action<Response<ServerStatusResult>> callback,
            Action<Core.Services.WebServiceResponse> errorCallback);

		void RegisterFacebook(
			string facebookToken,
            int dataSetVersion,
			Action<Response<RegisterProfileResult>> callback,
            Action<Core.Services.WebServiceResponse> errorCallback);

		void Register(
            int dataSetVersion,
			Action<Response<RegisterProfileResult>> callback,
            Action<Core.Services.WebServiceResponse> errorCallback);

        void LinkFacebook(
            Guid profileId,
            Guid privateToken,
            int dataSetVersion,
            string facebookToken,
            Action<Response<LinkProfileFacebookResult>> callback,
            Action<Core.Services.WebServiceResponse> errorCallback);

        /// <summary>
        /// Returns the same result type as LoadProfile, so a Facebook restore gives back a loaded
        /// profile.
        /// </summary>
        void RestoreFacebook(
            string facebookToken,
            int dataSetVersion,
            Action<Response<LoadProfileResult>> callback,
            Action<Core.Services.WebServiceResponse> errorCallback);

        void GetProfileStatus(
			Guid profileId,
			Guid privateToken,
            int dataSetVersion,
			string groupKey,
            DeviceType deviceType,
			Action<Response<ProfileStatusResult>> callback,
            Action<Core.Services.WebServiceResponse> errorCallback);
		
		void LoadProfile(
			Guid profileId,
			Guid privateToken,
            int dataSetVersion,
			Action<Response<LoadProfileResult>> callback,
            Action<Core.Services.WebServiceResponse> errorCallback);
		
		/// <summary>
		/// Public and private profile data travel as separate byte arrays, together with an audit
		/// log and device details.
		/// </summary>
		void SaveProfile(
			Guid profileId, 
			Guid privateToken,
			int dataSetVersion,
			string language,
			byte[] publicData,
			byte[] privateData,
			string deviceToken,
			DeviceType deviceType,
			string clientVersion,
			string groupKey,
			byte[] auditLog,
			Action<Response<SaveProfileResult>> callback,
            Action<Core.Services.WebServiceResponse> errorCallback);
		
	}
}

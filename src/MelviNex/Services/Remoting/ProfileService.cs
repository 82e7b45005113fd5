/*
 * Client calls for profile registration, status, save, load and Facebook linking. Each method
 * except DownloadProfile builds a field dictionary, posts it asynchronously to a profile endpoint
 * under ServerUrl, and lets ReadJson turn the reply into a typed Response or hand the failure to
 * errorCallback. Calls that act on an existing profile send its id with the private token and the
 * client's dataSetVersion. Device types go as their enum name strings.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Remoting;
using Core.Services;
using MelviNex.Services.Remoting.Results.Profile;

namespace MelviNex.Services.Remoting
{
	public class ProfileService : RemoteService, MelviNex.Services.Remoting.IProfileService
	{
		/// <summary>
		/// Creates a new profile from only the data set version; it is the one call here that reads
		/// its reply as gzip.
		/// </summary>
		public void Register(int dataSetVersion, System.Action<Core.Remoting.Response<RegisterProfileResult>> callback, System.Action<WebServiceResponse> errorCallback)
		{
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{
					"dataSetVersion",
					dataSetVersion
				}
			};
			RequestAsync(delegate(WebServiceResponse jsonResponse, string jsonContent)
			{
				ReadJson(jsonResponse, jsonContent, callback, errorCallback);
			}, $"{ServerUrl}profile/register", data, readAsGzip: true);
		}

		/// <summary>
		/// Fetches a profile blob from any given url as raw bytes with no request fields; ReadBytes
		/// passes the bytes to callback or the failure to errorCallback.
		/// </summary>
		public void DownloadProfile(string url, System.Action<byte[]> callback, System.Action<WebServiceResponse> errorCallback)
		{
			RequestAsyncBytes(delegate(WebServiceResponse webResponse, byte[] byteData)
			{
				ReadBytes(webResponse, byteData, callback, errorCallback);
			}, url, null, false);
		}

		/// <summary>
		/// Registers through a Facebook token instead of an existing profile id, and yields the
		/// same RegisterProfileResult as Register.
		/// </summary>
		public void RegisterFacebook(string facebookToken, int dataSetVersion, System.Action<Response<RegisterProfileResult>> callback, System.Action<WebServiceResponse> errorCallback)
		{
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{
					"facebookToken",
					facebookToken
				},
				{
					"dataSetVersion",
					dataSetVersion
				}
			};
			RequestAsync(delegate(WebServiceResponse jsonResponse, string jsonContent)
			{
				ReadJson(jsonResponse, jsonContent, callback, errorCallback);
			}, $"{ServerUrl}profile/registerfacebook", data, readAsGzip: false);
		}

		/// <summary>
		/// The reply, a ProfileStatusResult, also carries pending mail, messages and marketing
		/// entries alongside the version and save-time data.
		/// </summary>
		public void GetProfileStatus(Guid profileId, Guid privateToken, int dataSetVersion, string groupKey, DeviceType deviceType, System.Action<Response<ProfileStatusResult>> callback, System.Action<WebServiceResponse> errorCallback)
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
					"groupKey",
					groupKey
				},
				{
					"dataSetVersion",
					dataSetVersion
				},
				{
					"deviceType",
					deviceType.ToString()
				}
			};
			RequestAsync(delegate(WebServiceResponse jsonResponse, string jsonContent)
			{
				ReadJson(jsonResponse, jsonContent, callback, errorCallback);
			}, $"{ServerUrl}profile/profilestatus", data, readAsGzip: false);
		}

		/// <summary>
		/// Uploads the public and private profile blobs plus the audit log, tagged with device,
		/// language, group and client version.
		/// </summary>
		public void SaveProfile(Guid profileId, Guid privateToken, int dataSetVersion, string language, byte[] publicData, byte[] privateData, string deviceToken, DeviceType deviceType, string clientVersion, string groupKey, byte[] auditLog, System.Action<Response<SaveProfileResult>> callback, System.Action<WebServiceResponse> errorCallback)
		{
			// When CoreController's corruptProfileOnSave flag is set, 100 randomly chosen
			// positions of privateData are zeroed in the caller's own array before it is sent; the
			// same position may be chosen more than once.
			if (CoreController.Instance.corruptProfileOnSave)
			{
				for (int i = 0; i < 100; i++)
				{
					privateData[UnityEngine.Random.Range(0, privateData.Length)] = 0;
				}
			}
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
				},
				{
					"deviceToken",
					deviceToken
				},
				{
					"deviceType",
					deviceType.ToString()
				},
				{
					"language",
					language
				},
				{
					"groupKey",
					groupKey
				},
				{
					"clientVersion",
					clientVersion
				},
				{
					"publicProfile",
					publicData
				},
				{
					"privateProfile",
					privateData
				},
				{
					"auditLog",
					auditLog
				}
			};
			RequestAsync(delegate(WebServiceResponse jsonResponse, string jsonContent)
			{
				ReadJson(jsonResponse, jsonContent, callback, errorCallback);
			}, $"{ServerUrl}profile/saveprofile", data, readAsGzip: false);
		}

		/// <summary>
		/// Asks for profile details; the LoadProfileResult returned carries URLs for the profile
		/// blobs, which DownloadProfile can then fetch.
		/// </summary>
		public void LoadProfile(Guid profileId, Guid privateToken, int dataSetVersion, System.Action<Response<LoadProfileResult>> callback, System.Action<WebServiceResponse> errorCallback)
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
			}, $"{ServerUrl}profile/loadprofile", data, readAsGzip: false);
		}

		/// <summary>
		/// Looks up a profile by Facebook token and returns the same LoadProfileResult shape as
		/// LoadProfile.
		/// </summary>
		public void RestoreFacebook(string facebookToken, int dataSetVersion, System.Action<Response<LoadProfileResult>> callback, System.Action<WebServiceResponse> errorCallback)
		{
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{
					"facebookToken",
					facebookToken
				},
				{
					"dataSetVersion",
					dataSetVersion
				}
			};
			RequestAsync(delegate(WebServiceResponse jsonResponse, string jsonContent)
			{
				ReadJson(jsonResponse, jsonContent, callback, errorCallback);
			}, $"{ServerUrl}profile/restorefacebook", data, readAsGzip: false);
		}

		/// <summary>
		/// Uses the serverUrl argument rather than ServerUrl, so a server other than the configured
		/// one can be queried.
		/// </summary>
		public void GetServerStatus(string serverUrl, string groupKey, System.Action<Response<ServerStatusResult>> callback, System.Action<WebServiceResponse> errorCallback)
		{
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{
					"groupKey",
					groupKey
				}
			};
			RequestAsync(delegate(WebServiceResponse jsonResponse, string jsonContent)
			{
				ReadJson(jsonResponse, jsonContent, callback, errorCallback);
			}, $"{serverUrl}profile/serverstatus", data, readAsGzip: false);
		}

		/// <summary>
		/// Attaches a Facebook account to an existing profile; the reply says whether it was
		/// already linked and may carry friends, mail and messages.
		/// </summary>
		public void LinkFacebook(Guid profileId, Guid privateToken, int dataSetVersion, string facebookToken, System.Action<Response<MelviNex.Services.Remoting.Results.Profile.LinkProfileFacebookResult>> callback, System.Action<WebServiceResponse> errorCallback)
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
				},
				{
					"facebookToken",
					facebookToken
				}
			};
			RequestAsync(delegate(WebServiceResponse jsonResponse, string jsonContent)
			{
				ReadJson(jsonResponse, jsonContent, callback, errorCallback);
			}, $"{ServerUrl}profile/linkfacebook", data, readAsGzip: false);
		}
	}
}

using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Client interface for issuing web requests.
	/// </summary>
    public interface IWebClient
    {
		/// <summary>
		/// Posts a string and returns the response as a collection of bytes.
		/// </summary>
		/// <returns>
		/// The byte array of the response.
		/// </returns>
		/// <param name='url'>
		/// URL to send the GET, POST or whatever else you are doing.
		/// </param>
		byte[] GetBytes(string url);

		/// <summary>
		/// Posts a string and returns the response as a collection of bytes.
		/// </summary>
		/// <returns>
		/// The byte array of the response.
		/// </returns>
		/// <param name='url'>
		/// URL to send the GET, POST or whatever else you are doing.
		/// </param>
		byte[] GetBytes(string url, Dictionary<string, object> postData);

		/// <summary>
		/// Posts a string and returns the response as a string.
		/// </summary>
		/// <returns>
		/// The text of the response.
		/// </returns>
		/// <param name='url'>
		/// URL to send the GET, POST or whatever else you are doing.
		/// </param>
		string GetText(string url);

		/// <summary>
		/// Performs a GET, PUT, POST, etc. with a string response.
		/// </summary>
		/// <remarks>
		/// If postData is null or empty then a GET will be done; otherwise a POST will be done.
		/// The type of post (POST, PUT, DELETE) cannot be controled at the moment.  If this
		/// is needed add it to this interface.
		/// </remarks>
		/// <returns>
		/// The text of the response.
		/// </returns>
		/// <param name='url'>
		/// URL to send the GET, POST or whatever else you are doing.
		/// </param>
		/// <param name='postData'>
		/// Data to included for the POST or null if you are doing a GET.
		/// </param>
		string GetText(string url, Dictionary<string, object> postData);
		
		/// <summary>
		/// Does a GET request against a ZIP or RAR package and returns the name of the
		/// archive file that can be passed to Android.OBBDownloaderService.
		/// </summary>
		/// <returns>
		/// The .obb or .zip file..
		/// </returns>
		/// <param name='url'>
		/// The URL that points to the ZIP or RAR archive.
		/// </param>
		string GetArchiveFile(string url);
		
        /// <summary>
        /// Encodes a string
        /// </summary>
        /// <returns>
		/// The encoded value..
        /// </returns>
        /// <param name='value'>
        /// The value to encode.
        /// </param>
        string Encode(string value);

        /// <summary>
        /// Decodes a string
        /// </summary>
        /// <returns>
		/// The decoded value..
        /// </returns>
        /// <param name='value'>
        /// The value to decode.
        /// </param>
        string Decode(string value);
    }
}

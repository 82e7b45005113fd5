using System;
using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Event that is fired when Facebook does a token extend.
	/// </summary>
	public delegate void OnFacebookDidExtendTokenHandler(DateTime expiry);
	
	/// <summary>
	/// Event that is fired when Facebook login succeeds.
	/// </summary>
	public delegate void OnFacebookLoginSuccessHandler();

	/// <summary>
	/// Event that is fired when Facebook login fails.
	/// </summary>
	public delegate void OnFacebookLoginFailedHandler(string error);

	/// <summary>
	/// Event that is fired on an inivte to Facebook users.
	/// </summary>
	public delegate void OnFacebookInviteSuccessHandler(List<string> ids);

	/// <summary>
	/// Event fired when posting to the feed works.
	/// </summary>
	public delegate void OnFacebookPostSuccessHandler();

	/// <summary>
	/// Event fired when posting to the feed fails.
	/// </summary>
	public delegate void OnFacebookPostFailedHandler(string error);

	/// <summary>
	/// Event fired when we get a response for a graph request.
	/// </summary>
	public delegate void OnFacebookGraphRequestSuccessHandler(object response);

	/// <summary>
	/// Event fired when we fail to get a response for a graph request.
	/// </summary>
	public delegate void OnFacebookGraphRequestFailedHandler(string error);

	/// <summary>
	/// Communicates with the Facebook servers to perform basic operations like
	/// Login, Post, Invite, etc...
	/// </summary>
	public interface IFacebookClient
	{
		/// <summary>
		/// Returns true if Facebook is supported; otherwise fase.
		/// </summary>
		bool isSupported{get;}

		/// <summary>
		/// Occurs when facebook login success.
		/// </summary>
		event OnFacebookLoginSuccessHandler onFacebookLoginSuccess;

		/// <summary>
		/// Occurs when facebook login failed.
		/// </summary>
		event OnFacebookLoginFailedHandler onFacebookLoginFailed;

		/// <summary>
		/// Occurs after a successful access token extend.
		/// </summary>
		event OnFacebookDidExtendTokenHandler onFacebookDidExtendToken;

		/// <summary>
		/// Occurs when facebook invite success.
		/// </summary>
		event OnFacebookInviteSuccessHandler onFacebookInviteSuccess;

		/// <summary>
		/// Occurs when facebook post success.
		/// </summary>
		event OnFacebookPostSuccessHandler onFacebookPostSuccess;

		/// <summary>
		/// Occurs when facebook post fails.
		/// </summary>
		event OnFacebookPostFailedHandler onFacebookPostFailed;

		/// <summary>
		/// Gets the access token or null if you aren't logged in.
		/// </summary>
		/// <returns>
		/// The access token.
		/// </returns>
		string getAccessToken();

		/// <summary>
		/// Extends the access token.
		/// </summary>
		void extendAccessToken();

		/// <summary>
		/// Returns true if you are logged into Facebook; otherwise false.
		/// </summary>
		bool isLoggedIn();

		/// <summary>
		/// Invites your friends to play/use this game.
		/// </summary>
		/// <param name='message'>
		/// The message to invite.
		/// </param>
		/// <param name='ignoreList'>
		/// A list of facebook ids to ignore or blacklist.
		/// </param>
		void inviteFriends(string message, List<string> ignoreList);

		/// <summary>
		/// Posts a message to the users wall.
		/// </summary>
		/// <param name='message'>
		/// The message to post.
		/// </param>
		void post(string message);

		/// <summary>
		/// Makes a Facebook graph request to the server.
		/// </summary>
		/// <param name='path'>
		/// the Path to look for.
		/// </param>
		/// <param name='method'>
		/// The request method (i.e. GET|PUT|POST).
		/// </param>
		/// <param name='properties'>
		/// The properties.
		/// </param>
		/// <param name='successCallback'>
		/// Success callback with the raw JSON blob.
		/// </param>
		/// <param name='failedCallback'>
		/// Failed callback with the error message.
		/// </param>
		void graphRequest(string path, string method, Dictionary<string, object> properties,
			OnFacebookGraphRequestSuccessHandler successCallback, OnFacebookGraphRequestFailedHandler failedCallback);

		/// <summary>
		/// Login to Facebook
		/// </summary>
		/// <param name="successCallback">
		/// Success callback.
		/// </param>
		/// <param name="failedCallback">
		/// Failed callback.
		/// </param>
		void login(OnFacebookLoginSuccessHandler successCallback, OnFacebookLoginFailedHandler failedCallback);

		/// <summary>
		/// Logout of Facebook.
		/// </summary>
		void logout();		
	}
}

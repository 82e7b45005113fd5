// Stands in for the game's Facebook client on the device (a native Facebook SDK binding that is not
// available): Facebook is not supported here, nobody is ever signed in, and every request fails.
using System;
using System.Collections.Generic;

using Core;

public class iOSFacebookClient : IFacebookClient
{
	private const string NotSignedIn = "Facebook is not available";

	public iOSFacebookClient(string appId)
	{
	}

	public bool isSupported
	{
		get { return false; }
	}

	public event OnFacebookLoginSuccessHandler onFacebookLoginSuccess;
	public event OnFacebookLoginFailedHandler onFacebookLoginFailed;
	public event OnFacebookDidExtendTokenHandler onFacebookDidExtendToken;
	public event OnFacebookInviteSuccessHandler onFacebookInviteSuccess;
	public event OnFacebookPostSuccessHandler onFacebookPostSuccess;
	public event OnFacebookPostFailedHandler onFacebookPostFailed;

	public string getAccessToken()
	{
		return null;
	}

	public void extendAccessToken()
	{
		// Nobody is signed in, so there is no token to extend.
	}

	public bool isLoggedIn()
	{
		return false;
	}

	public void inviteFriends(string message, List<string> ignoreList)
	{
		// Nobody is signed in, so no invite is sent and no success fires.
	}

	public void post(string message)
	{
		if (onFacebookPostFailed != null)
			onFacebookPostFailed(NotSignedIn);
	}

	public void graphRequest(string path, string method, Dictionary<string, object> properties,
		OnFacebookGraphRequestSuccessHandler successCallback, OnFacebookGraphRequestFailedHandler failedCallback)
	{
		if (failedCallback != null)
			failedCallback(NotSignedIn);
	}

	public void login(OnFacebookLoginSuccessHandler successCallback, OnFacebookLoginFailedHandler failedCallback)
	{
		if (failedCallback != null)
			failedCallback(NotSignedIn);
		if (onFacebookLoginFailed != null)
			onFacebookLoginFailed(NotSignedIn);
	}

	public void logout()
	{
		// Nobody is signed in.
	}
}

// Stands in for the game's Twitter client on Android (a native Twitter binding that is not
// available): Twitter is not supported here, nobody is ever signed in, and every post fails.
using Core;

public class AndroidTwitterClient : ITwitterClient
{
	private const string NotSignedIn = "Twitter is not available";

	public AndroidTwitterClient(string consumerKey, string consumerSecret)
	{
	}

	public event OnTwitterLoginSuccessHandler onTwitterLoginSuccess;
	public event OnTwitterLoginFailedHandler onTwitterLoginFailed;
	public event OnTwitterPostSuccessHandler onTwitterPostSuccess;
	public event OnTwitterPostFailedHandler onTwitterPostFailed;

	public bool isSupported
	{
		get { return false; }
	}

	public bool isLoggedIn()
	{
		return false;
	}

	public void login(OnTwitterLoginSuccessHandler successCallback, OnTwitterLoginFailedHandler failedCallback)
	{
		if (failedCallback != null)
			failedCallback(NotSignedIn);
		if (onTwitterLoginFailed != null)
			onTwitterLoginFailed(NotSignedIn);
	}

	public void login(string username, string password)
	{
		if (onTwitterLoginFailed != null)
			onTwitterLoginFailed(NotSignedIn);
	}

	public void logout()
	{
		// Nobody is signed in.
	}

	public bool canUseTweetSheet
	{
		get { return false; }
	}

	public void showTweetSheet(string message)
	{
		if (onTwitterPostFailed != null)
			onTwitterPostFailed(NotSignedIn);
	}

	public void post(string message, OnTwitterPostSuccessHandler successCallback, OnTwitterPostFailedHandler failedCallback)
	{
		if (failedCallback != null)
			failedCallback(NotSignedIn);
		if (onTwitterPostFailed != null)
			onTwitterPostFailed(NotSignedIn);
	}
}

namespace Core
{
	/// <summary>
	/// Event that is fired when Twitter login succeeds.
	/// </summary>
	public delegate void OnTwitterLoginSuccessHandler();

	/// <summary>
	/// Event that is fired when Twitter login fails.
	/// </summary>
	public delegate void OnTwitterLoginFailedHandler(string error);

	/// <summary>
	/// Event that is fired when posting to Twiiter succeeds.
	/// </summary>
	public delegate void OnTwitterPostSuccessHandler();

	/// <summary>
	/// Event that is fired when posting to Twitter fails.
	/// </summary>
	public delegate void OnTwitterPostFailedHandler(string error);

	/// <summary>
	/// Client interface for communicating with Twitter.
	/// </summary>
	public interface ITwitterClient
    {
        /// <summary>
        /// These events fire in addition to the callbacks given to login and post.
        /// </summary>
        event OnTwitterLoginSuccessHandler onTwitterLoginSuccess;
        event OnTwitterLoginFailedHandler onTwitterLoginFailed;
        event OnTwitterPostSuccessHandler onTwitterPostSuccess;
        event OnTwitterPostFailedHandler onTwitterPostFailed;

		/// <summary>
		/// Returns true if we can communicate to Twitter; otherwise false.
		/// </summary>
        bool isSupported { get; }

		/// <summary>
		/// Returns true if we are loggedin; otherwise false.
		/// </summary>
        bool isLoggedIn();

        /// <summary>
        /// Login to Twitter
        /// </summary>
        /// <param name="successCallback"></param>
        /// <param name="failedCallback"></param>
        void login(OnTwitterLoginSuccessHandler successCallback, OnTwitterLoginFailedHandler failedCallback);

        /// <summary>
        /// Login to Twitter with user credentials
        /// </summary>
		/// <remarks>
		/// The OnTwitterLoginSuccessHandler will be called on success to allow tweet.
		/// The OnTwitterLoginfailedHandeler will be called with an error message with the failure.
		/// if it can't be determined it'll be "unknown error".
		/// </remarks>
        /// <param name="username">The username to login.</param>
        /// <param name="password">The password to login with.</param>
        void login(string username, string password);

        /// <summary>
        /// Logout from Twitter
        /// </summary>
        void logout();

		/// <summary>
		/// True if we can use the Tweet controller; otherwise use internal handling.
		/// </summary>
		bool canUseTweetSheet { get; }

        /// <summary>
        /// Displays the tweet sheet to post a message
        /// </summary>
        /// <param name="message">The message to send.</param>
        void showTweetSheet(string message);
	
        /// <summary>
        /// Post a message about the app to Twitter
        /// </summary>
		/// <remarks>
		/// If the message is over 140 characters it will be SILENTLY TRUNCATED.
		/// 
		/// The OnTwitterPostSucessHandler will be called  on on success
		/// and the OnTwitterPostFailedheader on failure.  The failed handler
		/// will have a string argument with an error message how the failure occurred.
		/// if if the server doesn't return a reason then it'll be 'unknown error'.
		/// 
		/// You must make sure you are logged into Twitter before calling this method.
		/// </remarks>
        /// <param name="message">The message to send.</param>
        /// <param name="successCallback"></param>
        /// <param name="failedCallback"></param>
        void post(string message, OnTwitterPostSuccessHandler successCallback, OnTwitterPostFailedHandler failedCallback);
	}
}

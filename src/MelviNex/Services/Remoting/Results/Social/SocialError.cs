/*
 * Social error codes numbered 1 to 5, covering Facebook token problems and too many requests.
 */
namespace MelviNex.Services.Remoting.Results.Social {
	public enum SocialError {
			InvalidFacebookToken = 1,
			FacebookTokenMismatch = 2,
			FacebookTokenExpired = 3,
			InvalidAccountToken = 4,
			TooManyRequests = 5
        };
    }

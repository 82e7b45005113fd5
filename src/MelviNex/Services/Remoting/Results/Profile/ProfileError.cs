/*
 * Codes start at one, so a default zero matches no member.
 */
namespace MelviNex.Services.Remoting.Results.Profile {
	public enum ProfileError {
		InvalidFacebookToken = 1,
		InvalidAccountToken = 2,
		NoSavedProfile = 3,
		FacebookProfileConflict = 4,
		InvalidFacebookResponse = 5,
	    DataSetVersionNotSupported = 6,
	}
}

namespace Core
{
	/// <summary>
	/// The platform the client runs on, as sent to the server.
	/// </summary>
	public enum DeviceType
	{
		Unknown,
		iOS,
		Android,
		Blackberry,
		WinMobile
	}
}

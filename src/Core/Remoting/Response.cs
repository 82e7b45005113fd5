namespace Core.Remoting
{
	/// <summary>
	/// Outcome of one server call. When Ok is false, ErrorCode holds the name of the server's
	/// error (for example ProfileError.InvalidAccountToken.ToString()).
	/// </summary>
	public class Response<T>
	{
		public bool Ok { get; set; }

		public T Result { get; set; }

		public string ErrorCode { get; set; }
	}
}

/*
 * Device token registration reply adding no fields to BaseResult.
 */
using Core.Remoting;
using JsonFx.Json;

namespace MelviNex.Services.Remoting.Results.Profile
{
	public class RegisterDeviceTokenResult : BaseResult
	{
		public RegisterDeviceTokenResult()
		{
		}

	}
}

/*
 * Groups the three remote service interfaces given at construction, exposed through properties
 * with private setters.
 */
using MelviNex.Services.Remoting;

namespace MelviNex.Services
{
	public class RemoteServices
	{

		public RemoteServices(IProfileService profileService, ISocialService socialService, IMessagingService messagingService)
		{
			this.MessagingService = messagingService;
			this.ProfileService = profileService;
			this.SocialService = socialService;
		}

		public IProfileService ProfileService { get; private set; }
		public ISocialService SocialService { get; private set; }
		public IMessagingService MessagingService { get; private set; }
	}
}

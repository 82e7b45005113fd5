/*
 * Holds the data-side managers and services handed to its constructor, for code that needs them in
 * one place. Every property has a private setter, so the instances are fixed once the object is
 * built. Nothing here creates or checks them; nulls pass through as given.
 */
using MelviNex.GameState;
using MelviNex.Services.Data;

namespace MelviNex.Services
{
	public class DataServices
	{

		/// <summary>
		/// Stores each argument under the matching property, in no required order.
		/// </summary>
		public DataServices(GameStateManager gameState, MailService mailService, IdentificationManager identificationManager, CharacterManager characterManager, ItemFactory itemFactory, StoreService storeService, MarketingService marketingService, IAPManager iapManager, SummonsManager summonsManager)
		{
			this.IAPManager = iapManager;
			this.MailService = mailService;
			this.MarketingService = marketingService;
			this.StoreService = storeService;
			this.GameState = gameState;
			this.CharacterManager = characterManager;
			this.IdentificationManager = identificationManager;
			this.ItemFactory = itemFactory;
			this.SummonsManager = summonsManager;
		}

		public IAPManager IAPManager { get; private set; }
		public MarketingService MarketingService { get; private set; }
		public MailService MailService { get; private set; }
		public StoreService StoreService { get; private set;  }
		public GameStateManager GameState { get; private set; }
		public CharacterManager CharacterManager { get; private set; }
		public ItemFactory ItemFactory { get; private set; }
		public SummonsManager SummonsManager { get; private set; }
		public IdentificationManager IdentificationManager { get; private set; }
	}
}

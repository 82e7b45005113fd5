/*
 * Gives static access to the game's shared services: a DataServices bundle built on first use, a
 * RemoteServices instance supplied from outside, and lookups that turn string entities into
 * display text. Reset clears both. The next read of Data then builds a fresh bundle, and Remote
 * stays null until SetRemoteServices is called again.
 */
using System;
using Core.Data.Entities;
using MelviNex.DataEntities;
using MelviNex.Services;
using MelviNex.Services.Data;
using MelviNex.GameState;

namespace Core
{
    public static class Service
    {
        public static RemoteServices _Remote;
        static DataServices _Data = null;

        public static void SetRemoteServices(RemoteServices remoteServices)
        {
            _Remote = remoteServices;
        }

        public static void Reset()
        {
            _Data = null;
            _Remote = null;            
        }

        public static DataServices Data
        {
            get
            {
                // Built only on the first read, so every later caller gets the same manager
                // instances until Reset runs.
                if (_Data == null)
                {
                    _Data = new DataServices(
                        new GameStateManager(),
                        new MailService(),
                        new IdentificationManager(),
                        new CharacterManager(),
                        new ItemFactory(),
                        new StoreService(),
                        new MarketingService(),
                        new IAPManager(),
                        new SummonsManager());
                }

                return _Data;
            }
        }

        public static RemoteServices Remote
        {
            get 
            {
                return _Remote; 
            }
        }

		/// <summary>
		/// Pipes in the stored text come back as commas, so "A|B" is shown as "A,B". A null
		/// reference returns the fixed placeholder instead.
		/// </summary>
		public static string GetLocalisedString(EntityRef<StringType> a_entity) {
			if(a_entity!=null)
				return a_entity.entity.GetString().Replace('|',',');
			return "*[Unknown]*";
		}
		
		/// <summary>
		/// Looks the id up in the loaded data set. A missing id comes back wrapped as "*[id]*", so
		/// the unresolved key remains visible in the output.
		/// </summary>
		public static string GetLocalisedString(string a_entityId) {
            var stringType = Env.DataSet.Get<StringType>(a_entityId);
            if (stringType != null)
            {
                return stringType.GetString().Replace('|', ',');
            }
            return "*[" + a_entityId + "]*";
		}
    }
}

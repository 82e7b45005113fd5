/*
 * Keeps a single state object of T, persisted in Env.DiskStorage under the state's StorageKey plus
 * a subclass suffix. Subclasses supply the byte format. Call LoadOrCreate or Load before reading
 * State. Load deserialises, resolves entity references through Env.DataSet with broken references
 * removed, then optionally runs maintenance. Commit serialises the current state and writes it
 * under StorageKey.
 */
using Core.Data.Database;
using Core.Data.Repositories;
using Core.Data.Entities;
using System;

namespace Core.Data.StateManager {
	public abstract class StateManager<T> : IStateManager<T> where T: class,IStateEntity, new () {
		protected abstract byte[] Serialize(T state);
		protected abstract T Deserialize(byte[] data);
		protected abstract string StorageSuffix {get;}
		public StateManager() {
			var state = new T();
			// A throwaway T is created only to read its StorageKey.
			StorageKey = state.StorageKey+StorageSuffix;
		}

		private T _State { get; set; }

		public T State {
			get {
				if(!isLoaded) {
					Core.Env.Logger.LogError("State<" + (typeof(T).Name) + "> has not been loaded");
					// Reset commits straight away, so reading State before loading overwrites any
					// saved data with a fresh state.
					Reset();
					_State.PerformMaintenance();
				}
				return _State;
			}
			set {
				_State = value;
			}
		}

		public bool isLoaded {
			get { return _State != null; }
		}
			
			
		public string StorageKey { get; private set; }

		public void Reset() {
			
			_State = new T();
            Commit();
		}

		public bool PerformMaintenance() {
			if(State == null) {
				Env.Logger.Log("State data is null");
				return false;
			}
			return State.PerformMaintenance();
		}
		
		
		public void Commit() {
            byte[] data;
            Commit(out data);
        }
		
		public void Commit(out byte[] saveData) {
			if(State == null) {
				Env.Logger.Log("State data is null");
                saveData = null;
            }

            Env.Logger.LogInfo("Saving state data " + typeof(T));

            // The bytes are written to disk and also handed back through the out parameter.
            var data = Serialize(State);
            saveData = data;
            Env.DiskStorage.Set(StorageKey, data);
		}

		public bool HasSavedValue { get { return Env.DiskStorage.HasKey(StorageKey); } }

		
		public bool Load(byte[] data, bool performMaintenance) {
			try {
				_State = Deserialize(data);
                
				Env.DataSet.Deref(_State, true);
				
			} catch(Exception e) {
				Core.Env.Logger.LogError(e);
				return false;
			}
            
			if(performMaintenance) {
				if(!_State.PerformMaintenance()) {
					Env.Logger.LogInfo("Could not load state info for "+typeof(T).Name+" because maintenance failed");
					// Failed maintenance discards the state, so isLoaded becomes false.
					_State = null;
					return false;
				}
			}
			return true;
		}
		
		
		public bool LoadOrCreate(bool performMaintenance = true) {
			byte[] data = null;

			if(Env.DiskStorage.HasKey(StorageKey))
            {
                Env.Logger.LogInfo("Reading state " + StorageKey);
                data = Env.DiskStorage.GetBytes(StorageKey);
            }
			else
				Env.Logger.Log("State does not yet exist. Creating now ");
			
			if(data == null) {
				// A newly created state is not written here. It reaches disk only on a later
				// Commit.
				_State = new T();
				if(performMaintenance)
					State.PerformMaintenance();
				return true;
			} else {
				return Load(data, performMaintenance);
			}
		}
	}
}

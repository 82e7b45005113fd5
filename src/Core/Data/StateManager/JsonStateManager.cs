/*
 * A StateManager that stores state as JSON bytes through Core.Helpers.Data. The optional
 * PostProcess hook is passed when serialising and PreProcess when deserialising. The parameterless
 * constructor leaves both null. An empty suffix makes the storage key equal the state's own
 * StorageKey.
 */
using Core.Data.Database;
using Core.Data.Repositories;
using Core.Data.Entities;
using System;

namespace Core.Data.StateManager {
    public class JsonStateManager<T> : StateManager<T> where T : class, IStateEntity, new() {
        private Func<string, string> PostProcess { get; set; }
        private Func<string, string> PreProcess { get; set; }

        public JsonStateManager() {

        }

        public JsonStateManager(Func<string, string> preprocess, Func<string, string> postprocess) {
            this.PreProcess = preprocess;
            this.PostProcess = postprocess;
        }

        protected override byte[] Serialize(T state) {
            return Core.Helpers.Data.SerialiseJsonBinary(state, true, this.PostProcess);
        }

        protected override T Deserialize(byte[] data) {
            return Core.Helpers.Data.DeserialiseJson<T>(data, true, this.PreProcess);
        }

        protected override string StorageSuffix {
            get {
                return string.Empty;
            }
        }
    }
}

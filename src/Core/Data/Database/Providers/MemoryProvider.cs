/*
 * Serves a fixed in-memory set of records. The constructor also writes the set as pretty-printed
 * JSON into Env.DiskStorage under JsonProvider<T>.DataStoreKey, the same key JsonProvider uses for
 * T. Get hands back a new list on each call.
 */
namespace Core.Data.Database.Providers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using JsonFx.Json;

    public class MemoryProvider<T> : IDataProvider<T>
    {
        #region Constructors and Destructors

        public MemoryProvider(IEnumerable<T> data)
        {
            this._Data = data;
            if (this._Data != null)
            {
                var json = new StringBuilder();
                var settings = new JsonWriterSettings();
                settings.PrettyPrint = true;
                // Caps nesting at 50 levels while writing.
                settings.MaxDepth = 50;
                var writer = new JsonWriter(json, settings);

                writer.Write(this._Data);
                Env.DiskStorage.Set(JsonProvider<T>.DataStoreKey, json.ToString());
            }
        }

        #endregion

        #region Properties

        private IEnumerable<T> _Data { get; set; }

        public System.Type DataType 
        { 
            get
            {
                return typeof(T);
            }
        }

        #endregion

        #region Public Members

        public IEnumerable<T> Get()
        {
            // A provider built with null serves an empty list, and nothing was written to disk
            // storage.
            if (this._Data == null)
            {
                return new List<T>();
            }
            return this._Data.ToList();
        }

        #endregion
    }
}

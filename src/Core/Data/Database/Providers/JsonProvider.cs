/*
 * Loads records of T as JSON from a web service, a local file or an Android archive, and writes
 * them back as a file. Fetch reads the raw text into FetchData and parses it into Data, Load
 * parses bytes the caller supplies, and Get returns whatever was parsed last. The storage location
 * is the path followed by the type's store key and ".store". Preprocessor is applied when reading
 * and Postprocessor when writing.
 */
namespace Core.Data.Database.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using Core.Helpers;

    using JsonFx.Json;

    using IEnumerable = System.Collections.IEnumerable;

    public class JsonProvider<T> : IPersistableDataProvider<T>, IRemoteDataProvider<T>
    {
        public JsonProvider(string path, SourceType source, bool isList, Func<string, string> preprocessor,
                            Func<string, string> postprocessor)
        {
            this.IsList = isList;
            this.Source = source;
            this.Path = path;

            this.Preprocessor = preprocessor;
            this.Postprocessor = postprocessor;
        }

        private string Path { get; set; }

        private string Location
        {
            get
            {
                return JsonProvider<T>.GetStorageLocation(this.Path);
            }
        }

        private bool IsList { get; set; }

        private SourceType Source { get; set; }
        private Func<string, string> Preprocessor { get; set; }
        private Func<string, string> Postprocessor { get; set; }

        #region IDataProvider<T> Members

        /// <summary>
        /// For example, path "data/" and a T named Item give "data/json_datastore_Item.store".
        /// </summary>
        public static string GetStorageLocation(string path)
        {
            return path + JsonProvider<T>.DataStoreKey + ".store";
        }

        public static string DataStoreKey
        {
            get
            {
                return "json_datastore_" + typeof(T).Name;
            }
        }
        
        public Type DataType 
        { 
            get
            {
                return typeof(T);
            }
        }

        public void Persist(IEnumerable<T> data)
        {
            // Web service sources cannot be written; the other sources write the file at Location.
            if (this.Source == SourceType.WebService)
            {
                throw new Exception("Cannot persists a Json Web Service");
            }

            var json = Core.Helpers.Data.SerialiseJsonBinary(data, false, this.Postprocessor);
            Env.Logger.LogInfo("Persisting " + typeof(T).Name + " to " + this.Location);
            Env.File.Write(this.Location, json);
        }

        private IEnumerable<T> ParseJson(byte[] dataBytes)
        {
            var results = new List<T>();
            try
            {
                // In list mode null records are dropped; in single mode the one result is added
                // even if it is null.
                if (this.IsList)
                {
                    IEnumerable<T> data = Core.Helpers.Data.DeserialiseJson<IEnumerable<T>>(dataBytes, false, this.Preprocessor);

                    foreach (T record in data)
                    {
                        if (record != null)
                        {
                            results.Add(record);
                        }
                    }
                }
                else
                {
                    T record = Core.Helpers.Data.DeserialiseJson<T>(dataBytes, false, this.Preprocessor);
                    results.Add(record);
                }
            }
            catch (JsonDeserializationException)
            {
                Env.Logger.LogError("Error reading JSON");
                return new List<T>();
            }
        
            return results;
        }
        /// <summary>
        /// Raw bytes of the last fetch, kept public after parsing.
        /// </summary>
        public byte[] FetchData { get; private set; }
        private IEnumerable<T> Data { get; set; }

        private string FetchString
        {
            get
            {
                // UTF-8 keeps non-ASCII characters intact in both directions.
                return Encoding.UTF8.GetString(this.FetchData);
            }
            set
            {
                this.FetchData = Encoding.UTF8.GetBytes(value);
            }
        }

        public void Fetch()
        {
            try
            {
                // Any failure below, including an unknown source, is rethrown as
                // RefreshFailedException, so callers see a single exception type.
                switch (this.Source)
                {
                    case SourceType.WebService:
                        Env.Logger.LogInfo("Reading web service: " + this.Location + " for type " + typeof(T).Name);
                        this.FetchString = Env.WebClient.GetText(this.Location);
                        break;
                    case SourceType.File:
                        if (!Env.File.Exists(this.Location))
                        {
                            // A missing file is not an error: the data becomes empty and parsing
                            // is skipped.
                            Env.Logger.Log("JSON file does not exist: " + this.Location + " - Returning empty data");
                            this.FetchString = "[]";
                            this.Data = new List<T>();
                            return;
                        }

                        this.FetchString = Env.File.ReadAllText(this.Location);
                        Env.Logger.LogInfo("Reading file: " + this.Location + " for type " + typeof(T).Name);
                        break;
                    case SourceType.AndroidArchive:
                        this.FetchString = Env.WebClient.GetArchiveFile(this.Location);
                        Env.Logger.LogInfo("Reading archive file: " + this.Location + " for type " + typeof(T).Name);
                        break;
                    default:
                        throw new NotImplementedException();
                }

                this.Data = ParseJson(this.FetchData);
            }
            catch (Exception ex)
            {
                throw new RefreshFailedException("Failed to fetch JSON", ex);
            }
        }

        public void Load(byte[] storeData)
        {
            // Null input gives an empty data set instead of a parse.
            if (storeData != null)
            {
                this.Data = ParseJson(storeData);
            }
            else
            {
                this.Data = new List<T>();
            }
        }

        public IEnumerable<T> Get()
        {
            // Returns null until Fetch or Load has run.
            return this.Data;
        }

        public string GetStorageKey()
        {
            return JsonProvider<T>.DataStoreKey;
        }
        #endregion
    }
}

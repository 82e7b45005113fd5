/*
 * Keeps key-value pairs in an in-process dictionary of boxed objects and locks that dictionary
 * around each read and write, so concurrent callers never see a half-done operation. Each typed
 * Set overload replaces any earlier value under its key. The matching getter casts it back with
 * "as", so a value stored as another type reads as null.
 */
using System;
using System.Collections.Generic;

namespace Core
{
    public class MemoryStorage : Core.IStorage
    {
        /// <summary>
        /// Values of mixed types share one map, and the map itself serves as the lock object in
        /// every member.
        /// </summary>
        private IDictionary<string, Object> Data = new Dictionary<string, Object>();
        
        public MemoryStorage()
        {
        }

        public void Set(string key, string value)
        {
            lock(Data)
            {
                Data[key] = value;
            }
        }

        public string Get(string key)
        {
            lock(Data)
            {
                if (Data.ContainsKey(key))
                {
                    // A value stored by a non-string overload returns null here, not the empty
                    // string.
                    return Data[key] as string;
                }
            }
            // A missing key yields an empty string rather than null or an exception.
            return string.Empty;
        }

        public void Remove(string key)
        {
            lock(Data)
            {
                // Removing an absent key leaves the map unchanged and raises no error.
                Data.Remove(key);
            }

        }

        public bool HasKey(string key)
        {
            lock(Data)
            {
                return Data.ContainsKey(key);
            }
        }

        public void Set(string key, int? value)
        {
            lock(Data)
            {
                Data[key] = value;
            }
        }

        public void Set(string key, bool? value)
        {
            lock(Data)
            {
                Data[key] = value;
            }
        }

        public void Set(string key, Guid? value)
        {
            lock(Data)
            {
                Data[key] = value;
            }
        }

        public void Set(string key, DateTime? value)
        {
            lock(Data)
            {
                Data[key] = value;
            }
        }

        public void Set(string key, byte[] value)
        {
            lock (Data)
            {
                Data[key] = value;
            }
        }

        public int? GetInt(string key)
        {
            lock(Data)
            {
                // Unlike Get, the typed getters index directly, so a missing key throws
                // KeyNotFoundException, while a stored null or a value of another type returns
                // null.
                return Data[key] as int?;
            }
        }

        public bool? GetBool(string key)
        {
            lock(Data)
            {
                return Data[key] as bool?;
            }
        }

        public Guid? GetGuid(string key)
        {
            lock (Data)
            {
                return Data[key] as Guid?;
            }
        }

        public DateTime? GetDate(string key)
        {
            lock(Data)
            {
                return Data[key] as DateTime?;
            }
        }

        public byte[] GetBytes(string key)
        {
            lock (Data)
            {
                return Data[key] as byte[];
            }
        }
    }

}

/*
 * Interface for local key-value storage. Each Set overload has a getter for the same value type,
 * and int, bool, Guid and DateTime are read back as nullable values.
 */
using System;

namespace Core
{
    /// <summary>
    /// Interface to indicate that local data can be retrieved
    /// </summary>
    public interface IStorage
    {
        void Set(string key, string value);
        void Set(string key, int? value);
        void Set(string key, Guid? value);
        void Set(string key, bool? value);
        void Set(string key, DateTime? value);
        void Set(string key, byte[] value);

        string Get(string key);
        int? GetInt(string key);
        bool? GetBool(string key);
		byte[] GetBytes(string key);
        Guid? GetGuid(string key);
        DateTime? GetDate(string key);

        void Remove(string key);
        bool HasKey(string key);
    }
}

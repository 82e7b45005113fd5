/*
 * Keeps typed values in Unity's PlayerPrefs as strings. Each Set turns its value into text, and
 * each Get parses it back. A Get returns null when the key is missing or its text does not parse.
 * A null value is written as an empty string, so the key stays present until Remove deletes it.
 */
using System;

using UnityEngine;

using Core;

/// <summary>
/// Key-value store on the device's PlayerPrefs. Every value is kept as a string; dates as ticks
/// and bytes as base64, like CoreStorage.
/// </summary>
public class PlayerPrefsStorage : IStorage {
	
	#region IStorage implementation
	public string Get (string key) {
		if (!HasKey(key))
			return null;
		
		return PlayerPrefs.GetString(key);
	}
	public int? GetInt (string key) {
		int i = 0;
		// Get gives null for a missing key, and TryParse fails on null, so a missing key and
		// unparsable text both end here as null.
		if (int.TryParse(Get(key), out i))
			return i;
		
		return null;
	}
	public bool? GetBool (string key) {
		bool b = false;
		if (bool.TryParse(Get(key), out b))
			return b;
		
		return null;
	}
	public Guid? GetGuid (string key) {
		Guid g;
		if (Guid.TryParse(Get(key), out g))
			return g;
		
		return null;
	}
	public DateTime? GetDate (string key) {
		long ticks = 0;
		if (long.TryParse(Get(key), out ticks))
			return new DateTime(ticks);
		
		return null;
	}
	public byte [] GetBytes (string key) {
		string val = Get(key);
		// A stored null or an empty array both read back as null, because each is written as an
		// empty string.
		if (string.IsNullOrEmpty(val))
			return null;
		
		return Convert.FromBase64String(val);
	}
	
	public void Set (string key, string value) {
		PlayerPrefs.SetString(key, value ?? string.Empty);
	}
	public void Set (string key, int? value) {
		Set(key, value.HasValue ? value.ToString() : null);
	}
	public void Set (string key, Guid? value) {
		Set(key, value.HasValue ? value.ToString() : null);
	}
	public void Set (string key, bool? value) {
		// A bool is written as "True" or "False", which bool.TryParse reads back.
		Set(key, value.HasValue ? value.ToString() : null);
	}
	public void Set (string key, DateTime? value) {
		// Only the ticks are kept, so a UTC date reads back with DateTimeKind.Unspecified.
		Set(key, value.HasValue ? value.Value.Ticks.ToString() : null);
	}
	public void Set (string key, byte[] value) {
		Set(key, value != null ? Convert.ToBase64String(value) : null);
	}
	
	public void Remove (string key) {
		PlayerPrefs.DeleteKey(key);
	}
	public bool HasKey (string key) {
		return PlayerPrefs.HasKey(key);
	}
	#endregion
}

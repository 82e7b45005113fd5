/*
 * Key-value store that keeps one file per key, named with the key plus ".store", in
 * Application.persistentDataPath, and reads and writes file contents through Env.File. String
 * values are memoized in Cache on first read and on every typed Set, and the typed getters parse
 * those strings back; dates are kept as tick counts. HasKey, and so every getter, treats a key as
 * present if it is cached or its file exists.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using Core;

public class CoreStorage : IStorage {
	private string Location {get; set;}
	
	/// <summary>
	/// A key set to null stays here with a null value, so HasKey keeps returning true while Get
	/// returns null.
	/// </summary>
	private IDictionary<string, object> Cache = new Dictionary<string, object>();
	
	private string Filename (string key) {
		return Path.Combine(Location, key + ".store");
	}
	
	private object GetValue (string key) {
		if (Cache.ContainsKey(key))
			return Cache[key];
		
		// Existence is checked with File.Exists directly, but the content is read through
		// Env.File, so the registered file IO handles any decoding.
		if (File.Exists(Filename(key))) {
			string content = Env.File.ReadAllText(Filename(key));
			
			Cache[key] = content;
			
			return content;
		}
		
		return null;
	}
	
	#region IStorage implementation
	public string Get (string key) {
		if (!HasKey(key))
			return null;
		
		object value = GetValue(key);
		return value != null ? value.ToString() : null;
	}
	public int? GetInt (string key) {
		if (!HasKey(key))
			return null;
		
		string val = this.Get(key);
		
		int i = 0;
		// Text that doesn't parse gives null, not 0: "12x" returns null.
		if (int.TryParse(val, out i))
			return i;
		
		return null;
	}
	public Guid? GetGuid (string key) {
		if (!HasKey(key))
			return null;
		
		string val = this.Get(key);
		
		try {
			// new Guid throws on null or malformed text, and both cases are caught and reported as
			// null.
			return new Guid(val);
		} catch {
			return null;
		}
	}
	public bool? GetBool (string key) {
		if (!HasKey(key))
			return null;
		
		string val = this.Get(key);
		
		bool parsed = false;
		if (bool.TryParse(val, out parsed))
			return parsed;
		
		return null;
	}
	public DateTime? GetDate (string key) {
		if (!HasKey(key))
			return null;
		
		string val = this.Get(key);
		
		long ticks = 0;
		// Dates round-trip as DateTime.Ticks, matching the DateTime Set below; "0" parses to
		// DateTime.MinValue.
		if (long.TryParse(val, out ticks))
			return new DateTime(ticks);
		
		return null;
	}
	public byte [] GetBytes (string key) {
		if (!HasKey(key))
			return null;
		
		// Bytes are read from the file on every call, because the byte Set never touches Cache.
		return Env.File.ReadAllBytes(Filename(key));
	}
	
	public void Remove (string key) {
		// The Cache entry is dropped only when the key's file exists.
		if (File.Exists(Filename(key))) {
			Cache.Remove(key);
			File.Delete(Filename(key));
		}
	}
	
	public void Set (string key, Guid? value) {
		Cache[key] = value.HasValue ? value.ToString() : null;
		Env.File.Write(Filename(key), value.HasValue ? value.ToString() : null);
	}
	public void Set (string key, string value) {
		Cache[key] = value;
		Env.File.Write(Filename(key), value);
	}
	public void Set (string key, bool? value) {
		Cache[key] = value.HasValue ? value.ToString() : null;
		Env.File.Write(Filename(key), value.HasValue ? value.ToString() : null);
	}
	public void Set (string key, int? value) {
		Cache[key] = value.HasValue ? value.ToString() : null;
		Env.File.Write(Filename(key), value.HasValue ? value.ToString() : null);
	}
	public void Set (string key, DateTime? value) {
		Cache[key] = value.HasValue ? value.Value.Ticks.ToString() : null;
		Env.File.Write(Filename(key), value.HasValue ? value.Value.Ticks.ToString() : null);
	}
	public void Set (string key, byte[] value) {
		Env.File.Write(Filename(key), value);
	}
	
	public bool HasKey (string key) {
		return Cache.ContainsKey(key) || File.Exists(Filename(key));
	}
	#endregion
	
	public CoreStorage () {
		Location = Application.persistentDataPath;
	}
}

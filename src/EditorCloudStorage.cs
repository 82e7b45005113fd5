using System.IO;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using Core;

/// <summary>
/// Cloud storage kept in a local file under persistentDataPath, one "key=value" line per key. Set
/// changes the keys in memory and Sync writes them to the file.
/// </summary>
public class EditorCloudStorage : ICloudStorage {
	private IDictionary<string, string> Values = new Dictionary<string, string>();
	
	private string Filename {
		get { return Path.Combine(Application.persistentDataPath, "cloud.store"); }
	}
	
	public EditorCloudStorage () {
		if (File.Exists(Filename)) {
			foreach (var line in File.ReadAllLines(Filename).Where(l => l.Contains("="))) {
				int i = line.IndexOf('=');
				Values[line.Substring(0, i)] = line.Substring(i + 1);
			}
		}
	}
	
	#region ICloudStorage implementation
	public void Sync () {
		File.WriteAllLines(Filename, Values.Select(v => v.Key + "=" + v.Value).ToArray());
	}
	
	public bool isAvailable {
		get { return true; }
	}
	
	public string GetString (string key) {
		string value;
		return Values.TryGetValue(key, out value) ? value : null;
	}
	
	public void Set (string key, string value) {
		Values[key] = value;
	}
	
	public bool HasKey (string key) {
		return Values.ContainsKey(key);
	}
	#endregion
}

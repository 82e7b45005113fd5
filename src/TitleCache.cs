/*
 * Keeps a set of file names behind a static Instance that is set in Awake and cleared in
 * OnDestroy; adding a name twice has no effect, and removing an absent name does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class TitleCache : MonoBehaviour 
{
	public HashSet<string> m_files = new HashSet<string>();
	private static TitleCache m_instance;
	
	public static TitleCache Instance
	{
		get
		{
			return m_instance;
		}
	}	
	
	private void Awake()
	{
		m_instance = this;
	}
	
	private void OnDestroy()
	{
		m_instance = null;
	}
	
	public void CacheObject(string filename)
	{
		m_files.Add(filename);
	}
	
	public bool Contains(string filename)
	{
		return m_files.Contains(filename);
	}
	
	public void RemoveFromCache(string filename)
	{
		if (m_files.Contains(filename))
			m_files.Remove(filename);
	}

	public void ClearCache()
	{
		m_files.Clear();
	}
}

/*
 * Wraps an inspector-assigned AnimSet so that another set can include it as a child, forwarding
 * Init, clip and alias queries to it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnimSetReference : MonoBehaviour
{
	#pragma warning disable 649
	// Unity inspector assigned var
	[SerializeField] AnimSet m_animSet;
	#pragma warning restore 649
	
	public IEnumerable<AnimationClip> Clips
	{
		get
		{
			if(m_animSet != null)
				return m_animSet.Clips;
			return Enumerable.Empty<AnimationClip>();
		}
	}
	
	public void Init()
	{
		if(m_animSet != null) m_animSet.Init();
	}
	
	public Anim FindAnimForAlias(string a_alias)
	{
		if(m_animSet != null)
			return m_animSet.FindAnimForAlias(a_alias);
		return null;
	}
	
	public IEnumerable<string> GetAliasesThatStartWith(string a_animAliasPrefix)
	{
		if(m_animSet != null)
			return m_animSet.GetAliasesThatStartWith(a_animAliasPrefix);
		// Returns null rather than an empty sequence when no set is assigned, and AnimSet checks
		// for this before merging.
		return null;
	}
}

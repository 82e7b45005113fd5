/*
 * Init builds a table from the names of the direct child objects to their Anim components, and a
 * list of child AnimSetReference components that point at other sets. Lookups check the local
 * table first, then each reference in child order, recursing into nested sets. Clips and alias
 * queries merge local results with referenced ones through Union, which drops duplicates. Init
 * must run before FindAnimForAlias or GetAliasesThatStartWith, because both read the collections
 * Init creates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnimSet : MonoBehaviour
{
	public IEnumerable<AnimationClip> Clips
	{
		get
        {
		    IEnumerable<AnimationClip> clips = m_anims.Select(a => a.AnimClip);
		    foreach(AnimSetReference animSetRef in m_referencedAnimSets)
		        clips = clips.Union(animSetRef.Clips);
		    return clips;			
		}
	}
	
	Dictionary<string, Anim> m_animsByAlias;
	List<Anim> m_anims;
	List<AnimSetReference> m_referencedAnimSets;
	
	bool HasBeenInitialised { get { return m_animsByAlias != null; } }
	
	public void Init()
	{
		// The guard makes repeated calls no-ops, so aliases are never added a second time.
		if(!HasBeenInitialised)
		{
			m_animsByAlias = new Dictionary<string, Anim>();
			m_anims = new List<Anim>();
			m_referencedAnimSets = new List<AnimSetReference>();
			foreach(Transform childTransform in transform)
			{
				Anim anim = childTransform.GetComponent<Anim>();
				if(anim != null)
				{
					// Dictionary.Add throws if two children share a name, so child names must be
					// unique within one set.
					m_animsByAlias.Add(childTransform.gameObject.name, anim);
					m_anims.Add(anim);
				}
				AnimSetReference animSetReference = childTransform.GetComponent<AnimSetReference>();
				if(animSetReference != null && !m_referencedAnimSets.Contains(animSetReference))
				{
					animSetReference.Init();
					m_referencedAnimSets.Add(animSetReference);
				}
			}		
		}
	}
	
	public Anim FindAnimForAlias(string a_alias)
	{ 
		Anim anim;
		if(!m_animsByAlias.TryGetValue(a_alias, out anim))
		{
			foreach(AnimSetReference animSetReference in m_referencedAnimSets)
			{
				anim = animSetReference.FindAnimForAlias(a_alias);
				if(anim != null) break;
			}
		}
		return anim;
	}
	
	public IEnumerable<string> GetAliasesThatStartWith(string a_animAliasPrefix)
	{
		IEnumerable<string> aliases = m_anims.Select(a => { return a.gameObject.name; }).Where(a =>  { return a.StartsWith(a_animAliasPrefix); } );
		foreach(AnimSetReference animSetRef in m_referencedAnimSets)
		{
		    IEnumerable<string> referencedAliases = animSetRef.GetAliasesThatStartWith(a_animAliasPrefix);
		    if(referencedAliases != null)
		        aliases = aliases.Union(referencedAliases);
		}
		return aliases;
	}
}

/*
 * Holds an inspector-assigned animation clip and playback speed, exposing both read-only for
 * lookups through AnimSet.
 */
using UnityEngine;

public class Anim : MonoBehaviour
{
	#pragma warning disable 649	  
	// Unity inspector assigned vars
	[SerializeField] AnimationClip m_animClip;	
	[SerializeField] float m_speed = 1f;		
	#pragma warning restore 649
	
	public AnimationClip AnimClip { get { return m_animClip; } }
	public float Speed { get { return m_speed; } }
}

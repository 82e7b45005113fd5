/*
 * Each time the object is enabled, plays one randomly chosen clip as a one-shot, or nothing when
 * no clips are set.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(SoundInstance))]
public class SoundRandom : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] m_clips = null;
    
    private void OnEnable()
    {
        if (m_clips != null && m_clips.Length > 0)
        {
            audio.PlayOneShot(m_clips[Random.Range(0, m_clips.Length)]);
        }
    }
}

/*
 * Plays a list of clips one after another on the attached audio source, wrapping back to the first
 * after the last, with an optional random first track.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Playlist : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] m_playlist = null;
    
    private AudioSource m_audioSource;
    private int m_currentTrack;
    
    [SerializeField]
    private bool m_randStart = true;
    
    //--------------------------------------------------------------------------
    
    private void Awake()
    {
        m_audioSource = GetComponent<AudioSource>();
        
        // Random.Range with integers excludes the upper bound, so the start index stays within the
        // array.
        m_currentTrack = m_randStart ? Random.Range(0, m_playlist.Length) : 0;
        m_audioSource.clip = m_playlist[m_currentTrack];
    }
    
    //--------------------------------------------------------------------------
    
    public void StartPlayList()
    {
        if (!m_audioSource.isPlaying)
        {
            m_audioSource.Play();
            
            // NextTrack then reschedules itself at the end of each track, and the isPlaying check
            // above keeps a second chain from starting.
            StartCoroutine(NextTrack());
        }
    }
    
    //--------------------------------------------------------------------------
    
    public void StopPlayList()
    {
        m_audioSource.Stop();
        // Ending the coroutines breaks the NextTrack chain, so a stopped playlist stays silent.
        StopAllCoroutines();
    }
    
    //--------------------------------------------------------------------------
    
    private IEnumerator NextTrack()
    {       
        if (!m_audioSource.isPlaying)
        {
            // With three clips, track 2 wraps to track 0.
            m_currentTrack = (m_currentTrack + 1)%m_playlist.Length;
            m_audioSource.clip = m_playlist[m_currentTrack];
            m_audioSource.Play();
        }

        yield return new WaitForSeconds(m_audioSource.clip.length - m_audioSource.time);
        StartCoroutine(NextTrack());
    }
}

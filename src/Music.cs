/*
 * Plays one of two music sources depending on the loaded scene and fades between them over a set
 * time. Start silences and deactivates both sources, then picks the track for the scene already
 * open, and each later scene load repeats that choice. CrossFadeTo decides whether a fade is
 * needed and launches the CrossFade coroutine, which ramps the outgoing source down and the
 * incoming one up against the music channel's volume. m_currentMusic is the source that is fully
 * playing, and m_targetMusic is the one fading in, which is null when no fade is running.
 */
using System.Collections;
using UnityEngine;

public class Music : MonoBehaviour
{
    [SerializeField]
    private SoundInstance m_titleMusic = null;
    
    [SerializeField]
    private SoundInstance m_gameMusic = null;
    
    [SerializeField]
    private float m_crossFadeTime = 0.0f;
    
    private SoundInstance m_currentMusic = null;
    private SoundInstance m_targetMusic = null;
    
    //--------------------------------------------------------------------------
    
    void Start()
    {
        m_titleMusic.gameObject.SetActiveRecursively(false);
        m_gameMusic.gameObject.SetActiveRecursively(false);
        
        // Stop play on awake.
        m_titleMusic.AudioSource.Stop();
        m_gameMusic.AudioSource.Stop();

        // Let's check if we've already loaded.
        OnLevelWasLoaded(-1);
    }
    
    //--------------------------------------------------------------------------
    
    void OnLevelWasLoaded(int aLevel)
    {
        // Title, loader and dev launcher scenes share the title music and every other scene gets
        // the game music, so moving between two gameplay scenes keeps the same track playing
        // without a new fade.
        if (Application.loadedLevelName == "title" || Application.loadedLevelName == "loader" || Application.loadedLevelName == "dev_launcher")
        {
        	CrossFadeTo(m_titleMusic);
        }
        else
        {
        	CrossFadeTo(m_gameMusic);
        }
    }
    
    //--------------------------------------------------------------------------
    
    private void CrossFadeTo(SoundInstance aMusic)
    {
        // A fade is still running toward another track. The outgoing track is stopped and hidden
        // at once, and the half-faded target is promoted to current at full channel volume, so the
        // new fade starts from a single playing source.
        if (m_targetMusic != null && m_targetMusic != aMusic)
        {
            if (m_currentMusic != null)
            {
                var currentPlayList = m_currentMusic.gameObject.GetComponent<Playlist>();
                
                if (currentPlayList)
                {
                    currentPlayList.StopPlayList();   
                }
                else
                {
                    m_currentMusic.AudioSource.Stop();    
                }
            
                m_currentMusic.gameObject.SetActiveRecursively(false);
            }
            
            m_currentMusic = m_targetMusic;
            m_currentMusic.Volume = SoundManager.Instance.GetChannelByType(SoundChannel.Type.Music).Volume;
            
            m_targetMusic = null;
        }
        
        // Asking for the track that is already playing, or already fading in, does nothing.
        if (aMusic != m_currentMusic && aMusic != m_targetMusic)
        {
            m_targetMusic = aMusic;
            
            // Stopping the old coroutine first keeps two fades from writing volumes at the same
            // time.
            StopAllCoroutines();
            StartCoroutine(CrossFade());
        }
    }
    
    //--------------------------------------------------------------------------
    
    private IEnumerator CrossFade()
    {       
        // Enable the game object.
        m_targetMusic.gameObject.SetActiveRecursively(true);
        var playList = m_targetMusic.gameObject.GetComponent<Playlist>();

        if (playList)
        {
            playList.StartPlayList();
        }
        else
        {
            // Start playing.
            m_targetMusic.AudioSource.Play();
        }
        
        // Start at zero.
        m_targetMusic.Volume = 0.0f;
        
        var musicChannel = SoundManager.Instance.GetChannelByType(SoundChannel.Type.Music);
        
        // Smoothly cross fade between the two songs.
        var timeRemaining = m_crossFadeTime;
        while (timeRemaining > 0.0f)
        {
            yield return null;
            
            // Adjust time remaining.
            var deltaTime = Time.deltaTime > 0.0f ? Time.deltaTime : (1.0f/30.0f);
            // A zero frame time, as with a paused time scale, falls back to a thirtieth of a
            // second so the fade still finishes.
            timeRemaining = Mathf.Max(0.0f, timeRemaining - deltaTime);
            
            // Lerp the volumes.
            float t = timeRemaining/m_crossFadeTime;
            // t runs from 1 down to 0. With a 2 second fade, after 0.5 seconds t is 0.75, so the
            // old track plays at 75% and the new one at 25% of channel volume. A zero fade time
            // skips the loop and the new track starts at full volume.
            if (m_currentMusic != null)
            {
                m_currentMusic.Volume = musicChannel.Volume*t;
            }
            m_targetMusic.Volume = musicChannel.Volume*(1.0f - t);
        }
        
        // Make sure the new song ends at full channel volume.
        m_targetMusic.Volume = musicChannel.Volume;
        
        // Stop playing the current song.
        if (m_currentMusic != null)
        {
            var currentPlayList = m_currentMusic.gameObject.GetComponent<Playlist>();
            
            if (currentPlayList)
            {
                currentPlayList.StopPlayList();   
            }
            else
            {
                m_currentMusic.AudioSource.Stop();    
            }

            // Disable the game object.
            m_currentMusic.gameObject.SetActiveRecursively(false);
        }

        // Current now refers to the faded-in track, and clearing the target marks that no fade is
        // running.
        m_currentMusic = m_targetMusic;
        m_targetMusic = null;
    }
}

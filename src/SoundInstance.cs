/*
 * Connects one audio source to the channel for its configured type. On enable it records the
 * source's authored volume and pitch as a base and registers with the channel. The channel then
 * sets the effective values as base times channel value. On disable it unregisters and puts the
 * authored values back.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundInstance : MonoBehaviour
{
    [SerializeField]
    private SoundChannel.Type m_channelType = SoundChannel.Type.Gameplay;
    
    private float m_volume;
    private float m_pitch;
    private bool m_wasPlaying = false;
    private AudioSource m_audioSource;
    
    //--------------------------------------------------------------------------
    
    public AudioSource AudioSource
    {
        get { return GetComponent<AudioSource>(); }
    }
    
    //--------------------------------------------------------------------------
    
    public SoundChannel Channel
    {
        // Null when there is no sound manager or the manager has no channel of this type.
        get { return SoundManager.Instance != null ? SoundManager.Instance.GetChannelByType(m_channelType) : null; }
    }
    
    //--------------------------------------------------------------------------
        
    public float Volume
    {
        set { AudioSource.volume = m_volume*value; }
    }
    
    //--------------------------------------------------------------------------
    
    public float Pitch
    {
        set { AudioSource.pitch = m_pitch*value; }
    }
    
    //--------------------------------------------------------------------------
    
    public bool Paused
    {
        set
        {
            // The playing state is stored at pause time so that unpausing resumes only sources
            // that were playing before.
            if (value)
            {
                m_wasPlaying = AudioSource.isPlaying;
                AudioSource.Pause();
            }
            else if (m_wasPlaying)
            {
                AudioSource.Play();
            }
        }
    }
    
    //--------------------------------------------------------------------------
    
    void OnEnable()
    {
        // These reads must happen before registering, because the channel then overwrites the
        // source's volume and pitch.
        m_volume = AudioSource.volume;
        m_pitch = AudioSource.pitch;
        AddToChannel();
    }
    
    //--------------------------------------------------------------------------

    void OnDisable()
    {
        RemoveFromChannel();
        
        // Reset clip volume.
        AudioSource.volume = m_volume;
        AudioSource.pitch = m_pitch;
    }
    
    //--------------------------------------------------------------------------
    
    public void AddToChannel()
    {
        var channel = Channel;
        if (channel != null)
        {
            channel.Add(this);
        }
        else
        {
            // Without a channel the source is muted and kept at its authored pitch until a channel
            // registers it, as the sound manager does on start.
            Volume = 0.0f;
            Pitch = 1.0f;
        }
    }
    
    //--------------------------------------------------------------------------
    
    public void RemoveFromChannel()
    {
        var channel = Channel;
        if (channel != null)
        {
            channel.Remove(this);
        }
    }
}

/*
 * Groups sound sources by category (gameplay, interface and music) and keeps a shared volume,
 * pitch and pause state for each group. Setting any of these stores the value and pushes it to
 * every registered SoundInstance. A source added later receives the current values when it
 * registers. Init loads the saved volume for the channel's type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SoundChannel
{
    public enum Type
    {
        Gameplay,
        UI,
        Music,
    }
    
    //--------------------------------------------------------------------------
    
    [SerializeField]
    private Type m_type;
    private bool m_paused = false;
    private List<SoundInstance> m_instances = new List<SoundInstance>();
    private float m_volume = 1.0f;
    private float m_pitch = 1.0f;
    
    //--------------------------------------------------------------------------
    
    public Type ChannelType { get { return m_type; } }
    
    //--------------------------------------------------------------------------
    
    public float Volume
    {
        get { return m_volume; }
        set 
        { 
            m_volume = value; 
            // Each instance scales this by its own base volume, so a channel at 0.5 with a source
            // authored at 0.8 plays at 0.4.
            foreach (var i in m_instances)
            {
                i.Volume = value;
            }
        }
    }
    
    //--------------------------------------------------------------------------
    
    public float Pitch
    {
        get { return m_pitch; }
        set 
        { 
            m_pitch = value; 
            foreach (var i in m_instances)
            {
                i.Pitch = value;
            }
        }
    }
    
    //--------------------------------------------------------------------------
    
    public bool Paused
    {
        get { return m_paused; }
        set
        {
            m_paused = value;
            foreach (var i in m_instances)
            {
                i.Paused = value;
            }
        }
    }
    
    //--------------------------------------------------------------------------
    
    public void Init()
    {
        Volume = GetVolumeFromPlayerPrefs();
    }
    
    //--------------------------------------------------------------------------
    
    public void Add(SoundInstance a_instance)
    {
        // Adding the same instance twice leaves one entry, but the settings are reapplied either
        // way.
        if (!m_instances.Contains(a_instance))
        {
            m_instances.Add(a_instance);
        }
        
        // Apply settings to the new AudioSource.
        a_instance.Volume = Volume;
        a_instance.Pitch = Pitch;
        // Applying Paused as false to a fresh instance does not start it, since an instance only
        // resumes if it was playing when it was paused.
        a_instance.Paused = Paused;
    }
    
    //--------------------------------------------------------------------------
    
    public void Remove(SoundInstance a_instance)
    {
        // Removing an instance that was never registered leaves the list unchanged.
        m_instances.Remove(a_instance);
    }
    
    //--------------------------------------------------------------------------
    
    private float GetVolumeFromPlayerPrefs()
    {
        // Each type reads its own saved key and defaults to full volume when nothing is saved. A
        // type without a case throws.
        switch (m_type)
        {
        case Type.Gameplay:
        	return PlayerPrefs.GetFloat("audioGame", 1.0f);
        case Type.Music:
            return PlayerPrefs.GetFloat("audioMusic", 1.0f);
        case Type.UI:
            return PlayerPrefs.GetFloat("audioUI", 1.0f);
        default:
            throw new NotSupportedException();
        }
    }
}

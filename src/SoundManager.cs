/*
 * Owns the sound channels and exposes the single live manager through Instance. Awake records the
 * listener volume, loads each channel's saved volume and creates the music object as a child.
 * Start registers sources that were enabled before the manager existed and keeps the manager
 * across level loads. Disabling the manager silences all audio through the listener, and enabling
 * it restores the previous level.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour, IGlobalSingleton
{
    private static SoundManager m_instance = null;
    
    [SerializeField]
    private SoundChannel[] m_channels = null;
    
    private float m_listenerVolume;
    
    //--------------------------------------------------------------------------
    
    public static SoundManager Instance { get { return m_instance; } }
    
    //--------------------------------------------------------------------------
    
    private void Awake()
    {
        m_instance = this;

        // Keep track of the listener's initial volume.
        m_listenerVolume = AudioListener.volume;
        
        // Setup channel volumes.
        foreach (var channel in m_channels)
        {
            // Null entries in the serialized array are skipped here and in lookups.
            if (channel != null)
            {
                channel.Init();
            }
        }
        
        // instantiate the music if it exists
        Music music = AssetManager.GetAsset<Music>("Music/music");
        if (music != null)
        {
            // The music object is parented under the manager, so it is carried across level loads
            // along with it.
            TransformUtility.Instantiate(music, this.transform);
        }
    }
    
    //--------------------------------------------------------------------------
    
    void OnDestroy()
    {
        m_instance = null;
    }
    
    //--------------------------------------------------------------------------
    
    void Start()
    {
        // Find the sounds that were already instantiated.
        SoundInstance[] instances = FindObjectsOfType(typeof(SoundInstance)) as SoundInstance[];
        foreach (SoundInstance i in instances)
        {
            // Sources enabled earlier found no manager and muted themselves, so they are
            // registered again now.
            i.AddToChannel();
        }
        
        // Lets not get destroyed when changing levels.
        DontDestroyOnLoad(this);
    }
    
    //--------------------------------------------------------------------------
    
    private void OnEnable()
    {
        AudioListener.volume = m_listenerVolume;
    }
    
    //--------------------------------------------------------------------------
    
    private void OnDisable()
    {
        // The current level is saved before muting so that OnEnable can put it back.
        m_listenerVolume = AudioListener.volume;
        AudioListener.volume = 0.0f;
    }
    
    //--------------------------------------------------------------------------
    
    public SoundChannel GetChannelByType(SoundChannel.Type a_channelType)
    {
        for (int i=0; i < m_channels.Length; ++i)
        {
            var channel = m_channels[i];
            // The first non-null channel of the matching type wins, and null is returned when none
            // matches.
            if (channel != null && channel.ChannelType == a_channelType)
            {
                return channel;
            }
        }
        return null;
    }
    
    //--------------------------------------------------------------------------
    
    public bool HasInstance
    {
        get { return Instance != null; }
    }
}

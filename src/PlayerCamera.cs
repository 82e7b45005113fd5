/*
 * Follows the player from a fixed yaw and pitch at a distance set between a minimum and a maximum,
 * and lets registered modifiers adjust the final transform each frame. A child audio listener sits
 * on the view line, m_listenerDistance from the target once the pullback has finished. The camera
 * starts at the pullback pitch and distance. After StartPullback it eases over PullbackTime to its
 * normal pose.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerCamera : MonoBehaviour
{
    [SerializeField]
    private float m_minDistance;
    [SerializeField]
    private float m_maxDistance;
    [SerializeField]
    private float m_pitch;
    [SerializeField]
    private float m_yaw;
    [SerializeField]
    private float m_listenerDistance;
    [SerializeField]
    private float m_pullbackPitch;
    [SerializeField]
    private float m_pullbackDistance;
    [SerializeField]
    private float m_pullbackSpeed;

    private GameObject m_listener;
    private float m_normalisedDistance;
    private float m_pullbackTimeRemaining;
    private bool m_hasPullbackStarted;

    private List<ICameraModifier> m_cameraModifiers = new List<ICameraModifier>();

    /// <summary>
    /// Returns 0, the closest setting, when the shorter screen side is under 3.2 inches; for
    /// example, 640 px at 326 dpi is about 1.96 in. It returns 1 otherwise, including when dpi is
    /// reported as 0.
    /// </summary>
    public static float DefaultNormalisedDistance
    {
        get
        {
            float dpi = Screen.dpi;
            if (dpi != 0.0f)
            {
                /*
                 * Makes the camera move back on small screens. We measure this by checking the smallest screen dimension
                 * and computing the size of the screen in inches. This way pixel dimensions work independently of the 
                 * actual display resolution on which the game is running.
                */
                float shortestSide = Mathf.Min(Screen.width, Screen.height);
                float shortestSideInInches = shortestSide / dpi;
                if (shortestSideInInches < 3.2)
                {
                    return 0.0f;
                }
            }

            return 1.0f;
        }
    }
    /// <summary>
    /// Requires m_listener, so it works only after Start has created the listener.
    /// </summary>
    public float NormalisedDistance
    {
        set
        {
            m_normalisedDistance = value;
            m_listener.transform.localPosition = new Vector3(0.0f, 0.0f, -(m_listenerDistance - Distance));
        }
    }
    public float Distance
    {
        // For example, a minimum of 10, a maximum of 20 and a normalised value of 0.5 give 15.
        get { return m_minDistance + (m_maxDistance - m_minDistance) * m_normalisedDistance; }
    }
    public float Pitch
    {
        get { return m_pitch; }
    }
    public float Yaw
    {
        get { return m_yaw; }
    }
    private float PullbackTime
    {
        // Positive only when m_pullbackDistance is below Distance. For example, 15 and 5 at speed
        // 5 take 2 s; otherwise CalcOffset jumps straight to the normal pose.
        get { return m_pullbackSpeed > 0.0f ? (Distance - m_pullbackDistance) / m_pullbackSpeed : 0.0f; }
    }

    private void Awake()
    {
        // Places the camera far away in a fixed orientation until the first Update positions it.
        transform.localPosition = new Vector3(999999.0f, 0.0f, 0.0f);
        transform.localRotation = Quaternion.Euler(-90.0f, 0.0f, 0.0f);
    }

    private void Start()
    {
        m_listener = new GameObject("Audio Listener");
        m_listener.transform.parent = transform;
        m_listener.transform.localRotation = Quaternion.identity;
        m_listener.transform.localPosition = Vector3.zero;
        m_listener.transform.localScale = Vector3.one;
        m_listener.AddComponent<AudioListener>();

        // Disabling RoomFilter on 1 core devices due to poor performance.
        if (SystemInfo.processorCount > 1)
        {
            AudioReverbFilter reverb = m_listener.AddComponent<AudioReverbFilter>();
            reverb.reverbPreset = AudioReverbPreset.StoneCorridor;
        }

        // A saved preference overrides the screen-size default.
        NormalisedDistance = PlayerPrefs.GetFloat("cameraDistance", DefaultNormalisedDistance);
        // The countdown starts full, so the view holds at the pullback pose until StartPullback is
        // called.
        m_pullbackTimeRemaining = PullbackTime;
    }

    private void Update()
    {
        UpdateCameraTransform();

        if (m_hasPullbackStarted)
        {
            // Clamped at zero so that the pullback alpha settles at exactly 1.
            m_pullbackTimeRemaining = Mathf.Max(0, m_pullbackTimeRemaining - Time.deltaTime);
        }
    }

    public void Add(ICameraModifier a_modifier)
    {
        m_cameraModifiers.Add(a_modifier);
    }

    public void Remove(ICameraModifier a_modifier)
    {
        m_cameraModifiers.Remove(a_modifier);
    }

    public void StartPullback()
    {
        m_hasPullbackStarted = true;
    }

    private void UpdateCameraTransform()
    {
        Vector3 offset = CalcOffset();
        Vector3 target = CalcTargetPosition();

        transform.position = target + offset;
        transform.LookAt(target);

        // Modifiers run after LookAt, so their offsets are added to the computed pose every frame.
        if (m_cameraModifiers.Count > 0)
        {
            foreach (var modifier in m_cameraModifiers)
            {
                modifier.Apply(transform);
            }
        }
    }

    private Vector3 CalcTargetPosition()
    {
        if (!Player.Instance)
        {
            // With no player, the target is worked back from the current position, so the camera
            // stays where it is.
            return transform.position - CalcOffset();
        }

        return Player.Instance.transform.position;
    }

    private Vector3 CalcOffset()
    {
        float pullbackTime = PullbackTime;
        // For example, after 1 s of a 2 s pullback alpha is 0.5, which the sine eases to about
        // 0.71.
        float alpha = pullbackTime > 0.0f ? 1.0f - m_pullbackTimeRemaining / pullbackTime : 1.0f;
        alpha = Mathf.Sin(alpha * Mathf.PI * 0.5f);
        // Yaw turns about world up and the eased pitch tilts about the right axis, and together
        // they rotate a forward vector scaled by the eased distance.
        return (Quaternion.AngleAxis(Yaw, Vector3.up) * Quaternion.AngleAxis(-Mathf.Lerp(m_pullbackPitch, Pitch, alpha), Vector3.right) * (Vector3.forward * Mathf.Lerp(m_pullbackDistance, Distance, alpha)));
    }
}

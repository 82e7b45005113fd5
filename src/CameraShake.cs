/*
 * Shakes the main camera for a limited time by registering with its PlayerCamera as a modifier
 * that offsets position and rotation. Update picks new random targets each period, eases from the
 * old values toward them, and computes fade and distance factors. Apply multiplies these in when
 * the camera calls it. When the duration ends the object destroys itself, and a duration of zero
 * or less shakes without end.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour, ICameraModifier
{
    /// <summary>
    /// One noisy vector that moves from its last target to a new random one within plus or minus
    /// the amplitude on each axis.
    /// </summary>
    private struct ShakeParameter
    {
        private Vector3 m_source;
        private Vector3 m_target;
        private Vector3 m_current;

        public Vector3 Value
        {
            get { return m_current; }
        }

        public void Generate(Vector3 a_amplitude)
        {
            // Each new segment starts at the old target, so consecutive segments join without a
            // jump.
            m_source = m_current = m_target;
            m_target = new Vector3(
                Random.Range(-a_amplitude.x, a_amplitude.x),
                Random.Range(-a_amplitude.y, a_amplitude.y),
                Random.Range(-a_amplitude.z, a_amplitude.z));
        }

        public void Lerp(float a_alpha)
        {
            m_current = Vector3.Lerp(m_source, m_target, a_alpha);
        }
    }

    [SerializeField]
    private float m_period = 0.04f;
    [SerializeField]
    private float m_harmonic = 1.0f;
    [SerializeField]
    private Vector3 m_translationAmplitude = new Vector3(0.01f, 0.01f, 0.01f);
    [SerializeField]
    private Vector3 m_rotationAmplitude = new Vector3(0.5f, 0.5f, 0.5f);
    [SerializeField]
    private float m_duration = 0.30f;
    [SerializeField]
    private float m_fadeIn = 0.03f;
    [SerializeField]
    private float m_fadeOut = 0.03f;
    /// <summary>
    /// Negative radii turn off distance falloff; both radii must be zero or more to enable it.
    /// </summary>
    [SerializeField]
    private float m_innerDecayRadius = -1.0f;
    [SerializeField]
    private float m_outerDecayRadius = -1.0f;

    private ShakeParameter m_translation;
    private ShakeParameter m_rotation;
    private float m_timer;
    private float m_periodTimer;
    private float m_fadeFactor;
    private float m_distanceFactor;

    private PlayerCamera Camera
    {
        get { return UnityEngine.Camera.mainCamera != null ? UnityEngine.Camera.mainCamera.GetComponent<PlayerCamera>() : null; }
    }

    private void Start()
    {
        // Gives each parameter its first random target, so the shake starts from a zero offset.
        m_translation.Generate(m_translationAmplitude);
        m_rotation.Generate(m_rotationAmplitude);
    }

    private void OnEnable()
    {
        if (Camera != null)
        {
            Camera.Add(this);
        }
    }

    private void OnDisable()
    {
        if (Camera != null)
        {
            Camera.Remove(this);
        }
    }

    private void Update()
    {
        if (m_duration <= 0.0f || m_timer < m_duration)
        {
            if (m_periodTimer >= m_period)
            {
                m_periodTimer = 0.0f;
                m_translation.Generate(m_translationAmplitude);
                m_rotation.Generate(m_rotationAmplitude);
            }

            // Alpha is the progress through the period from 0 to 1, and a period of zero or less
            // fixes it at 1, so the value sits on the target.
            float alpha = m_period > 0.0f ? m_periodTimer / m_period : 1.0f;
            if (m_harmonic > 0.0f)
            {
                // Blends linear progress with a cosine ease by m_harmonic. At 1, an alpha of 0.25
                // becomes about 0.15, so motion is slow at both ends of a segment.
                alpha = Mathf.Lerp(alpha, 0.5f - Mathf.Cos(alpha * Mathf.PI) / 2.0f, m_harmonic);
            }

            m_translation.Lerp(alpha);
            m_rotation.Lerp(alpha);

            m_fadeFactor = 1.0f;
            if (m_duration > 0.0f)
            {
                // Fade-in wins when it overlaps fade-out. For example, with duration 0.3 and
                // fade-out 0.03, a timer of 0.285 gives a factor of 0.5.
                if (m_fadeIn > 0.0f && (m_timer < m_fadeIn))
                {
                    m_fadeFactor = m_timer / m_fadeIn;
                }
                else if (m_fadeOut > 0.0f && (m_timer > m_duration - m_fadeOut))
                {
                    m_fadeFactor = (m_duration - m_timer) / m_fadeOut;
                }
            }

            m_distanceFactor = 1.0f;
            if (m_innerDecayRadius >= 0.0f && m_outerDecayRadius >= 0.0f && Player.Instance != null)
            {
                float distance = Vector3.Distance(Player.Instance.transform.position, transform.position);
                if (distance <= m_innerDecayRadius)
                {
                    m_distanceFactor = 1.0f;
                }
                else if (distance >= m_outerDecayRadius)
                {
                    m_distanceFactor = 0.0f;
                }
                else
                {
                    // Linear falloff between the radii: with inner 5 and outer 15, a distance of
                    // 10 gives 0.5.
                    m_distanceFactor = 1.0f - (distance - m_innerDecayRadius) / (m_outerDecayRadius - m_innerDecayRadius);
                }
            }
        }
        else
        {
            ObjectUtils.Destroy(gameObject);
        }
        m_timer += Time.deltaTime;
        m_periodTimer += Time.deltaTime;
    }

    public void Apply(Transform a_transform)
    {
        // Uses the factors from the latest Update, so a zero from fading or from range skips the
        // offset entirely.
        float factor = m_fadeFactor * m_distanceFactor;
        if (factor > 0.0f)
        {
            a_transform.localPosition += m_translation.Value * factor;
            // The rotation amplitude is in Euler degrees and is applied on top of the camera's
            // local rotation.
            a_transform.localRotation *= Quaternion.Euler(m_rotation.Value * factor);
        }
    }
}

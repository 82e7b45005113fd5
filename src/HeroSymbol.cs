/*
 * Fades a hero class symbol in or out, resolving its icon from the configured name at start. Show
 * starts from transparent and fades in after a short delay. Hide cancels any running fade and
 * stops all particles beneath the object, then either fades the icon out at once or hides its
 * renderer.
 */
using UnityEngine;
using System.Collections;
using MelviNex.DataEntities;

public class HeroSymbol : MonoBehaviour 
{
    [SerializeField] private string m_symbolName;
    [SerializeField] private Icon m_symbol;

	// Use this for initialization
	void Start () 
    {
        m_symbol.IconType = Core.Env.DataSet.Get<IconType>(m_symbolName);
	}

    public void Show()
    {
        m_symbol.Sprite.Color = new Color(m_symbol.Sprite.Color.r, m_symbol.Sprite.Color.g, m_symbol.Sprite.Color.b, 0f);
        StartCoroutine(FadeSymbol(true, 0.25f));
    }

    /// <summary>
    /// StopAllCoroutines runs first so a pending fade-in cannot override the hide.
    /// </summary>
    public void Hide(bool fadeSymbol)
    {
        StopAllCoroutines();
        DisableParticles(transform);

        if (fadeSymbol)
        {
            StartCoroutine(FadeSymbol(false, 0f));
        }
        else
        {
            m_symbol.renderer.enabled = false;
        }
    }

    /// <summary>
    /// Keeps the current RGB and only animates alpha over 0.5 seconds after the delay; fading in
    /// from 0, a timer of 0.25 gives alpha 0.5.
    /// </summary>
    private IEnumerator FadeSymbol(bool fadeIn, float delay)
    {
        m_symbol.renderer.enabled = true;
        float delayTimer = 0f;

        while(delayTimer < delay)
        {
            delayTimer += Time.deltaTime;
            yield return null;
        }

        float duration = 0.5f;
        float timer = 0f;

        Color startColour = m_symbol.Sprite.Color;
        Color endColour = fadeIn ? new Color(m_symbol.Sprite.Color.r, m_symbol.Sprite.Color.g, m_symbol.Sprite.Color.b, 1f) : new Color(m_symbol.Sprite.Color.r, m_symbol.Sprite.Color.g, m_symbol.Sprite.Color.b, 0f);

        while (timer < duration)
        {
            m_symbol.Sprite.Color = Color.Lerp(startColour, endColour, timer / duration);
            timer += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Stops ParticleSystems and turns off legacy emitters across the whole subtree, including
    /// inactive objects.
    /// </summary>
    private void DisableParticles(Transform parent)
    {
        ParticleSystem[] systems = parent.GetComponentsInChildren<ParticleSystem>(true);
        ParticleEmitter[] emitters = parent.GetComponentsInChildren<ParticleEmitter>(true);

        foreach(ParticleSystem ps in systems)
        {
            ps.Stop();
        }

        foreach(ParticleEmitter pe in emitters)
        {
            pe.emit = false;
        }

        foreach(Transform child in parent)
        {
            DisableParticles(child);
        }
    }
}

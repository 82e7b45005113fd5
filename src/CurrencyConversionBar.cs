/*
 * Drives one currency bar: a progress bar, a counter and an optional class-token counter, with
 * effects and sounds. Init sets the bar's full value and starting state. AdjustBar then animates
 * from one value to another as fractions of that full value. Start only resolves icons by name
 * from the data set and zeroes the token counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CurrencyConversionBar : MonoBehaviour 
{
	
	[SerializeField] private UIProgressBar		m_progressBar;
	[SerializeField] private SpriteText			m_counter;
	[SerializeField] private Icon				m_icon;
	[SerializeField] private string				m_iconName;
	[SerializeField] private SpriteText			m_classTokenCounter;
	[SerializeField] private Icon				m_classTokenIcon;
	[SerializeField] private string				m_classTokenIconName;
	[SerializeField] private GameObject			m_fillEffectPrefab;
	[SerializeField] private Transform			m_fillEffectPosition;
	[SerializeField] private GameObject			m_emptyEffectPrefab;
	[SerializeField] private Transform			m_emptyEffectPosition;
	[SerializeField] private GameObject			m_adjustmentEffectPrefab;
	[SerializeField] private AudioSource 		m_fillSound;
	[SerializeField] private AudioSource 		m_completeSound;	
	
	/// <summary>
	/// This is the denominator for every fraction in AdjustBar and the upper end of the counter
	/// lerp.
	/// </summary>
	private int m_fullValue;
	
	private void Start() 
	{
		m_icon.IconType =  Core.Env.DataSet.Get<MelviNex.DataEntities.IconType>(m_iconName);
		if(m_classTokenIcon != null)
		{
			m_classTokenIcon.IconType = Core.Env.DataSet.Get<MelviNex.DataEntities.IconType>(m_classTokenIconName);
		}
		if(m_classTokenCounter != null)
		{
			m_classTokenCounter.Text = "0";
		}
	}
	
	/// <summary>
	/// When a_startFull is false, only the counter is reset; the progress bar value is left
	/// untouched.
	/// </summary>
	public void Init(int a_fullValue, bool a_startFull) 
	{
		m_fullValue = a_fullValue;
		if(a_startFull)
		{
			m_progressBar.Value = 1.0f;
			m_counter.Text = m_fullValue.ToString();
		}
		else
		{
			m_counter.Text = "0";
		}
	}
	
	public int FullValue {
		get {
			return m_fullValue;	
		}
	}
	
	public IEnumerator AdjustBar(int a_startValue, int a_endValue, float a_duration) 
	{
		
		// attach adjustment effect
		if(m_adjustmentEffectPrefab != null) 
		{
			m_progressBar.AttachToNode(m_adjustmentEffectPrefab);
		}
		
		// progress
		float progressInit 		= (float)a_startValue / (float)m_fullValue;
		float progress 			= progressInit;
		// Start and end are turned into fractions of m_fullValue; for example, 50 of 90 is about
		// 0.56.
		float progressTarget 	= (float)a_endValue / (float)m_fullValue;
		
		// Lerp progress
		float timer	= 0.0f;
		EZAnimation.Interpolator interp = EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.ExponentialOut);
		
		// start filling sound
		if(m_fillSound != null) 
		{
			m_fillSound.loop = true;
			m_fillSound.Play();
		}
		
		// The loop runs at least one frame, even with a zero duration, and the ExponentialOut
		// easing makes most of the change happen early.
		while(timer <= a_duration) 
		{
			timer += Time.deltaTime;
			
			// set progress bar
			progress = interp(timer, progressInit, progressTarget - progressInit, a_duration);
				// use easing to smooth out lerp

			m_progressBar.Value = progress;
			
			// lerp cell numbers and token counter
			int counter = Mathf.FloorToInt(Mathf.Lerp(0, m_fullValue, progress));
			m_counter.Text = counter.ToString(); 
			// Tokens rise as the counter falls. For example, with a full value of 25 and 10 gems
			// per token, a counter of 25 gives 2-2=0 tokens, 9 gives 2-0=2, and 0 gives 2.
			int numTokens = (m_fullValue / MelviNex.DataEntities.GameProperties.Instance.currency.gemsPerClassToken) - (counter / MelviNex.DataEntities.GameProperties.Instance.currency.gemsPerClassToken);
			if(m_classTokenCounter != null) 
			{
				m_classTokenCounter.Text = numTokens.ToString();
			}
			
			yield return null;			
		}
		
		// stop filling sound
		if(m_fillSound != null) 
		{
			m_fillSound.loop = false;
			// After the loop, the counter is set to the exact end value. A fill effect and the
			// completion sound play only if the target fraction is exactly 1, and an empty effect
			// plays only if it is exactly 0. So the gold bar's gem step reaches 1 only when there
			// are no scrolls.
			m_fillSound.Stop();
		}
		
		// finish lerp
		m_counter.Text = a_endValue.ToString();
		
		// play effects at conversion points
		if(progressTarget == 1.0f && m_fillEffectPrefab != null && m_fillEffectPosition != null) 
		{
			// play effect
			GameObject effect = Instantiate(
				m_fillEffectPrefab
				,m_fillEffectPosition.position
				,Quaternion.identity
			) as GameObject;
			
			// parent effect
			effect.transform.parent = m_fillEffectPosition;
			
			// play end sound
			if(m_completeSound != null)
			{
				m_completeSound.Play();
			}
		}
		else if(progressTarget == 0.0f && m_emptyEffectPrefab != null && m_emptyEffectPosition != null) 
		{
			// play effect
			GameObject effect = Instantiate(
				m_emptyEffectPrefab
				,m_emptyEffectPosition.position
				,Quaternion.identity
			) as GameObject;
			
			// parent effect
			effect.transform.parent = m_emptyEffectPosition;
		}
		
	}
	
}

/*
 * Shows a screen that converts stored gem and scroll counts into gold and animates it with three
 * bars. Start reads the counts from device storage, fills the gem and scroll bars, and gives the
 * gold bar a full value equal to the total gold they are worth. The first OK press runs
 * DoConversions, which drains gems into gold and then scrolls into gold while the button is
 * disabled. It then sets m_conversionComplete and relabels the button, so the second OK press goes
 * to the base OnOK.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CurrencyConversion : TutorialGeneric {

	[SerializeField] private CurrencyConversionBar m_gemBar;
	[SerializeField] private CurrencyConversionBar m_scrollBar;
	[SerializeField] private CurrencyConversionBar m_goldBar;
	[SerializeField] private float m_duration;
	[SerializeField] private SpriteText m_buttonText;
	[SerializeField] private bool debug;

	private bool m_conversionComplete = false;

	/// <summary>
	/// True when either storage key exists with a value above zero; &amp;&amp; binds tighter than
	/// ||, so each key's check is paired with its own value test.
	/// </summary>
	public override bool IsValid {

		get 
		{ 
			if(debug)
			{
				return true;
			}
			
			return	Core.Env.DeviceStorage.HasKey("gemsToConvert") && Core.Env.DeviceStorage.GetInt("gemsToConvert").Value > 0 
				 ||	Core.Env.DeviceStorage.HasKey("scrollsToConvert") && Core.Env.DeviceStorage.GetInt("scrollsToConvert").Value > 0;	
		}
	
	}

	protected override void Start() {

		base.Start();

		if(debug)
		{
			m_gemBar.Init(666, true);
			m_scrollBar.Init(666, true);
			// Debug mode fills both source bars with fixed amounts and skips reading device
			// storage.
			m_goldBar.Init((666+666)*MelviNex.DataEntities.GameProperties.Instance.currency.goldPerGem, false);
			SetButton(m_conversionComplete);
			return;
		}

		// gems
		if(Core.Env.DeviceStorage.HasKey("gemsToConvert"))
		{
			m_gemBar.Init(Core.Env.DeviceStorage.GetInt("gemsToConvert").Value, true);
		}
		else
		{
			// A missing key gives a full value of 0, which makes DoConversions skip that bar's
			// step.
			m_gemBar.Init(0, false);
		}
		
		// scrolls
		if(Core.Env.DeviceStorage.HasKey("scrollsToConvert"))
		{
			m_scrollBar.Init(Core.Env.DeviceStorage.GetInt("scrollsToConvert").Value, true);
		}
		else
		{
			m_scrollBar.Init(0, false);
		}
		
		// gold
		m_goldBar.Init(m_gemBar.FullValue * MelviNex.DataEntities.GameProperties.Instance.currency.goldPerGem + m_scrollBar.FullValue * MelviNex.DataEntities.GameProperties.Instance.currency.goldPerScroll, false);
		
		// set button text
		SetButton(m_conversionComplete);
		
	}

	protected override void OnOK(IUIObject a_obj)
	{
		// if conversion not complete, do conversion first
		if(m_conversionComplete == false)
		{
			StartCoroutine(DoConversions());	
		}
		// else, run the actual onOK
		else
		{
			base.OnOK(a_obj);
		}
	}

	private IEnumerator DoConversions() 
	{
		// gems, gold, characters
		DisableButton(true);
		// Bars with a full value of 0 are skipped, so AdjustBar never animates an empty source.
		if(m_gemBar.FullValue != 0)
		{
			yield return StartCoroutine(GemsToGoldAndCharacters());
			yield return new WaitForSeconds(1.0f);
		}
		
		// scrolls
		if(m_scrollBar.FullValue != 0)
		{
			yield return StartCoroutine(ScrollsToGold());	
		}
		
		// set conversion complete
		m_conversionComplete = true;
		
		// update button text
		SetButton(m_conversionComplete);
		DisableButton(false);
	}

	/// <summary>
	/// The gem drain is started without waiting on it; both animations use m_duration, so waiting
	/// on the gold bar covers both.
	/// </summary>
	private IEnumerator GemsToGoldAndCharacters() 
	{
		// lower celly bar
		StartCoroutine(m_gemBar.AdjustBar(m_gemBar.FullValue, 0, m_duration));
		
		// raise gold bar
		yield return StartCoroutine(m_goldBar.AdjustBar(0, m_gemBar.FullValue * MelviNex.DataEntities.GameProperties.Instance.currency.goldPerGem, m_duration));
		
	}

	/// <summary>
	/// The gold bar continues from where the gem step ended. For example, 10 gems at 5 gold each
	/// and 4 scrolls at 10 gold each give a gold full value of 90; the gem step raises it from 0 to
	/// 50 and this step from 50 to 90.
	/// </summary>
	private IEnumerator ScrollsToGold() 
	{
		// lower scroll bar
		StartCoroutine(m_scrollBar.AdjustBar(m_scrollBar.FullValue, 0, m_duration));
		
		// raise gold bar by converted scroll amount
		yield return StartCoroutine(m_goldBar.AdjustBar(
			m_gemBar.FullValue * MelviNex.DataEntities.GameProperties.Instance.currency.goldPerGem, 
			m_gemBar.FullValue * MelviNex.DataEntities.GameProperties.Instance.currency.goldPerGem + m_scrollBar.FullValue * MelviNex.DataEntities.GameProperties.Instance.currency.goldPerScroll, 
			m_duration));	
	}

	private void SetButton(bool a_converstionComplete)
	{
		if(a_converstionComplete)
		{
			m_buttonText.Text = Core.Service.GetLocalisedString("OK");	
		}
		else
		{
			m_buttonText.Text = Core.Service.GetLocalisedString("CONVERT");	
		}
		
	}
	
	/// <summary>
	/// Besides blocking input during the animations, this halves the button's alpha as a visual
	/// cue.
	/// </summary>
	private void DisableButton(bool tf)
	{
		m_okButton.controlIsEnabled = !tf;
		m_okButton.Color = new Color(m_okButton.Color.r, m_okButton.Color.g, m_okButton.Color.b, tf == true ? 0.5f : 1.0f);
	}
	
}

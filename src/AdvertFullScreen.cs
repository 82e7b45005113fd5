/*
 * Full-screen advert that, while verifying, shows a verify label and disables both buttons at half
 * alpha until OnVerifyComplete or Hide re-enables them.
 */
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using Core;

public class AdvertFullScreen : Advert {

	[SerializeField]
	private SpriteText m_verifyText;
	
	protected override void Awake()
	{
		base.Awake();
	}
		
	protected override void Reveal()
	{
		base.Reveal();
		m_verifyText.Hide(!m_isVerifying);
		DisableButton(m_button, m_isVerifying);
		DisableButton(m_actionButton, m_isVerifying);
	}
	
	public override void Hide()
	{
		base.Hide();

		DisableButton(m_button, false);
		DisableButton(m_actionButton, false);
	}
	
	public void OnVerifyComplete()
	{
		DisableButton(m_button, false);
		DisableButton(m_actionButton, false);
		m_verifyText.Hide(true);
	}
	
	private void DisableButton(UIButton a_button, bool tf)
	{
		// true disables the button and sets alpha 0.5. false enables it at alpha 1. Its RGB is
		// kept in both cases.
		a_button.controlIsEnabled = !tf;
		a_button.Color = new Color(a_button.Color.r, a_button.Color.g, a_button.Color.b, tf ? 0.5f : 1f);
	}
	
}

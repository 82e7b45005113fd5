/*
 * Each time the object is enabled, it reveals the currency bar panel when the flag is set and
 * hides it otherwise.
 */
using UnityEngine;

public class TitleCurrencyBarController : MonoBehaviour 
{
	[SerializeField] private bool	m_showCurrencyBar;
	[SerializeField] private UIBistateInteractivePanel m_currencyBar;
	
	
	void OnEnable()
	{
		if (m_showCurrencyBar)
		{
			m_currencyBar.Reveal();
		}
		else
		{
			m_currencyBar.Hide();
		}
	}
}

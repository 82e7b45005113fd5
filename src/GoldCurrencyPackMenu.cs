using System;
using UnityEngine;

/// <summary>
/// The "not enough gold" prompt and the gold pack shop.
/// </summary>
public class GoldCurrencyPackMenu : MonoBehaviour
{
	public static GoldCurrencyPackMenu Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	public void ShowInsufficentGoldPrompt(Action a_onClose)
	{
		throw new NotImplementedException("gold pack prompt (issue 8)");
	}
}

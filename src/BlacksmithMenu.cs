/*
 * Sets up the blacksmith slot buttons for the indices below BlacksmithData.NumSlots, and shows the
 * free hurry-identify tutorial when a slot fills and the tutorial is not yet done.
 */
using UnityEngine;
using Core;
using MelviNex.GameState.Entities;
using MelviNex.DataEntities;
using Core.Data.Entities;

public class BlacksmithMenu : MonoBehaviour 
{
	[SerializeField]
	private UIBlacksmithSlotButton[] slotButtons = null;

	[SerializeField]
	private TutorialTitlePopup m_freeHurryIdentTutorial = null;

	void Start()
	{
		for (int i = 0; i < slotButtons.Length; i++)
		{
			if (i < BlacksmithData.NumSlots)
			{
				slotButtons[i].Init(i);
				// Removing the handler first stops it from being attached twice.
				slotButtons[i].OnSlotFilled -= OnSlotFilled;
				slotButtons[i].OnSlotFilled += OnSlotFilled;
			}
			else
			{
				Debug.LogError("Trying to initialise Blacksmith Identify Button using non-existent slot");
			}
		}
	}

	void OnEnable()
	{
		// Unity runs OnEnable before Start on the first enable, so this first Refresh comes before
		// Init.
		for (int i = 0; i < slotButtons.Length; i++)
		{
			if (i < BlacksmithData.NumSlots)
			{
				slotButtons[i].Refresh(i);
			}
		}
	}

	private void OnSlotFilled()
	{
		if(!m_freeHurryIdentTutorial.isDone)
		{
			m_freeHurryIdentTutorial.ShowTutorial();
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// One identify slot of the blacksmith. OnSlotFilled is raised when an item is put in the slot.
/// </summary>
public class UIBlacksmithSlotButton : MonoBehaviour
{
	public event Action OnSlotFilled;

	public void Init(int a_slot)
	{
		throw new NotImplementedException("blacksmith identify slot (issue 8)");
	}

	public void Refresh(int a_slot)
	{
		throw new NotImplementedException("blacksmith identify slot (issue 8)");
	}
}

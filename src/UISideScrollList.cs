using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carousel that snaps to one item at a time and reports the snapped item through OnSnap.
/// </summary>
public class UISideScrollList : MonoBehaviour
{
	public delegate void OnSnapHandler(int index, UISideScrollListItem item);

	public event OnSnapHandler OnSnap;

	private List<UISideScrollListItem> m_items = new List<UISideScrollListItem>();
	private int m_selectedIndex;

	public UISideScrollListItem SelectedItem
	{
		get { return m_selectedIndex < m_items.Count ? m_items[m_selectedIndex] : null; }
	}

	public void ClearList()
	{
		m_items.Clear();
		m_selectedIndex = 0;
	}

	public void AddItem(UISideScrollListItem a_item)
	{
		m_items.Add(a_item);
	}

	/// <summary>
	/// Called once every item is added: fills the slots from the first item on and snaps to it.
	/// </summary>
	public void InitFillSlots()
	{
		throw new NotImplementedException("side scroll list slots and snapping (issue 6)");
	}

	public void Refresh()
	{
		throw new NotImplementedException("side scroll list slots and snapping (issue 6)");
	}

	/// <summary>
	/// Rotates the list so that a_index comes first: A,B,C,D with index 2 gives C,D,A,B.
	/// </summary>
	public List<T> SplitAndShiftList<T>(List<T> a_list, int a_index)
	{
		List<T> shifted = a_list.GetRange(a_index, a_list.Count - a_index);
		shifted.AddRange(a_list.GetRange(0, a_index));
		return shifted;
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carousel that snaps to one item at a time and reports the snapped item through OnSnap. The list
/// wraps round: the middle slot shows the selected item and the slots beside it its neighbours.
/// </summary>
public class UISideScrollList : MonoBehaviour
{
	public delegate void OnSnapHandler(int index, UISideScrollListItem item);

	public event OnSnapHandler OnSnap;

	// Left to right; an item is drawn as its model, else as its icon, with its highlight.
	[SerializeField] private Transform[] m_slots;
	[SerializeField] private Icon[] m_slotIcons;
	[SerializeField] private GameObject[] m_slotHighlights;

	// Takes the player's swipes: a swipe to the left brings the next item to the middle.
	[SerializeField] private UIButton m_swipeArea;
	[SerializeField] private float m_swipeDistance = 30f;

	private List<UISideScrollListItem> m_items = new List<UISideScrollListItem>();
	private int m_selectedIndex;
	private Vector3 m_pressPosition;

	private UISideScrollListItem[] m_slotItems = new UISideScrollListItem[0];
	private ActorModel[] m_slotModels = new ActorModel[0];

	public UISideScrollListItem SelectedItem
	{
		get { return m_selectedIndex < m_items.Count ? m_items[m_selectedIndex] : null; }
	}

	private void Awake()
	{
		if (m_swipeArea != null)
		{
			m_swipeArea.AddInputDelegate(OnSwipeInput);
		}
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
		Snap(0);
	}

	/// <summary>
	/// Redraws the slots from the items as they are now, without snapping.
	/// </summary>
	public void Refresh()
	{
		int count = m_slots != null ? m_slots.Length : 0;
		if (m_slotItems.Length != count)
		{
			m_slotItems = new UISideScrollListItem[count];
			m_slotModels = new ActorModel[count];
		}

		// Nearest slots first, so an item appears once when there are fewer items than slots.
		int middle = count / 2;
		List<UISideScrollListItem> shown = new List<UISideScrollListItem>();
		for (int step = 0; step < count; step++)
		{
			int offset = (step + 1) / 2 * (step % 2 == 1 ? 1 : -1);
			int slot = middle + offset;
			if (slot < 0 || slot >= count)
			{
				continue;
			}

			UISideScrollListItem item = null;
			if (m_items.Count > 0)
			{
				item = m_items[((m_selectedIndex + offset) % m_items.Count + m_items.Count) % m_items.Count];
				if (shown.Contains(item))
				{
					item = null;
				}
				shown.Add(item);
			}
			FillSlot(slot, item);
		}
	}

	private void SnapTo(int a_index)
	{
		if (m_items.Count > 0)
		{
			Snap((a_index % m_items.Count + m_items.Count) % m_items.Count);
		}
	}

	private void Snap(int a_index)
	{
		m_selectedIndex = a_index;
		Refresh();

		if (SelectedItem != null && OnSnap != null)
		{
			OnSnap(m_selectedIndex, SelectedItem);
		}
	}

	private void FillSlot(int a_slot, UISideScrollListItem a_item)
	{
		string modelName = a_item != null ? a_item.ModelName : null;

		if (m_slotItems[a_slot] != a_item || (m_slotModels[a_slot] == null) != (modelName == null))
		{
			if (m_slotModels[a_slot] != null)
			{
				Destroy(m_slotModels[a_slot].gameObject);
				m_slotModels[a_slot] = null;
			}

			if (modelName != null)
			{
				ActorModel model = Instantiate(AssetManager.GetAsset<ActorModel>(modelName)) as ActorModel;
				model.transform.parent = m_slots[a_slot];
				model.transform.localPosition = Vector3.zero;
				m_slotModels[a_slot] = model;
			}
			m_slotItems[a_slot] = a_item;
		}

		if (m_slotIcons != null && a_slot < m_slotIcons.Length && m_slotIcons[a_slot] != null)
		{
			m_slotIcons[a_slot].IconType = (a_item != null && modelName == null) ? a_item.Icon : null;
		}

		if (m_slotHighlights != null && a_slot < m_slotHighlights.Length && m_slotHighlights[a_slot] != null)
		{
			m_slotHighlights[a_slot].SetActive(a_item != null && a_item.Highlight);
		}
	}

	private void OnSwipeInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			m_pressPosition = ptr.devicePos;
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			float distance = ptr.devicePos.x - m_pressPosition.x;
			if (Mathf.Abs(distance) >= m_swipeDistance)
			{
				SnapTo(m_selectedIndex + (distance < 0 ? 1 : -1));
			}
		}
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

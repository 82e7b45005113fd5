// Stand-in for the EZ GUI plug-in, written from the game's callers: the base of the controls that
// are not sprites themselves (UIButton3D, UIScrollList), and the scroll list.
using System.Collections.Generic;
using UnityEngine;

public delegate void ItemSnappedDelegate(IUIListObject item);

public class ControlBase : MonoBehaviour, IUIObject
{
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	[SerializeField] protected bool m_controlIsEnabled = true;
	[SerializeField] protected bool m_isDraggable;
	protected GameObject m_dropTarget;
	protected EZValueChangedDelegate changeDelegate;
	protected EZInputDelegate inputDelegate;

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public bool IsDraggable
	{
		get { return m_isDraggable; }
		set { m_isDraggable = value; }
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate += del;
	}

	public void OnInput(POINTER_INFO ptr)
	{
		OnInput(ref ptr);
	}

	// A disabled control ignores input. The input delegates see every event; the event named by
	// whenToInvoke is a click, which calls the value-changed delegates and then methodToInvoke.
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!m_controlIsEnabled)
			return;
		if (inputDelegate != null)
			inputDelegate(ref ptr);
		if (ptr.evt == whenToInvoke)
		{
			if (changeDelegate != null)
				changeDelegate(this);
			if (scriptWithMethodToInvoke != null && methodToInvoke != "")
				scriptWithMethodToInvoke.SendMessage(methodToInvoke);
		}
	}

	// One step of a drag of this control; dropTarget is the object under it (null when none).
	// A control that is not draggable does not drag.
	public void DragDrop(EZDragDropEvent evt, GameObject dropTarget)
	{
		if (!m_isDraggable)
			return;
		m_dropTarget = dropTarget;
		OnEZDragDrop_Internal(new EZDragDropParams(evt, this));
	}

	// As the plug-in does, the event goes by SendMessage("OnEZDragDrop") to the drop target and to
	// the dragged control's own GameObject.
	public void OnEZDragDrop_Internal(EZDragDropParams parms)
	{
		if (m_dropTarget != null && m_dropTarget != gameObject)
			m_dropTarget.SendMessage("OnEZDragDrop", parms, SendMessageOptions.DontRequireReceiver);
		gameObject.SendMessage("OnEZDragDrop", parms, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIButton3D : ControlBase
{
	public AudioSource soundOnClick;
}

public class UIScrollList : ControlBase
{
	public float itemSpacing;

	protected List<IUIListObject> items = new List<IUIListObject>();
	protected IUIListObject snappedItem;
	protected ItemSnappedDelegate itemSnappedDelegate;

	public int Count
	{
		get { return items.Count; }
	}

	public IUIListObject SnappedItem
	{
		get { return snappedItem; }
	}

	public IUIListObject GetItem(int index)
	{
		return items[index];
	}

	// The GameObject must hold a list item component (IUIListObject), as in the plug-in.
	public void AddItem(GameObject itemGO)
	{
		IUIListObject item = itemGO.GetComponent(typeof(IUIListObject)) as IUIListObject;
		if (item == null)
		{
			Debug.LogWarning("GameObject \"" + itemGO.name + "\" has no list item component for scroll list \"" + name + "\".");
			return;
		}
		itemGO.transform.parent = transform;
		items.Add(item);
	}

	public void ClearList(bool destroy)
	{
		if (destroy)
		{
			foreach (IUIListObject item in items)
				Destroy(item.gameObject);
		}
		items.Clear();
		snappedItem = null;
	}

	public void RepositionItems()
	{
		for (int i = 0; i < items.Count; ++i)
			items[i].gameObject.transform.localPosition = new Vector3(i * itemSpacing, 0.0f, 0.0f);
	}

	// Scrolling ends at once on the item, which snaps and is passed to the snapped delegates.
	public void ScrollToItem(int index, float scrollTime)
	{
		if (index < 0 || index >= items.Count)
			return;
		snappedItem = items[index];
		if (itemSnappedDelegate != null)
			itemSnappedDelegate(snappedItem);
	}

	public void AddItemSnappedDelegate(ItemSnappedDelegate del)
	{
		itemSnappedDelegate += del;
	}
}

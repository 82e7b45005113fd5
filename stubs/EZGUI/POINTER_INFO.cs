// Stand-in for the EZ GUI plug-in, written from the game's callers: pointer info, the control
// interfaces and the drag-and-drop parameters.
using UnityEngine;

public delegate void PointerInfoDelegate(POINTER_INFO ptr);

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP,
		DRAG,
	}

	public int id;
	public INPUT_EVENT evt;
	public Vector3 devicePos;
	public IUIObject targetObj;
}

public interface IEZDragDrop
{
	GameObject gameObject { get; }
	bool IsDraggable { get; set; }
}

public interface IUIObject : IEZDragDrop
{
	void OnInput(POINTER_INFO ptr);
}

public interface IUIListObject : IUIObject
{
}

public interface IKeyFocusable
{
}

public struct EZDragDropParams
{
	public EZDragDropEvent evt;
	public IUIObject dragObj;

	public EZDragDropParams(EZDragDropEvent e, IUIObject obj)
	{
		evt = e;
		dragObj = obj;
	}
}

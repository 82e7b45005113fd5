/*
 * UI container that adds and removes child and subject GameObjects; the file also declares a
 * drag-drop callback type.
 */
using UnityEngine;

public delegate void EZDragDropDelegate(EZDragDropParams parms);

public interface IUIContainer : IEZDragDrop, IUIObject
{
	void AddChild(GameObject go);
	void RemoveChild( GameObject go );
    void AddSubject(GameObject go);
    void RemoveSubject(GameObject go);
}

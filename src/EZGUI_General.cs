using UnityEngine;

/// <summary>
/// Alignment options for list item positions.
/// </summary>
public enum ListAlignment
{
    Default = 0,             // Positions the object in its default position, as defined by the column/row settings
    Left_Top = 1,            // Positions the object on the left (column) or top (row)
    Center = 2,              // Positions the object in the center
    /// <summary>
    /// The values are numbered explicitly, so stored or serialized numbers keep their meaning if
    /// new entries are added.
    /// </summary>
    Right_Bottom = 3,        // Positions the object on the right (column) or bottom (row)
}

/// <summary>
/// Input callback receiving the pointer info.
/// </summary>
public delegate void EZInputDelegate(ref POINTER_INFO ptr);

/// <summary>
/// Generic value type changed callback.
/// </summary>
public delegate void EZValueChangedDelegate(IUIObject obj);


/// <summary>
/// Stages of a drag and drop operation.
/// </summary>
public enum EZDragDropEvent
{
    Begin,
    Update,
    DragEnter,
    DragExit,
    Cancelled,
    CancelDone,
    Dropped,
}

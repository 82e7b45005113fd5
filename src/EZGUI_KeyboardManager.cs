/*
 * Holds touch-screen keyboard settings and declares a commit callback that receives the focusable
 * control.
 */
using UnityEngine;

public struct KEYBOARD_INFO
{
    public TouchScreenKeyboardType type;

    public bool autoCorrect;
    public bool multiline;
    public bool secure;
    public bool alert;
    public bool hideInput;
    public int insert;
}

public delegate void EZKeyboardCommitDelegate(IKeyFocusable control);

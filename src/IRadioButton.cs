/*
 * Interface for a radio button with a read-write boolean value and name.
 */
using UnityEngine;

public interface IRadioButton {
    bool Value{
        get;
        set;
    }
    string name
    {
        get;
        set;
    }
}

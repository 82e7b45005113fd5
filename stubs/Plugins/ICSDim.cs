// Stands in for the ICSDim plug-in component (dims Android's on-screen soft keys); the game only adds it.
using UnityEngine;

public class ICSDim : MonoBehaviour
{
}

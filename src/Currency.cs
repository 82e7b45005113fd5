using UnityEngine;

/// <summary>
/// The panel that shows the player's currency.
/// </summary>
public class Currency : MonoBehaviour
{
}

/*
 * Holds the summons slot buttons assigned for this menu.
 */
using UnityEngine;

public class SummonsCollectionMenu : MonoBehaviour {
	[SerializeField]
	private UISummonsSlotButton[] slots;

	private void Start () {
		for(int i = 0; i < slots.Length; i++) {
		}
	}
}

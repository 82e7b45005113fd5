using UnityEngine;

/// <summary>
/// Description panel of a shop item: its name, description and icon.
/// </summary>
public class ShopItemDescription : MonoBehaviour
{
	[SerializeField] protected SpriteText m_name;
	[SerializeField] protected SpriteText m_description;
	[SerializeField] protected Icon m_icon;
}

/// <summary>
/// A health potion pickup.
/// </summary>
public class LootPotion : Loot
{
}

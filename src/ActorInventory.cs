/*
 * Holds the item instances equipped on an actor. AddItem creates an item from its ItemData and
 * equips it. RemoveItem unequips and destroys the first item with matching ItemData, and RemoveAll
 * does this for every item before emptying the list. PlayEffect forwards an effect name to every
 * held item.
 */
using UnityEngine;
using System.Collections.Generic;

using MelviNex.GameState.Entities;

public class ActorInventory : MonoBehaviour
{
	private List<Item> m_items = new List<Item>();

	public Actor Actor
	{
		get
		{
			return GetComponent<Actor>();
		}
	}

	public List<Item> Items
	{
		get
		{
			return m_items;
		}
	}

    #region Item Management
    public virtual void AddItem(ItemData a_itemData)
    {
        Item item = a_itemData.Instantiate();
        if (item)
        {
            if (m_items == null)
                m_items = new List<Item>();

            m_items.Add(item);

            item.OnEquip(Actor);
        }
    }

    public virtual void RemoveItem(ItemData a_itemData)
    {
        // Only the first item with this ItemData is removed; when nothing matches, the call does
        // nothing.
        int index = m_items.FindIndex(a => a.ItemData == a_itemData);
        if( index != -1 )
        {
            Item item = m_items[index];
            m_items.RemoveAt( index );

            item.OnUnequip( Actor );
            Destroy( item.gameObject );
        }
    }

    public void RemoveAll()
    {
        foreach( Item item in m_items )
        {
            if( item != null )
            {
                item.OnUnequip( Actor );
                // m_items is cleared after this loop.
                if( item.gameObject != null )
                {
                    Destroy( item.gameObject );
                }
            }
        }
        // Clearing after the loop avoids changing the list while foreach walks it, which would
        // throw.
        m_items.Clear();
    }
    #endregion
	
	public void PlayEffect(string a_effectName)
	{
		foreach (var item in m_items)
			item.PlayEffect(a_effectName);
	}
}

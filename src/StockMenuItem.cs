/*
 * Drives one slot of a stock grid. It renders either an ItemData or an ArtifactData into icon,
 * rarity, name, stat, value, level and modifier widgets, and wires the slot's buttons to
 * operations its container supplies. Assigning Item or Artifact runs each Set* overload for that
 * type, enables dragging when the value is non-null and cancels any pending Refresh. For items
 * that fail a restriction check, the modifier lines show red restriction text instead. The
 * restrict button swaps back to the normal view for m_restrictInfoTime seconds, after which a
 * scheduled Refresh reassigns the stored item. StockItem must be set before Item, because several
 * setters read its Container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AttributeType = MelviNex.DataEntities.AttributeType;
using ClassType = MelviNex.DataEntities.ClassType;
using FriendData = MelviNex.GameState.Entities.FriendData;
using IconType = MelviNex.DataEntities.IconType;
using ItemData = MelviNex.GameState.Entities.ItemData;
using ArtifactData = MelviNex.GameState.Entities.ArtifactData;
using PlayerProfile = MelviNex.GameState.Entities.PlayerProfile;
using WeaponData = MelviNex.GameState.Entities.WeaponData;
using ArmourData = MelviNex.GameState.Entities.ArmourData;
using CharacterData = MelviNex.GameState.Entities.CharacterData;
using GameState = MelviNex.GameState;
using Core;

public class StockMenuItem : MonoBehaviour
{
	#region Members
	
	/// <summary>
	/// Scene references are null-checked where they are used, except the glyphs that sit beside a
	/// stat or value text; those glyphs must be assigned whenever their text is.
	/// </summary>
	[SerializeField] private UIButton3D m_button             = null;
	[SerializeField] private UIButton m_restrictButton       = null;
	[SerializeField] private UIButton m_identifyButton       = null;
	[SerializeField] private UIButton m_moveButton           = null;
	[SerializeField] private UIButton m_dropButton           = null;
	[SerializeField] private StockItemDragDrop m_dragDrop    = null;
	[SerializeField] private SpriteRoot m_selectedGlyph      = null;
	[SerializeField] private SpriteRoot m_highlightedGlyph   = null;
	[SerializeField] private Icon m_icon                     = null;
	[SerializeField] private Icon m_rarityIcon               = null;
	[SerializeField] private SpriteText m_name               = null;
	[SerializeField] private SpriteText m_description        = null;
	[SerializeField] private SpriteRoot m_damageGlyph        = null;
	[SerializeField] private SpriteRoot m_armourGlyph        = null;
	[SerializeField] private SpriteRoot m_speedGlyph         = null;
	[SerializeField] private SpriteRoot m_goldGlyph          = null;
	[SerializeField] private SpriteRoot m_levelGlyph         = null;
	[SerializeField] private SpriteText m_stat1              = null;
	[SerializeField] private SpriteText m_stat2              = null;
	[SerializeField] private SpriteText m_value              = null;
	[SerializeField] private SpriteText m_level              = null;
	[SerializeField] private SpriteText[] m_modifiers        = null;
	[SerializeField] private GameObject[] m_hideWhenDragging = null;
	[SerializeField] private SpriteRoot m_itemTemplateIconGlyph = null;
	[SerializeField] private SpriteRoot m_itemTemplateDescGlyph = null;
	
	[SerializeField]   private Vector2 m_size               = Vector2.one;
	[SerializeField]   private Color   m_genericTextColor   = Color.black;
	[SerializeField]   private Color   m_valueColor         = Color.black;
	[SerializeField]   private Color   m_levelColor         = Color.white;
	[SerializeField]   private Color   m_invalidTextColor   = Color.red;
	/// <summary>
	/// Icon alpha used when Tint is set false; a true Tint restores full opacity.
	/// </summary>
	[SerializeField]   private float   m_tintAlpha          = 0.45f;
	/// <summary>
	/// Seconds the normal item view stays up after the restrict button is pressed, before Refresh
	/// puts the restriction lines back.
	/// </summary>
	[SerializeField]	private float   m_restrictInfoTime = 3.0f;
	
	private StockItem       m_stockItem;
	private ItemData  m_itemData    = null;
	private ArtifactData  m_artifactData  = null;
	/// <summary>
	/// True when EnumerateRestrictions yielded at least one entry for the current item;
	/// OnRestrictInfo uses it to decide whether there is a normal view to swap to.
	/// </summary>
	private bool            m_restricted  = false;
	
	#endregion
	
	#region Properties
	
	public StockItem StockItem { get { return m_stockItem; } set { m_stockItem = value; } }
	
	public UIButton3D UIButton
	{
		get { return m_button; }
	}
	
	public Vector2 Center
	{
		// The collider's z is dropped by the cast, so only the x/y offset within the slot is
		// reported.
		get { return (Vector2)m_button.GetComponent<BoxCollider>().center; }
	}
	
	public Vector2 Size
	{
		get { return m_size; }
	}

	public bool Selected
	{
	    set
	    {
	        if (m_selectedGlyph != null)
	        {
	            m_selectedGlyph.hideAtStart = false;
	            m_selectedGlyph.Hide(!value);
	        }
	    }
	}
	
	public bool Highlighted
	{
		set
		{
			if (m_highlightedGlyph != null)
			{
				m_highlightedGlyph.Hide(!value);
			}
		}
	}

	public bool Dragging
	{
		set
		{
            // Each object may carry a SpriteText, a SpriteRoot or both, and each component present
            // is hidden or shown.
            foreach (var gameObj in m_hideWhenDragging)
			{
                SpriteText text = gameObj.GetComponent<SpriteText>();
                if (text != null)
				{
					text.Hide(value);
                }

                SpriteRoot srcGlyph = gameObj.GetComponent<SpriteRoot>();
                if (srcGlyph != null)
				{
                    srcGlyph.Hide(value);
				}
			}

			// Ending a drag asks the container to redraw this slot, so the contents reflect any
			// transaction the drop applied.
			if (!value)
			{
				m_stockItem.Container.Refresh(m_stockItem);
			}
		}
	}
	
	public bool Tint
	{
		set
		{
			// With the default m_tintAlpha, Tint = false gives alpha 0.45 and Tint = true gives
			// 1.0; RGB is kept and only the alpha changes.
			float alpha = value ? 1.0f : m_tintAlpha;

			if (m_icon != null)
			{
				Color iconColor = m_icon.Sprite.Color;
				Color newColor = new Color(iconColor.r, iconColor.g, iconColor.b, alpha);
				// The colour is written only when it differs, avoiding a redundant sprite update.
				if (newColor != iconColor)
				{
					m_icon.Sprite.Color = newColor;
				}
			}

			if (m_rarityIcon != null)
			{
				Color iconColor = m_rarityIcon.Sprite.Color;
				Color newColor = new Color(iconColor.r, iconColor.g, iconColor.b, alpha);
				if (newColor != iconColor)
				{
					m_rarityIcon.Sprite.Color = newColor;
				}
			}
		}
	}
	
		public ItemData Item
	    {
	        get { return m_itemData; }
	
	        set
	        {
	            // The Set* calls take the new value, not m_itemData, so their order relative to
	            // the assignment below does not matter.
	            SetIcon(value);
	            SetRarityIcon(value);
	            SetName(value);
	            SetDescription(value);
	            SetStat1(value);
	            SetStat2(value);
	            SetValue(value);
	            SetLevel(value);
	            SetModifiers(value);
				SetOperations(value);
				SetItemTemplateGlyphs(value);
	
	            if (m_dragDrop != null)
	            {
	                m_dragDrop.UIControl.IsDraggable = value != null;
	            }
	
	            m_itemData = value;
	
	            // The restriction sequence is lazy and is evaluated twice, once by Count() and
	            // again inside SetRestrictions. Restriction text needs at least one modifier slot
	            // to show in.
	            IEnumerable<string> restrictions = EnumerateRestrictions(value);
	            m_restricted = restrictions.Count() > 0;
	            if (m_restricted && m_modifiers.Length > 0)
	            {
	                SetRestrictions(value);
	            }
	
                // This also cancels the Refresh that SetRestrictions has just scheduled, so
                // restriction lines stay on screen until the restrict button is pressed.
                CancelInvoke("Refresh");
	        }
	    }
	
	public ArtifactData Artifact
	{
	    get { return m_artifactData; }
	
	    set
	    {
	        SetIcon(value);
	        SetRarityIcon(value);
	        SetName(value);
	        SetDescription(value);
	        SetStat1(value);
	        SetStat2(value);
	        SetValue(value);
	        SetLevel(value);
	        SetModifiers(value);
	
	        if (m_dragDrop != null)
	        {
	            m_dragDrop.UIControl.IsDraggable = value != null;
	        }
	
	        m_artifactData = value;
	
			// Artifacts have no restriction handling; they only clear any pending Refresh left
			// from a previous item.
			CancelInvoke("Refresh");
	    }
	}

    /// <summary>
    /// Read through the service on every access, so values always reflect the current active
    /// character and profile.
    /// </summary>
    private static CharacterData CharacterData
    {
        get { return PlayerProfile.activeCharacter; }
    }

    private static PlayerProfile PlayerProfile
    {
        get { return Service.Data.GameState.Profile; }
    }
	
	#endregion

	#region Methods
	
	/// <summary>
	/// Each button is optional; only the ones assigned in the scene get a handler.
	/// </summary>
	private void Start()
	{
		if (this.UIButton != null)
		{
			this.UIButton.SetValueChangedDelegate(OnInput);
		}
		
		if (m_restrictButton != null)
		{
			m_restrictButton.SetValueChangedDelegate(OnRestrictInfo);
		}
		
		if (m_identifyButton != null)
		{
			m_identifyButton.SetValueChangedDelegate(OnIdentify);
		}

		if (m_moveButton != null)
		{
			m_moveButton.SetValueChangedDelegate(OnMove);
		}

		if (m_dropButton != null)
		{
			m_dropButton.SetValueChangedDelegate(OnDrop);
		}
	}

	/// <summary>
	/// Invoked by name through Invoke/CancelInvoke/IsInvoking, so renaming it breaks those string
	/// references. Reassigning the stored data redraws the slot through the full setter path,
	/// restriction lines included.
	/// </summary>
	private void Refresh()
	{
		if (m_itemData != null)
		{
			this.Item = m_itemData;
		}
		if (m_artifactData != null)
		{
			this.Artifact = m_artifactData;
		}
	}
	
	private void OnInput(IUIObject obj)
	{
		m_stockItem.Container.OnInput(this.StockItem);
	}
	
	/// <summary>
	/// Toggles between views. With no Refresh pending and a restricted item, it draws the normal
	/// view without restriction lines and schedules Refresh to restore them. If a Refresh is
	/// already pending, or the item has no restrictions, it redraws at once, which also cancels the
	/// pending call.
	/// </summary>
	private void OnRestrictInfo(IUIObject obj)
	{
		if ( !IsInvoking("Refresh") )
		{
			if ( m_restricted )
			{
				SetIcon(m_itemData);
				SetRarityIcon(m_itemData);
				SetName(m_itemData);
				SetDescription(m_itemData);
				SetStat1(m_itemData);
				SetStat2(m_itemData);
				SetValue(m_itemData);
				SetLevel(m_itemData);
				SetModifiers(m_itemData);
				SetOperations(m_itemData);
				SetItemTemplateGlyphs(m_itemData);
				
				Invoke("Refresh", m_restrictInfoTime);
			}
			else
			{
				Refresh();
			}
		}
		else
		{
			Refresh();
		}
	}

	/// <summary>
	/// A confirmation text on the operation routes through a yes/no dialogue; otherwise
	/// identification runs immediately.
	/// </summary>
	private void OnIdentify(IUIObject obj)
	{
		StockOperation? stockOp = GetStockOperation(StockOperationType.Identify);
		if (stockOp != null)
		{
			if (stockOp.Value.Confirmation != null)
			{
				TitleDialogueBox.Instance.ShowDialogueBox(stockOp.Value.Confirmation, OnConfirmIdentify, Service.GetLocalisedString("YES"), null, Service.GetLocalisedString("NO"), false);
			}
			else
			{
				OnConfirmIdentify();
			}
		}
	}

	/// <summary>
	/// The operation is looked up again rather than captured, so confirming after the slot changed
	/// uses whatever the container offers now, or nothing.
	/// </summary>
	private void OnConfirmIdentify()
	{
		StockOperation? stockOp = GetStockOperation(StockOperationType.Identify);
		if (stockOp != null)
		{
			stockOp.Value.Operation(m_stockItem);
		}
	}
	
	private void OnMove(IUIObject obj)
	{
		StockOperation? stockOp = GetStockOperation(StockOperationType.Move);
		if (stockOp != null)
		{
			stockOp.Value.Operation(m_stockItem);
		}
	}

	private void OnDrop(IUIObject obj)
	{
		StockOperation? stockOp = GetStockOperation(StockOperationType.Drop);
		if (stockOp != null)
		{
			stockOp.Value.Operation(m_stockItem);
		}
	}

	private void SetIcon(ItemData item)
	{
		if (m_icon != null)
		{		
			if (item != null)
			{
				m_icon.IconType = item.icon;
				m_icon.Sprite.Hide(false);
			    if (m_restrictButton != null)
				{
				    // Restricted means the active character cannot equip the item, or the slot is
				    // in a container the player doesn't own and the item is unaffordable. For
				    // example, an equippable item in a shop costing more than the player has is
				    // restricted.
				    bool restrict = !CharacterData.CanEquip(item) || 
                                    (!m_stockItem.Container.IsPlayerOwned && !PlayerProfile.CanAfford(item));
				    // The restrict button is always shown for an item, but it only responds when
				    // the item is restricted.
				    m_restrictButton.controlIsEnabled = restrict;
					m_restrictButton.Hide(false);
			    	// The full colour assignment resets alpha to 1, overriding any earlier Tint.
			    	m_icon.Sprite.Color = restrict ? new Color(1.0f, 0.0f, 0.0f, 1.0f) : new Color(1.0f, 1.0f, 1.0f, 1.0f);
			    }
			}
			else
			{
				m_icon.Sprite.Hide(true);
				if (m_restrictButton != null)
				{
					m_restrictButton.Hide(true);
				}
			}
		}
	}
	
	private void SetIcon(ArtifactData artifact)
	{
	    if (m_icon != null)
	    {
		if (artifact != null)
		{
			m_icon.IconType = artifact.type.entity.icon;
			m_icon.Sprite.Hide(false);	
		}
		else
		{
			m_icon.Sprite.Hide(true);
		}
	    }
	}

	private void SetRarityIcon(ItemData item)
	{
		if (m_rarityIcon != null)
		{
			if (item != null)
			{
				// Items built from a template always show the champion rarity icon, whatever their
				// own rarity.
				if (item.builtFromTemplate)
				{
					m_rarityIcon.IconType = Env.DataSet.Get<IconType>("rarity_champion");
					m_rarityIcon.Sprite.Hide(false);
				}
				else
				{
					m_rarityIcon.IconType = item.rarity.entity.icon;
					m_rarityIcon.Sprite.Hide(false);
				}
			}
			else
			{
				m_rarityIcon.Sprite.Hide(true);
			}
		}
	}
	
	private void SetRarityIcon(ArtifactData artifact)
	{
		if (m_rarityIcon != null)
		{
			if (artifact != null)
			{
				// Artifacts carry no rarity, so a fixed "rarity_none" icon stands in the rarity
				// slot.
				m_rarityIcon.IconType = Env.DataSet.Get<IconType>("rarity_none");
				m_rarityIcon.Sprite.Hide(false);
			}
			else
			{
				m_rarityIcon.Sprite.Hide(true);
			}
		}
	}

	private void SetName(ItemData item)
	{
		if (m_name != null)
		{
			if (item != null)
			{
				m_name.Text = item.name;
				// Unidentified items hide their real name and show the localised rarity name, a
				// space, then the localised item-type name.
				if (!item.isIdentified)
				{
					m_name.Text = Service.GetLocalisedString(item.rarity.entity.name) + " " + Service.GetLocalisedString(item.itemType.entity.name);
				}
				m_name.Hide(false);
			}
			else
			{
				m_name.Hide(true);
			}
		}
	}
	
	private void SetName(ArtifactData artifact)
	{
	    if (m_name != null)
	    {
		if (artifact != null)
		{
			m_name.Text = Service.GetLocalisedString(artifact.type.entity.name);
			m_name.Hide(false);
		}
		else
		{
			m_name.Hide(true);
		}
	    }
	}

	private void SetDescription(ItemData item)
	{
		// Item descriptions are never shown in this slot; only artifacts fill the description
		// text.
		if (m_description != null)
		{
				m_description.Hide(true);
		}
	}
	
	private void SetDescription(ArtifactData artifact)
	{
	    if (m_description != null)
		{
	    	if (artifact != null)
			{
				m_description.Text = Service.GetLocalisedString(artifact.type.entity.description);
				m_description.Hide(false);
	    	}
			else
			{
				m_description.Hide(true);
			}
		}
	}

	private void SetStat1(ItemData item)
	{
		if (m_stat1 != null)
		{
			WeaponData weaponData = null;
			ArmourData armourData = null;
			// Weapons show damage with the damage glyph, armour shows its armour value with the
			// armour glyph, and other items hide the stat and both glyphs.
			if (item != null && item is WeaponData)
			{
				weaponData = item as WeaponData;
				m_stat1.Text = weaponData.GetDamageForDisplay();
				m_damageGlyph.Hide(false);
				m_armourGlyph.Hide(true);
				m_stat1.Hide(false);
			}
			else if (item != null && item is ArmourData)
			{
				armourData = item as ArmourData;
				m_stat1.Text = armourData.GetArmourForDisplay();
				m_damageGlyph.Hide(true);
				m_armourGlyph.Hide(false);
				m_stat1.Hide(false);
			}
			else
			{
				m_damageGlyph.Hide(true);
				m_armourGlyph.Hide(true);
				m_stat1.Hide(true);
			}
		}
	}
	
	private void SetStat1(ArtifactData artifact)
	{
	    if (m_stat1 != null)
	    {
			m_damageGlyph.Hide(true);
			m_armourGlyph.Hide(true);
			m_stat1.Hide(true);
	    }
	}

	private void SetStat2(ItemData item)
	{
		if (m_stat2 != null)
		{
			WeaponData weaponData = null;
			// Only weapons have a second stat (speed); other items hide it.
			if (item != null && item is WeaponData)
			{
				weaponData = item as WeaponData;
				m_stat2.Text = weaponData.GetSpeedForDisplay();
				m_speedGlyph.Hide(false);
				m_stat2.Hide(false);
			}
			else
			{
				m_speedGlyph.Hide(true);
				m_stat2.Hide(true);
			}
		}
	}
	
	private void SetStat2(ArtifactData artifact)
	{
		if (m_stat2 != null)
		{
			m_speedGlyph.Hide(true);
			m_stat2.Hide(true);
		}
	}

	private void SetValue(ItemData item)
	{
		if (m_value != null)
		{
			// Items with no gold value hide the price and gold glyph entirely.
			if (item != null && item.goldValue != null)
			{
				// Slots in player-owned containers show what the store would pay; other containers
				// show the item's own gold value. "N0" adds group separators with no decimals,
				// e.g. 12500 becomes "12,500" in an English culture.
				int? sellValue = m_stockItem.Container.IsPlayerOwned ? Service.Data.StoreService.GetSellValue(item) : item.goldValue.Value;
				m_value.Text = sellValue.Value.ToString("N0");
				m_goldGlyph.Hide(false);
				m_value.Hide(false);
			}
			else
			{
				m_goldGlyph.Hide(true);
				m_value.Hide(true);
			}

			// The price is drawn in the invalid colour when the player is buying and cannot afford
			// it; a null item also takes this colour but its text is hidden.
			Color newColor = item != null && (m_stockItem.Container.IsPlayerOwned || PlayerProfile.CanAfford(item)) ? m_valueColor : m_invalidTextColor;
			if (m_value.Color != newColor)
			{
				m_value.Color = newColor;
			}
		}
	}
	
	private void SetValue(ArtifactData artifact)
	{
	    if (m_value != null)
	    {
			m_goldGlyph.Hide(true);
			m_value.Hide(true);
	    }
	}

	private void SetLevel(ItemData item)
	{
		if (m_level != null)
		{
			if (item != null)
			{
				m_level.Text = item.itemType.entity.level.ToString();
				m_levelGlyph.Hide(false);
				m_level.Hide(false);
			}
			else
			{
				m_levelGlyph.Hide(true);
				m_level.Hide(true);
			}

			// The level turns the invalid colour when the character is below the item's level. For
			// example, a level 5 character viewing a level 7 item sees "7" in that colour.
			Color newColor = item != null && CharacterData.level >= item.itemType.entity.level ? m_levelColor : m_invalidTextColor;
			if (m_level.Color != newColor)
			{
				m_level.Color = newColor;
			}
		}
	}
	
	private void SetLevel(ArtifactData artifact)
	{
	    if (m_level != null)
	    {
			m_levelGlyph.Hide(true);
			m_level.Hide(true);
	    }
	}

	private void SetModifiers(ItemData item)
	{
		if (item != null)
		{
			for (int i = 0; i < m_modifiers.Length; ++i)
			{
				if (m_modifiers[i] != null)
				{
					// Slot i shows attribute i only for identified items. With three slots and two
					// attributes, the third slot reads " - ", and an unidentified item shows " - "
					// in every slot.
					if (item.attributes != null && i < item.attributes.Count && item.isIdentified)
					{
						AttributeType attribute = item.attributes[i];
						m_modifiers[i].Text = Service.GetLocalisedString(attribute.description);
					}
					else
					{
						m_modifiers[i].Text = " - ";
					}

					// Colour is reset each time because SetRestrictions may have left these texts
					// in the invalid colour.
					m_modifiers[i].Color = m_genericTextColor;
					m_modifiers[i].Hide(false);
				}
			}
		}
		else
		{
			foreach (SpriteText modifier in m_modifiers)
			{
				if (modifier != null)
				{
					modifier.Hide(true);
				}
			}
		}
	}
	
	private void SetModifiers(ArtifactData artifact)
	{
	    foreach (SpriteText modifier in m_modifiers)
		{
			if (modifier != null)
			{
			    modifier.Hide(true);
			}
		}
	}

	private void SetRestrictions(ItemData item)
	{
		if (item != null)
		{
			int i = 0;

			foreach (var restriction in EnumerateRestrictions(item))
		    {
                // Restrictions beyond the number of slots are dropped, but i still advances past
                // them.
                SpriteText modifier = i < m_modifiers.Length ? m_modifiers[i] : null;
                if (modifier != null)
				{
					modifier.Text = restriction;
				    modifier.Color = m_invalidTextColor;
				    modifier.Hide(false);
				}
                i++;
			}

			// Slots after the last restriction are hidden. For example, with three slots and two
			// restrictions, slots 0 and 1 show red text and slot 2 is hidden.
			for (int j = i; j < m_modifiers.Length; ++j)
			{
                if (m_modifiers[j] != null)
				{
                    m_modifiers[j].Hide(true);
				}
			}
		}
		else
		{
			foreach (SpriteText modifier in m_modifiers)
			{
				if (modifier != null)
				{
					modifier.Hide(true);
				}
			}
		}

        Invoke("Refresh", m_restrictInfoTime);
	}
	
	/// <summary>
	/// Yields up to three localised strings in a fixed order: unidentified, then level too high,
	/// then class unable to use the item's category. Nothing is yielded for a null item.
	/// </summary>
	private IEnumerable<string> EnumerateRestrictions(ItemData item)
	{
	    if (item != null)
	    {
			if (!item.isIdentified)
			{
				yield return Service.GetLocalisedString("ITEM_RESTRICTION_UNIDENTIFIED");
			}
	
	        if (item.itemType.entity.level > CharacterData.level)
		    {
				yield return Service.GetLocalisedString("ITEM_RESTRICTION_LEVEL");
	        }
	
	    	// The class check passes when any entry in the class's item list has the same item
	    	// category as the item's type.
	    	if (CharacterData.characterClass.entity.items.Find(i => i.itemCategory == item.itemType.entity.itemCategory) == null)
		    {
		        yield return Service.GetLocalisedString("ITEM_RESTRICTION_CLASS");
	    	}
	    }
	}
	
	private void SetOperations(ItemData item)
	{
		if (m_identifyButton != null)
		{
			// Each operation button is shown only when the container offers that operation for
			// this slot, and takes its label from the operation.
			StockOperation? stockOp = GetStockOperation(StockOperationType.Identify);
			if (stockOp != null)
			{
				m_identifyButton.Text = stockOp.Value.Label;
			}
			m_identifyButton.Hide(stockOp == null);
		}

		if (m_moveButton != null)
		{
			StockOperation? stockOp = GetStockOperation(StockOperationType.Move);
			if (stockOp != null)
			{
				m_moveButton.Text = stockOp.Value.Label;
			}
			m_moveButton.Hide(stockOp == null);
		}

		if (m_dropButton != null)
		{
			StockOperation? stockOp = GetStockOperation(StockOperationType.Drop);
			if (stockOp != null)
			{
				m_dropButton.Text = stockOp.Value.Label;
			}
			m_dropButton.Hide(stockOp == null);
		}
	}
	
	private void SetItemTemplateGlyphs(ItemData itemData)
	{
		if (m_itemTemplateIconGlyph != null)
		{
			m_itemTemplateIconGlyph.Hide(itemData == null || !itemData.builtFromTemplate);
		}
		if (m_itemTemplateDescGlyph != null)
		{
			m_itemTemplateDescGlyph.Hide(itemData == null || !itemData.builtFromTemplate);
		}		
	}

	private StockOperation? GetStockOperation(StockOperationType opType)
	{
		// Invalid or empty slots yield no operation, which hides the operation buttons and makes
		// their handlers do nothing.
		return m_stockItem.IsValid && !m_stockItem.IsEmpty ? m_stockItem.Container.GetStockOperation(opType, m_stockItem) : null;
	}
	
	#endregion
}

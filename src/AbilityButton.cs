/*
 * A menu button for one ability in one tier of the ability menu. CreateTierButton parents it under
 * the tier, places it by index, may add a tassle and the tier's level label, stores the tier, menu
 * and ability, then calls Refresh. Refresh and OnSelection show or hide the insets depending on
 * whether the active character owns the ability and whether the menu allows unlocking it. Presses
 * go through OnInput to the menu's Select. CreateTierButton must run first, because the menu and
 * ability stay null until then.
 */
using UnityEngine;

public class AbilityButton : MonoBehaviour
{
    // Short access to client data
    public MelviNex.DataEntities.ClassType.Ability Ability { get { return m_ability; } }
    public AbilityTier Tier { get { return m_tier; } }
    public AudioSource ClickSound { set { m_control.soundOnClick = value; } }
    
    // Editor variables
    [SerializeField]
    UIButton m_control;
    [SerializeField]
    Icon m_icon;
    [SerializeField]
    SpriteRoot m_highlightedGlyph;
    [SerializeField]
    SpriteRoot m_aquiredInset;
    [SerializeField]
    SpriteRoot m_inset;
    [SerializeField]
    SpriteText m_tierLevelText;
    [SerializeField]
    SpriteRoot[] m_tasslePrefabs;
    [SerializeField]
    Transform m_tasslePosition;
    
    // Reference to the menu
    AbilityMenu m_menu = null;
    AbilityMenu Menu { get { return m_menu; } }
    UIButton UIButton { get { return m_control; } }

    public bool TintWhenLowLevel
    {
        set
        {
            // Does nothing before CreateTierButton has stored a tier.
            if (m_tier != null)
            {
                // True fades the icon to 0.25 alpha and false makes it fully opaque. The color is
                // only written when it changes.
                Color tint = new Color(1f,1f,1f, value ? 0.25f : 1f);
                if (m_icon != null && tint != m_icon.Sprite.Color)
                {
                    m_icon.Sprite.Color = tint;
                }
            }
        }
    }

    // The ability tier we are attached to
    AbilityTier m_tier = null;
    
    // The client ability data associated with this menu button
    MelviNex.DataEntities.ClassType.Ability m_ability = null;
    
    void Awake()
    {
        // Registered at wake, but OnInput needs the menu that CreateTierButton sets.
        UIButton.SetInputDelegate(OnInput);
    }
    
    public void CreateTierButton(AbilityTier a_tier, int a_index, MelviNex.DataEntities.ClassType.Ability a_ability)
    {
        // Tie this to its parent.
        UIPanelManager.SetLayerRecursively(this.gameObject, a_tier.gameObject.layer);
        transform.parent = a_tier.transform;
        // The buttons step down from a top offset. For example, with a spacing of 10, indices 0 to
        // 3 give y values of 15, 5, -5 and -15, which centres four buttons on the tier.
        transform.localPosition = new Vector3(0, (a_tier.Menu.ButtonSpacing*1.5f) - (a_tier.Menu.ButtonSpacing * a_index), 0.0f);
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
        
        // A tassle is only created for indices that have a matching prefab. It is rotated 90
        // degrees about z and parented to the tassle anchor.
        if (a_index < m_tasslePrefabs.Length)
        {
            // Create the tassle
            SpriteRoot tassle = GameObject.Instantiate(m_tasslePrefabs[a_index], m_tasslePosition.position, Quaternion.Euler(0.0f, 0.0f, 90.0f)) as SpriteRoot;
            tassle.transform.parent = m_tasslePosition;
        }
        
        // Only the first button in a tier shows the tier's required level.
        if (a_index == 0)
        {
            // Set the text
            m_tierLevelText.Text = a_tier.Tier.requiredLevel.ToString();
        }
        else
        {
            m_tierLevelText.Hide(true);
        }
        
        // Store the parameters
        m_tier = a_tier;
        m_menu = a_tier.Menu;
        m_ability = a_ability;
        
        // Initial state 
        Refresh();
        
        // Iconography
        m_icon.IconType = (MelviNex.DataEntities.Icons.AbilityIconType)m_ability.icon;
    }
    
    public void Refresh()
    {
        // Update the visuals.
        m_aquiredInset.Hide(!Core.Service.Data.GameState.Profile.activeCharacter.HasAbility(m_ability.abilityType));
        // The inset shows when the menu allows unlocking this button or the ability is already
        // owned.
        m_inset.Hide(!(Menu.CanUnlock(this) || Core.Service.Data.GameState.Profile.activeCharacter.HasAbility(m_ability.abilityType)));
        // Abilities the character does not own are faded.
        TintWhenLowLevel = !Core.Service.Data.GameState.Profile.activeCharacter.HasAbility(m_ability.abilityType);
    }
    
    public void DestroyButton()
    {

    }

    void OnInput(ref POINTER_INFO ptr)
    {
        // Only presses are handled; other pointer events are ignored.
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.PRESS:
                Menu.Select(this);
                break;
        }
    }
    
    /// <summary>
    /// tf shows or hides the highlight glyph. The insets are re-evaluated as in Refresh, but the
    /// icon tint is left alone.
    /// </summary>
    public void OnSelection(bool tf)
    {
        // Show the selection decal
        m_highlightedGlyph.Hide(!tf);
        
        // Swap colors as necessary.
        m_aquiredInset.Hide(!Core.Service.Data.GameState.Profile.activeCharacter.HasAbility(m_ability.abilityType));
        m_inset.Hide(!(Menu.CanUnlock(this) || Core.Service.Data.GameState.Profile.activeCharacter.HasAbility(m_ability.abilityType)));
        
    }

}

/*
 * Visual for one page tab of a stock menu. Clicks are forwarded to the page's container, and
 * selection, highlight, lock state, name and icon are set from outside through write-only
 * properties. Selected and Highlighted each remember their last value, so the two properties can
 * share one glyph in the scene without either one hiding the other's state.
 */
using UnityEngine;
using IconType = MelviNex.DataEntities.IconType;

public class StockMenuPage : MonoBehaviour
{
	#region Members
	
	[SerializeField] private ControlBase m_button    = null;
	[SerializeField] private SpriteRoot m_selectedGlyph    = null;
	[SerializeField] private SpriteRoot m_highlightedGlyph = null;
	[SerializeField] private SpriteText m_name       = null;
	[SerializeField] private SpriteRoot m_lockedGlyph = null;
	[SerializeField] private Icon m_icon             = null;
	[SerializeField] private SpriteBase m_backgroundPrefab = null;
	
	[SerializeField] private Vector2    m_size       = Vector2.one;
	[SerializeField] private Color      m_selectedTintColor    = Color.white;
	[SerializeField] private Color      m_highlightedTintColor = Color.white;
	
	private StockPage       m_stockPage;
	
	/// <summary>
	/// Kept so the other state's setter can tell whether a shared glyph must stay visible.
	/// </summary>
	private bool m_selected = false;
    private bool m_highlighted = false;
	
	#endregion
	
	#region Properties
	
	public StockPage StockPage { get { return m_stockPage; } set { m_stockPage = value; } }
	
	public ControlBase UIButton
	{
		get { return m_button; }
	}
	
	public Vector2 Size
	{
		get { return m_size; }
	}
	
	public bool Disabled
	{
		set
		{
			m_button.controlIsEnabled = !value;
		}
	}
	
	public bool Selected
	{
	    set
	    {
	        m_selected = value;
	        if (m_selectedGlyph != null)
            {
                m_selectedGlyph.hideAtStart = false;
                if (value)
                {
                    m_selectedGlyph.Hide(false);
                    m_selectedGlyph.Color = m_selectedTintColor;
                }
                else
                {
                    // Deselecting hides the glyph unless the same sprite is also the highlight
                    // glyph and the tab is still highlighted; in that case it stays visible with
                    // the highlight tint.
                    m_selectedGlyph.Hide(m_highlightedGlyph != m_selectedGlyph || !m_highlighted);
                    m_selectedGlyph.Color = m_highlightedTintColor;
                }
            }
	    }
	}
	
	public bool Highlighted
	{
		set
		{
            m_highlighted = value;
            if (m_highlightedGlyph != null)
			{
                m_highlightedGlyph.hideAtStart = false;
                if (value)
                {
                    m_highlightedGlyph.Hide(false);
                    m_highlightedGlyph.Color = m_highlightedTintColor;
                }
                else
                {
                    // The mirror of Selected. Unhighlighting a shared glyph on a selected tab
                    // leaves it visible in the selected tint.
                    m_highlightedGlyph.Hide(m_selectedGlyph != m_highlightedGlyph || !m_selected);
                    m_highlightedGlyph.Color = m_selectedTintColor;
                }
			}
		}
	}
	
	public string Name
	{
	    set
	    {
	        if (m_name != null)
	        {
	            m_name.Text = value;
	        }
	    }
	}
	
	public bool Unlocked
	{
	    set
	    {
	        if (m_lockedGlyph != null)
	        {
	            m_lockedGlyph.Hide(value);
	        }
	    }
	}
	
	public IconType Icon
	{
	    set
	    {
	        if (m_icon != null)
	        {
	            m_icon.IconType = value;
	        }
	    }
	}
	
	#endregion
	
	#region Methods
	
	private void Start()
	{
		if (this.UIButton != null)
		{
			this.UIButton.SetValueChangedDelegate(OnInput);
		}

		if (m_backgroundPrefab != null)
		{
			// The background is parented at this tab's local origin, so it moves with the tab.
			SpriteBase background = GameObject.Instantiate(m_backgroundPrefab) as SpriteBase;
			background.transform.parent = transform;
			background.transform.localPosition = Vector3.zero;
		}
	}
	
	private void OnInput(IUIObject obj)
	{
		m_stockPage.Container.OnInput(this.StockPage);
	}
	
	#endregion
}

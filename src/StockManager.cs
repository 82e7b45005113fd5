/*
 * Coordinates stock menus: it creates their stock, tracks the selected page per menu and the
 * selected item, and carries out moves between containers. On the first Update after enabling, it
 * creates stock in every child StockMenu and selects the configured menu. ApplyTransaction runs
 * every removal before any addition in one StockTransaction, applies it, then moves the page and
 * item selection to where the item landed and refreshes both containers.
 */
using System.Collections.Generic;
using UnityEngine;


public class StockManager : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_containerObjects = null;

	[SerializeField]
	private GameObject m_selectedMenuObject;

	[SerializeField]
	private StockDescription m_description;

	private GameObject m_variableContainerObject;
	private StockItemSelection m_selection;
	private bool m_firstUpdate = false;
	
	private Dictionary<IStockMenu, StockPageSelection> m_pageSelectionByMenu = new Dictionary<IStockMenu, StockPageSelection>();
	
	/// <summary>
	/// Keeps one selected page per menu: the previous page of the same menu is deselected before
	/// the new one is marked.
	/// </summary>
	public StockPageSelection PageSelection
	{
		set
		{
			StockPageSelection pageSelection;
			if( m_pageSelectionByMenu.TryGetValue( value.Menu, out pageSelection ) )
			{
				SetPageSelected( pageSelection, false );
			}
			else
			{
				m_pageSelectionByMenu.Add( value.Menu, value );
			}

			m_pageSelectionByMenu[value.Menu] = value;
			SetPageSelected( value, true );
		}
	}
	
	public StockItemSelection ItemSelection
	{
		get { return m_selection; }
		set
		{
			// Deselects the old item before storing the new one; the description follows every
			// change, including invalid selections.
			if( m_selection.IsValid )
			{
				SetItemSelected( m_selection, false );
			}

			m_selection = value;

			if( m_selection.IsValid )
			{
				SetItemSelected( m_selection, true );
			}
			
			if( m_description != null )
			{
				m_description.Selection = value;
			}
		}
	}
	
	public GameObject VariableContainer
	{
		get { return m_variableContainerObject; }
		// Pushes the current selection to the description again whenever the variable container
		// changes.
		set
		{
			m_variableContainerObject = value;
			if( m_description != null )
			{
				m_description.Selection = m_selection;
			}
		}
	}
	
	private void OnEnable()
	{
		m_firstUpdate = true;
		VariableContainer = null;
	}
	
	private void OnDisable()
	{
		ItemSelection = new StockItemSelection();
	}
	
	private void Update()
	{
		// Stock is created here, on the first frame after enabling, not in OnEnable.
		if( m_firstUpdate )
		{
			m_firstUpdate = false;

			StockMenu selectedMenu = null;
			foreach( var stockMenu in GetComponentsInChildren<StockMenu>() )
			{
				stockMenu.CreateStock();
				if( stockMenu.gameObject == m_selectedMenuObject )
				{
					selectedMenu = stockMenu;
				}
			}
			
			ItemSelection = new StockItemSelection() { Menu = selectedMenu };
		}
	}
	
	/// <summary>
	/// Yields every IStockContainer component on the configured objects and then on the variable
	/// container, skipping the container passed in.
	/// </summary>
	public virtual IEnumerable<IStockContainer> EnumerateOtherStockContainers( IStockContainer a_container )
	{
		foreach( var obj in m_containerObjects )
		{
			foreach( var component in obj.GetComponents<Component>() )
			{
				IStockContainer container = component as IStockContainer;
				if( container != null && container != a_container )
				{
					yield return container;
				}
			}
		}

		if( VariableContainer != null )
		{
			foreach( var component in VariableContainer.GetComponents<Component>() )
			{
				IStockContainer container = component as IStockContainer;
				if( container != null && container != a_container )
				{
					yield return container;
				}
			}
		}
	}

	/// <summary>
	/// For example, moving item X from slot A onto item Y in slot B of the same stash page:
	/// moveFrom and swapStock are both true. X leaves A and Y leaves B, then X is added at B and Y
	/// at A, and one Apply commits them all. When a_to is invalid, only the removal happens.
	/// </summary>
	public void ApplyTransaction( StockItem a_from, StockItem a_to )
	{
		if( !a_from.Container.CanGiveStockTo( a_from, a_to ) )
		{
			return;
		}
		
		if( a_to.IsValid && !a_to.Container.CanTakeStockFrom( a_from, a_to ) )
		{
			return;
		}
		
		//@Note: Add and Remove from/to transaction commit
		StockTransaction transaction = new StockTransaction();
		// Removals come before additions, so a target slot is already free in the staged data when
		// TakeStockFrom runs.
		bool moveFrom = a_from.Container.CanMoveStockTo( a_from, a_to ) && ( !a_to.IsValid || a_to.Container.CanMoveStockFrom( a_from, a_to ) );
		bool swapStock = moveFrom && !a_from.IsEmpty && a_to.IsValid && !a_to.IsEmpty && a_from.Container.CanSwapStockTo( a_from, a_to ) && a_to.Container.CanSwapStockFrom( a_from, a_to );

		if( moveFrom )
		{
			a_from.Container.GiveStockTo( a_from, a_to, transaction ); //Delete from 'from'

			if( swapStock )
			{
				a_to.Container.GiveStockTo( a_to, a_from, transaction ); //Delete from 'to'
			}
		}
		
		StockItem addedStockItem = StockItem.Empty;
		if( a_to.IsValid )
		{
			addedStockItem = a_to.Container.TakeStockFrom( a_from, a_to, transaction );
			
			if( swapStock )
			{
				a_from.Container.TakeStockFrom( a_to, a_from, transaction ); //Add to 'from'
			}
		}
		
		transaction.Apply();
		
		// When nothing was added, menu is null and the item selection below becomes invalid, so
		// nothing is selected.
		IStockMenu menu = addedStockItem.Container as IStockMenu;
		if( menu != null )
		{
			StockPageSelection pageSelection;

			//Refresh the page this item was added to if not viewing it.
			if( m_pageSelectionByMenu.TryGetValue( menu, out pageSelection ) )
			{
				if( pageSelection.PageIndex != addedStockItem.PageIndex )
				{
					//Known issue: when moved within container to the page that wasn't opened yet, the added icon may be offset.
					addedStockItem.Container.Refresh( new StockPage()
					{
						Container = addedStockItem.Container,
						PageIndex = addedStockItem.PageIndex
					} );
				}
			}
			
			PageSelection = new StockPageSelection()
			{
				Menu = menu,
				PageIndex = addedStockItem.PageIndex
			};
		}

		ItemSelection = new StockItemSelection()
		{
			Menu = menu,
			PageIndex = addedStockItem.PageIndex,
			ItemIndex = addedStockItem.ItemIndex
		};

		a_from.Container.Refresh();
		if( a_to.IsValid )
		{
			a_to.Container.Refresh();
		}
	}

	private void SetPageSelected( StockPageSelection a_pageSelection, bool a_selected )
	{
		StockMenuPage menuPage = a_pageSelection.Menu.GetMenuPage( a_pageSelection.PageIndex );
		
		if( menuPage != null )
		{
			menuPage.Selected = a_selected;
		}
	}
	
	private void SetItemSelected( StockItemSelection a_itemSelection, bool a_selected )
	{
		// Looks the item up by its slot index only.
		StockMenuItem menuItem = a_itemSelection.Menu.GetMenuItem( a_itemSelection.ItemIndex );
		
		if( menuItem != null )
		{
			menuItem.Selected = a_selected;
		}
	}
}

/*
 * Shows one detail copy of the selected stock slot. Awake instantiates a StockMenuItem as a child
 * and resets its transform; the Selection setter then points it at the selected menu slot and has
 * that menu fill it, or clears it when nothing is selected.
 */
using UnityEngine;

public class StockDescription : MonoBehaviour
{
	[SerializeField]
	private StockMenuItem m_itemPrefab;

	private StockMenuItem m_item;

	public StockItemSelection Selection
	{
		set
		{
			// Needs Awake to have run, since it writes to the instantiated item.
			if( value.IsValid )
			{
				m_item.StockItem = new StockItem()
				{
					Container = value.Menu as IStockContainer,
					PageIndex = value.PageIndex,
					ItemIndex = value.ItemIndex
				};
				value.Menu.UpdateMenuItem( m_item );
			}
			else
			{
				m_item.StockItem = StockItem.Empty;
				m_item.Item = null;
			}
		}
	}

	private void Awake()
	{
		m_item = Instantiate( m_itemPrefab ) as StockMenuItem;
		UIPanelManager.SetLayerRecursively( m_item.gameObject, gameObject.layer );
		m_item.transform.parent = transform;
		m_item.transform.localPosition = Vector3.zero;
		m_item.transform.localRotation = Quaternion.identity;
		m_item.transform.localScale = Vector3.one;
	}

	private void OnEnable()
	{
		m_item.Item = null;
	}
}

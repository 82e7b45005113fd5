/*
 * Keeps a fixed pool of FloatingText instances under this object and hands them out through the
 * static Instance. Awake builds the whole pool inactive. Create takes a text from the free list,
 * activates and configures it, and records it as in use. Destroy hides a text and returns it to
 * the free list. GetDirection gives a launch direction that alternates sides separately for enemy
 * and player categories.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FloatingTextManager : MonoBehaviour 
{
	/// <summary>
	/// Number of texts built in Awake; the pool never grows, so once every text is in use, Create
	/// reuses an active one.
	/// </summary>
	[SerializeField] private int m_poolSize = 20;
	[SerializeField] private FloatingText.Configuration[] m_floatingTextConfig;
	[SerializeField] private FloatingText m_floatingTextPrefab;
	
	[SerializeField] private float m_testInterval;

	private static FloatingTextManager m_instance;
	public static FloatingTextManager Instance
	{
		get { return m_instance; }
	}

	private List<FloatingText> m_used;
	private List<FloatingText> m_freeList;

	private CategoryState m_enemyCategoryState = new CategoryState();
	private CategoryState m_playerCategoryState = new CategoryState();

	void Awake()
	{
		m_instance = this;

		m_used = new List<FloatingText>(m_poolSize);
		m_freeList = new List<FloatingText>(m_poolSize);
		
		for (int i = 0; i < m_poolSize; ++i)
		{
			FloatingText freeText = Instantiate(m_floatingTextPrefab) as FloatingText;
			freeText.gameObject.SetActiveRecursively(false);
			freeText.transform.parent = transform;
			m_freeList.Add(freeText);
		}
	}

	void OnDestroy()
	{
		m_instance = null;
	}

	void Start() 
	{
	}

	public FloatingText Create(FloatingText.Category a_category, Vector3 a_worldPosition)
	{
		FloatingText text = null;
		if (m_freeList.Count > 0)
		{
			text = m_freeList[m_freeList.Count - 1];
			m_freeList.RemoveAt(m_freeList.Count - 1);
		}
		// With no free text, the oldest in-use text is taken back: Create appends to m_used, so
		// index 0 is the one created longest ago.
		if (text == null)
		{
			text = m_used[0];
			m_used.RemoveAt(0);
		}

		text.gameObject.SetActiveRecursively(true);
		text.Reset();
		text.WorldPosition = a_worldPosition;
		// The configuration array is indexed by the category's integer value, so it needs one
		// entry per category, in enum order.
		text.Config = m_floatingTextConfig[(int)a_category];
		
		m_used.Add(text);

		return text;
	}

	public void Destroy(FloatingText a_floatingText)
	{
		a_floatingText.gameObject.SetActiveRecursively(false);
		m_used.Remove(a_floatingText);
		m_freeList.Add(a_floatingText);
	}

	public Vector3 GetDirection(FloatingText.Category a_category)
	{
		CategoryState state = m_enemyCategoryState;
		// Categories from PlayerDamage onward in enum order share the player state; earlier
		// categories share the enemy state.
		if (a_category >= FloatingText.Category.PlayerDamage) 
		{
			state = m_playerCategoryState;
		}

		// An angle of 30–150° gives sin between 0.5 and 1 and cos between about 0.87 and -0.87, so
		// x always has magnitude at least 0.5; for example, 90° gives (LastSign, 0, 0). Flipping
		// LastSign makes successive calls in one group alternate left and right.
		float angle = Random.Range(30.0f, 150.0f) * Mathf.Deg2Rad;

		float x = Mathf.Sin(angle) * state.LastSign;
		float y = Mathf.Cos(angle);
		float z = 0.0f;

		state.LastSign *= -1.0f;

		return new Vector3(x, y, z);
	}

	IEnumerator Test()
	{
		while (true)
		{
			yield return new WaitForSeconds(m_testInterval);

			if (m_testInterval > 0 && Player.Instance != null)
			{
				FloatingText text = Create(FloatingText.Category.PlayerGold, Player.Instance.transform.position + Vector3.up * Player.Instance.Targetable.height * 0.75f);
				text.Text = "999";
			}
		}
	}

	private class CategoryState
	{
		public float LastSign;

		public CategoryState()
		{
			LastSign = 1.0f;
		}
	}
}

/*
 * Keeps one Pool per prefab under a singleton manager. Awake registers the Pool children already
 * present, and the indexer creates, parents and caches a new pool the first time a prefab is asked
 * for.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    private static PoolManager m_instance;
    private Dictionary<Object, Pool> m_poolsByPrefab = new Dictionary<Object, Pool>();

    public static PoolManager   Instance
    {
        get { return m_instance; }
    }

    public Pool this[Object a_prefab]
    {
        get
        {
            Pool pool;
            if(m_poolsByPrefab.TryGetValue(a_prefab, out pool) == false)
            {
                GameObject go = new GameObject("Pool (" + a_prefab.name + ")");
                pool = go.AddComponent<Pool>();
                pool.Prefab = a_prefab;

                TransformUtility.SetParent(pool, transform);

                m_poolsByPrefab.Add(a_prefab, pool);
            }

            return pool;
        }
    }

    void    Awake()
    {
        m_instance = this;

        Pool[] pools = transform.GetComponentsInChildren<Pool>();
        foreach(Pool pool in pools)
        {
            // Dictionary.Add throws if two child pools share a prefab.
            m_poolsByPrefab.Add(pool.Prefab, pool);
        }
    }

    void    OnDestroy()
    {
        m_instance = null;
    }
}

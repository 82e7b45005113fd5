/*
 * Remembers an instance's prefab so Free returns it to that prefab's pool, and skips this when no
 * manager or prefab exists.
 */
using UnityEngine;

public class PoolItem : MonoBehaviour
{
    Object m_prefab;

    public Object   Prefab
    {
        get { return m_prefab; }
        set { m_prefab = value; }
    }

    public void     Free()
    {
        if(PoolManager.Instance != null && m_prefab != null)
        {
            PoolManager.Instance[m_prefab].Free(gameObject);
        }
    }
}

/*
 * Recycles instances of one prefab. Idle instances are kept as inactive children of the pool
 * object, and Get takes the first child or instantiates a fresh clone when none is left. Free
 * reparents an instance back under the pool and deactivates it. The stored prefab may be a
 * GameObject or a component, so both paths convert between the returned object and its GameObject.
 * Fresh clones get a PoolItem that records the prefab, so PoolManager can route them back here.
 */
using UnityEngine;

public class Pool : MonoBehaviour
{
    [SerializeField]
    Object m_prefab;

    public Object   Prefab
    {
        get { return m_prefab; }
        set { m_prefab = value; }
    }

	/// <summary>
	/// Resolves the prefab's GameObject transform whether the prefab is a GameObject or a
	/// component; its local position, rotation and scale are copied onto instances placed under a
	/// parent.
	/// </summary>
	private Transform PrefabTransform
	{
		get
		{
			GameObject go = m_prefab as GameObject;
			if(go == null)
				go = (m_prefab as Component).gameObject;
			return go.transform;
		}
	}

    public Object   Get()
    {
        return Get(null,  Vector3.zero, Quaternion.identity);
    }

    public Object   Get(Vector3 a_position, Quaternion a_rotation)
    {
        return Get(null, a_position, a_rotation);
    }

    public Object   Get(Transform a_parent)
    {
        return Get(a_parent, a_parent.position, a_parent.rotation);
    }

    private Object  Get(Transform a_parent, Vector3 a_position, Quaternion a_rotation)
    {
        // A child count of zero means no idle instance is waiting, so a new one is instantiated at
        // the requested pose.
        if(transform.childCount == 0)
        {
            Object clone = Instantiate(m_prefab, a_position, a_rotation);

            GameObject go = clone as GameObject;
            if(go == null)
                go = (clone as Component).gameObject;

            go.transform.parent = a_parent;
			if(a_parent != null)
			{
				Transform prefabTransform = PrefabTransform;
				go.transform.localPosition = prefabTransform.localPosition;
				go.transform.localRotation = prefabTransform.localRotation;
				go.transform.localScale = prefabTransform.localScale;
			}

            if (go.GetComponentInChildren<TrailRenderer>() == false)	// TrailRender doesn't properly work with Pool.OnReuseObject
            {
                PoolItem pi = go.AddComponent<PoolItem>();
                pi.Prefab = m_prefab;
            }

            return clone;
        }
        else
        {
            Transform t = transform.GetChild(0);
            t.parent = a_parent;
			if(a_parent != null)
			{
				Transform prefabTransform = PrefabTransform;
				t.localPosition = prefabTransform.localPosition;
				t.localRotation = prefabTransform.localRotation;
				t.localScale = prefabTransform.localScale;
			}
			else
			{
    	        // Without a parent, the requested world pose is applied and the scale is reset to
    	        // one, so scale from an earlier use does not carry over.
    	        t.position = a_position;
        	    t.rotation = a_rotation;
				t.localScale = Vector3.one;
			}
			
            t.gameObject.SetActiveRecursively(true);    

            PoolItem item = t.GetComponent<PoolItem>();

            OnReuseObject(item.gameObject);

            // Prefab is a GameObject
            GameObject prefabGo = item.Prefab as GameObject;
            if(prefabGo != null)
            {
                return t.gameObject;
            }
            else
            {
                // For a component prefab, the caller gets the component of the same type from the
                // reused object, matching what Instantiate returns for a component.
                return t.GetComponent(item.Prefab.GetType());
            }
        }
    }

    public void     Free(Object a_obj)
    {
        GameObject go = a_obj as GameObject;
        if(go == null)
            go = (a_obj as Component).gameObject;

        PoolItem item = go.GetComponent<PoolItem>();

        TransformUtility.SetParent(item, transform);

        item.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Walks the hierarchy depth first so that leftover particles from a previous use are cleared
    /// before the object shows again; a particle system is restarted after clearing.
    /// </summary>
    private void    OnReuseObject(GameObject a_obj)
    {
        // Clear any particles recursively
        foreach(Transform t in a_obj.transform)
        {
            OnReuseObject(t.gameObject);
        }

        // Clear particleEmitter
        ParticleEmitter pe = a_obj.GetComponent<ParticleEmitter>();
        if(pe != null)
        {
            pe.ClearParticles();
        }

        // Clear particleSystem
        ParticleSystem ps = a_obj.GetComponent<ParticleSystem>();
        if(ps != null)
        {
            ps.Stop();
            ps.Clear();
            ps.Play();
        }
    }
}

// Stand-in for the Unity engine (written from the game's callers): Component and Behaviour.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject?.transform; } }
		public override string name { get { return m_gameObject != null ? m_gameObject.name : base.name; } set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }

		internal override void DestroyNow()
		{
			if (this is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			DestroyComponent();
		}

		internal void DestroyComponent()
		{
			if (m_destroyed)
				return;
			if (this is MonoBehaviour mb)
			{
				mb.Disable();
				mb.CallDestroy();
			}
			m_destroyed = true;
			if (!(this is Transform))
				Engine.RemoveRef(m_gameObject?.m_components, this);
		}

		// Instantiate: engine state kept outside the copied fields (animation states, materials).
		internal virtual void CopyEngineState(Component source)
		{
		}

		// Engine-driven components (Animation, AudioSource, NavMeshAgent) advance here once per frame.
		internal virtual void EngineUpdate(float dt)
		{
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				if (this is MonoBehaviour mb && m_gameObject != null && m_gameObject.m_inScene && m_gameObject.activeInHierarchy && !Engine.s_deferAwake)
				{
					if (value)
						mb.Wake();
					else
						mb.Disable();
				}
			}
		}
	}
}

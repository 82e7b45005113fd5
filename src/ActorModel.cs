/*
 * Drives an actor's visual model. Awake registers the anim set's clips with a legacy Animation
 * component, and PlayAnim and QueueAnim then play them by alias, so Awake must run first. Setting
 * Active to false freezes the speeds of playing clips, and setting it to true restores them. Start
 * picks one random object per accessory slot and keeps only that one active. The model also
 * resolves attach nodes by name and forwards animation events to the actor's current state. It can
 * build a ragdoll by copying colliders, rigidbodies and joints from a template hierarchy,
 * recording what it added so RemoveRagdoll can remove it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

using MelviNex.DataEntities;

public class ActorModel : MonoBehaviour, IEffectSource, IAttachable
{
	public enum AnimMode
	{
		Default,
		Restart
	}

	/// <summary>
	/// Name and speed of a clip state that was enabled when CacheAnimationStates ran.
	/// </summary>
	private class CachedAnimationState
	{
		public string Name;
		public float Speed;
	}

	[Serializable]
	public class AttachNode
	{
		public string name;
		public Transform transform;
		public bool isAccessoryNode;
	}
	
	[Serializable]
	public class Accessory
	{
		public string type;
		public GameObject[] objs;
		/// <summary>
		/// The object chosen from objs in Start; it is not serialized, so it is picked again on
		/// each run.
		/// </summary>
		[NonSerialized]
		public GameObject obj;
	}

	[SerializeField]
	private Transform m_ragdollTemplatePrefab;
	[SerializeField]
    private Transform m_pixelLightPrefab;

	public EffectSet effects;
	public ActorStateSet states;
	public AnimSet anims;

	public AttachNode[] attachNodes;

    public Accessory[] m_accessories;

	// Private fields
	private Actor m_actor;
	private Animation m_animation;
	private EffectSource m_effectSource;
	private ActorModel m_prefab;
	/// <summary>
	/// Components that SwitchToRagdoll added; components already on the model are never pushed, so
	/// RemoveRagdoll leaves them in place.
	/// </summary>
	private Stack<Component> m_ragdollComponents;
	/// <summary>
	/// Non-null only between CacheAnimationStates and RestoreAnimationStates.
	/// </summary>
	private CachedAnimationState[] m_animStates;

	// Properties
	public ActorModel Prefab
	{
		set
		{
			m_prefab = value;
		}
		get
		{
			return m_prefab;
		}
	}

	public EffectSource EffectSource
	{
		get
		{
			return m_effectSource;
		}
	}

	public float EffectPitchMin
	{
		get
		{
			return effects.pitchMin;
		}
	}
	
	public float EffectPitchMax
	{
		get
		{
			return effects.pitchMax;
		}
	}

	/// <summary>
	/// Setting false pauses by zeroing clip speeds, and setting true puts them back and reapplies
	/// the accessory choice; there is no getter.
	/// </summary>
	public bool Active
	{
		set
		{
			if (value)
			{
				RestoreAnimationStates();
                UpdateAccessories();
			}
			else
			{
				CacheAnimationStates();
			}
		}
	}

	public float radius = 1.5f;
	public float height = 2.0f;
	public float rotationFilter = 10.0f;

	// IAttachable
	public Actor Actor
	{
		set
		{
			m_actor = value;
		}
		
		get
		{
			return m_actor;
		}
	}

	public Transform LightProbeAnchor
	{
		get
		{
			return transform.FindChild("ProbeAnchor");
		}
	}

	// IAttachable
	public bool Visible
	{
		set
		{
			var renderers = GetComponentsInChildren<Renderer>();
			foreach (var renderer in renderers)
			{
				// Only mesh and skinned mesh renderers are toggled; any other renderer type keeps
				// its current state.
				if (renderer is MeshRenderer || renderer is SkinnedMeshRenderer)
					renderer.enabled = value;
			}
		}
	}

	public bool CanRagdoll
	{
		get
		{
			// Always false, so SwitchToRagdoll(Ability.Impulse) currently does nothing.
			return false;
		}
	}

	public void StopAnim()
	{
		m_animation.Stop();
	}

	public AnimationState PlayAnim(string animAlias, float blendTime, AnimMode mode, float speed, int variant)
	{
		var anim = anims.FindAnimForAlias(animAlias);
		if (anim != null)
		{
			var state = m_animation[anim.AnimClip.name];
			// Read before Play or CrossFade, since those enable the state; Restart rewinds only
			// when the clip was already playing.
			var wasEnabled = state != null && state.enabled;

			// A zero blend switches immediately, and any other value crossfades over blendTime
			// seconds.
			if (blendTime == 0.0f)
				m_animation.Play(anim.AnimClip.name);
			else
				m_animation.CrossFade(anim.AnimClip.name, blendTime);
			
			state = m_animation[anim.AnimClip.name];
			// Effective speed is the clip's own speed times the caller's, e.g. 1.5 times 2 gives
			// 3.
			state.speed = anim.Speed * speed;

			switch (mode)
			{
				case AnimMode.Restart:
					if (wasEnabled)
						m_animation.Rewind();
					break;
			}

			return state;
		}
		
		// An unknown alias leaves playback untouched.
		return null;
	}

	public AnimationState PlayAnim(string animAlias, float blendTime, AnimMode mode, float speed)
	{
		return PlayAnim(animAlias, blendTime, mode, speed, -1);
	}
		
	public AnimationState PlayAnim(string animAlias, float blendTime, AnimMode mode)
	{
		return PlayAnim(animAlias, blendTime, mode, 1.0f, -1);
	}

	public AnimationState PlayAnim(string animAlias, float blendTime)
	{
		return PlayAnim(animAlias, blendTime, AnimMode.Default, 1.0f, -1);
	}

	public AnimationState PlayAnim(string animAlias)
	{
		return PlayAnim(animAlias, 0.0f, AnimMode.Default, 1.0f, -1);
	}
	
	public AnimationState QueueAnim(string animAlias, float blendTime, AnimMode mode, float speed)
	{
		var anim = anims.FindAnimForAlias(animAlias);
		if (anim != null)
		{
			var clipName = anim.AnimClip.name;

			AnimationState state;
			if (blendTime == 0.0f)
				state = m_animation.PlayQueued(clipName);
			else
				state = m_animation.CrossFadeQueued(clipName, blendTime);

			// Speed is set on the state that the queue call returns, using the same clip times
			// caller product as PlayAnim.
			state.speed = anim.Speed * speed;
			
			return state;
		}
		
		return null;
	}
	
	public AnimationState QueueAnim(string animAlias, float blendTime)
	{
		return QueueAnim(animAlias, blendTime, AnimMode.Default, 1.0f);
	}
	
	public AnimationState QueueAnim(string animAlias)
	{
		return QueueAnim(animAlias, 0.0f);
	}

	public void SetTargetRotation(Quaternion rotation)
	{
	}

	public void SnapRotation(Quaternion rotation)
	{
		transform.rotation = rotation;
	}

	public Transform FindAttachNode(string attachNodeName)
	{
		foreach (var node in attachNodes)
		{
			if (node.name == attachNodeName)
			{
				return node.transform;
			}
		}

		Debug.LogWarning("Unable to find attach node: " + attachNodeName + " on model: " + name);
		// Falls back to the model's own transform after a warning, so a missing node name still
		// yields a usable transform.
		return transform;
	}

	protected void TriggerAnimationEvent(AnimationEvent animationEvent)
	{
		// Only events from a clip at full weight are forwarded, so during a crossfade, e.g. at
		// weight 0.6, the event is dropped.
		if (animationEvent.animationState.weight == 1.0f && Actor.CurrentState != null)
		{
			Actor.CurrentState.HandleAnimationEvent(animationEvent.stringParameter);
		}
	}
	
	protected void PlayEffect(string effectName)
	{
		Actor.PlayEffect(effectName);
	}
	
	protected void PlayWeaponEffect(string effectName)
	{
		Actor.Inventory.PlayEffect (effectName);
	}

	public void CacheAnimationStates()
	{
        if (m_animation != null)
        {
            var clips = anims.Clips;
            var states = new Dictionary<string, CachedAnimationState>(clips.Count());
            foreach (var clip in clips)
            {
                var state = m_animation[clip.name];
                // Only enabled states are cached, and a repeated name keeps its first entry; speed
                // 0 freezes the clip without resetting its time.
                if (state != null && state.enabled && !states.ContainsKey(state.name))
                {
                    states.Add(state.name, new CachedAnimationState {
                        Name = state.name, Speed = state.speed
                    });
                    state.speed = 0.0f;
                }
            }
            // For example, three clips with one playing at 1.2 give a single entry, and that
            // clip's speed becomes 0.
            m_animStates = states.Values.ToArray();
        }
	}

	public void RestoreAnimationStates()
	{
		if (m_animStates != null)
		{
			for (var i = 0; i < m_animStates.Length; ++i)
			{
				var state = m_animation[m_animStates[i].Name];
				if (state != null)
					state.speed = m_animStates[i].Speed;
			}
			// Cleared so that a later Restore call without a new cache does nothing.
			m_animStates = null;
		}
	}

	#region MonoBehaviour

	void Awake ()
	{
		m_animation = gameObject.GetComponent<Animation>();
		if (m_animation == null)
			m_animation = gameObject.AddComponent<Animation>();
		// The Animation component stops animating while its renderers are not visible.
		m_animation.cullingType = AnimationCullingType.BasedOnRenderers;
		
		if (anims)
		{
			anims.Init();
			
			foreach (var clip in anims.Clips)
				m_animation.AddClip(clip, clip.name);
		}
		
		if (effects)
		{
			effects.Init();
			// Without an effect set, EffectSource stays null.
			m_effectSource = new EffectSource(this);
		}
	}

	void Start ()
	{
		if (!anims)
		{
			Debug.LogError("Actor model \"" + name + "\" requires an animset");
		}

        // pick an accessory
        foreach( var accessory in m_accessories )
        {
            // The integer upper bound is exclusive, so three objects give index 0, 1 or 2.
            int which = UnityEngine.Random.Range(0, accessory.objs.Length);
            accessory.obj = accessory.objs[which];
        }
        UpdateAccessories();
	}

	public void DoDestroy()
	{
		// Removes the added physics components and shows the blob shadow again, undoing the hide
		// in SwitchToRagdoll.
		RemoveRagdoll();

		var shadow = GetComponentInChildren<BlobShadow>();
		if (shadow)
			shadow.Hide = false;
	}

    void UpdateAccessories()
    {
        foreach (var accessory in m_accessories)
            foreach( var obj in accessory.objs )
                if (obj != null)
                    obj.SetActiveRecursively( obj == accessory.obj );
    }
    
    void OnDrawGizmosSelected()
    {

    }
    #endregion
	
	#region Ragdolling
	public void SwitchToRagdoll(Ability.Impulse a_impulse)
	{
		if (CanRagdoll)
		{
			// The ragdoll is built before animation stops, and physics animation is turned off so
			// it does not drive the new bodies.
			SwitchToRagdoll(transform, m_ragdollTemplatePrefab);
			
			m_animation.Stop();
			m_animation.animatePhysics = false;
			
			// For example, direction (0,0,1) with strength 10 gives (0,0,10), applied to the first
			// Rigidbody that GetComponentInChildren finds.
			Vector3 force = a_impulse.Direction * a_impulse.Strength;
			var rootRigidbody = GetComponentInChildren<Rigidbody>();
			rootRigidbody.AddForce(force, ForceMode.Impulse);

			var shadow = GetComponentInChildren<BlobShadow>();
			if (shadow != null)
				shadow.Hide = true;
		}
	}

	/// <summary>
	/// Matches each template child to a direct model child of the same name, copies its collider,
	/// rigidbody and joint, then recurses into that pair; a template child with no match is skipped
	/// along with its subtree.
	/// </summary>
	private void SwitchToRagdoll(Transform a_model, Transform a_template)
	{
		if (m_ragdollComponents == null)
		{
			m_ragdollComponents = new Stack<Component>();
		}
		
		foreach (Transform templateChild in a_template)
		{
			Transform modelChild = a_model.Cast<Transform>().FirstOrDefault(t => t.name == templateChild.name);
			if (modelChild != null)
			{
				if (templateChild.collider != null)
				{
					var modelCollider = modelChild.gameObject.GetComponent<Collider>();
					// An existing collider is reused and its settings are overwritten, but it is
					// not pushed, so it outlives RemoveRagdoll.
					if (!modelCollider)
					{
						// Adding the template collider's own type lets the type checks below match
						// it.
						modelCollider = modelChild.gameObject.AddComponent(templateChild.collider.GetType()) as Collider;
						m_ragdollComponents.Push(modelCollider);
					}
					
					modelCollider.material = templateChild.collider.material;
					
					if (modelCollider is BoxCollider)
					{
						var modelBox = modelCollider as BoxCollider;
						var templateBox = templateChild.collider as BoxCollider;
						modelBox.center = templateBox.center;
						modelBox.extents = templateBox.extents;
						modelBox.size = templateBox.size;
					}
					else if (modelCollider is CapsuleCollider)
					{
						var modelCapsule = modelCollider as CapsuleCollider;
						var templateCapsule = templateChild.collider as CapsuleCollider;
						modelCapsule.center = templateCapsule.center;
						modelCapsule.direction = templateCapsule.direction;
						modelCapsule.height = templateCapsule.height;
						modelCapsule.radius = templateCapsule.radius;
					}
					else if (modelCollider is SphereCollider)
					{
						var modelSphere = modelCollider as SphereCollider;
						var templateSphere = templateChild.collider as SphereCollider;
						modelSphere.center = templateSphere.center;
						modelSphere.radius = templateSphere.radius;
					}
					else
					{
						// Other collider types throw here, which leaves any components added so
						// far on the stack.
						throw new NotSupportedException();
					}
				}
				
				if (templateChild.rigidbody != null)
				{
					var modelRigidbody = modelChild.gameObject.GetComponent<Rigidbody>();
					if (!modelRigidbody)
					{
						modelRigidbody = modelChild.gameObject.AddComponent<Rigidbody>();
						m_ragdollComponents.Push(modelRigidbody);
					}
					
					var templateRigidbody = templateChild.rigidbody;
					modelRigidbody.mass = templateRigidbody.mass;
					modelRigidbody.drag = templateRigidbody.drag;
					modelRigidbody.angularDrag = templateRigidbody.angularDrag;
					modelRigidbody.useGravity = templateRigidbody.useGravity;
					modelRigidbody.isKinematic = templateRigidbody.isKinematic;
					modelRigidbody.interpolation = templateRigidbody.interpolation;
					modelRigidbody.collisionDetectionMode = templateRigidbody.collisionDetectionMode;
					modelRigidbody.constraints = templateRigidbody.constraints;
				}
				
				if (templateChild.GetComponent<CharacterJoint>())
				{
					var modelJoint = modelChild.gameObject.GetComponent<CharacterJoint>();
					if (!modelJoint)
					{
						modelJoint = modelChild.gameObject.AddComponent<CharacterJoint>();
						m_ragdollComponents.Push(modelJoint);
					}
					
					var templateJoint = templateChild.GetComponent<CharacterJoint>();
					modelJoint.highTwistLimit = templateJoint.highTwistLimit;
					modelJoint.lowTwistLimit = templateJoint.lowTwistLimit;
					modelJoint.rotationDrive = templateJoint.rotationDrive;
					modelJoint.swing1Limit = templateJoint.swing1Limit;
					modelJoint.swing2Limit = templateJoint.swing2Limit;
					modelJoint.swingAxis = templateJoint.swingAxis;
					modelJoint.targetAngularVelocity = templateJoint.targetAngularVelocity;
					modelJoint.targetRotation = templateJoint.targetRotation;
					
					modelJoint.anchor = templateJoint.anchor;
					modelJoint.axis = templateJoint.axis;
					modelJoint.breakForce = templateJoint.breakForce;
					modelJoint.breakTorque = templateJoint.breakTorque;
					
					// Walks up from the current model node to the first node whose name matches
					// the template's connected body; when none matches, connectedBody is left
					// unchanged.
					var modelConnectedNode = FindAssociatedNodeAscending(a_model, templateJoint.connectedBody.transform);
					if (modelConnectedNode != null)
					{
						modelJoint.connectedBody = modelConnectedNode.rigidbody;
					}
				}
				
				// Recursing after the copy means ancestors are set up first, so the connected
				// ancestor already has its rigidbody.
				SwitchToRagdoll(modelChild, templateChild);
			}
		}
	}

	private void RemoveRagdoll()
	{
		if (m_ragdollComponents != null)
		{
			while (m_ragdollComponents.Count > 0)
			{
				// Popping undoes the adds in reverse order, so a node's joint is destroyed before
				// the rigidbody added ahead of it.
				DestroyImmediate(m_ragdollComponents.Pop(), true);
			}
			m_ragdollComponents.Clear();
		}
		// Physics animation is turned back on even when no ragdoll was built.
		m_animation.animatePhysics = true;
	}
	
	Transform FindAssociatedNodeAscending(Transform a_model, Transform a_template)
	{
		// Compares names only, checking the node itself before its parents, and returns null once
		// past the root.
		if (a_model.name == a_template.name)
		{
			return a_model;
		}
		if (a_model.parent != null)
		{
			return FindAssociatedNodeAscending(a_model.parent, a_template);
		}
		return null;
	}
	#endregion
}

using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Decoy : MonoBehaviour
{
	[SerializeField] private string m_modelSkin;
	[SerializeField] private string m_idleAnimation = "decoy_idle";
	[SerializeField] private Transform m_activatedEffectPrefab;
	[SerializeField] private Transform m_loopEffectPrefab;
	[SerializeField] private Transform m_deactivatedEffectPrefab;
	
	private Actor m_actor;
	private ActorModel m_model;
	
	private ActorFloatingText m_actorFloatingText;
	/// <summary>
	/// Item models built from the actor's inventory, kept so the skin can be applied to them and so
	/// Expire can destroy them.
	/// </summary>
	private List<ItemModel> m_itemModels = new List<ItemModel>();
	
	/// <summary>
	/// Instance of the looping effect, kept so Expire can destroy it.
	/// </summary>
	private Transform m_loopEffect;
	
	public Actor Actor
	{
		get
		{
			return m_actor;
		}
	}
	
	public ActorModel Model
	{
		get
		{
			return m_model;
		}
	}

	public EffectSet EffectSet
	{
		get { return m_model ? m_model.effects: null; }
	}
	
	private void Update()
	{
		// The helper is assigned in Create.
		m_actorFloatingText.Update();
	}
	
	public static void Create(Actor a_actor, Decoy a_decoyPrefab, float a_duration, float a_healthRatio)
	{
		var clonePool = PoolManager.Instance[a_decoyPrefab];
		var decoy = clonePool.Get(a_actor.transform.position, a_actor.transform.rotation) as Decoy;
		decoy.m_actor = a_actor;

		// Expire cancels this pending call, so a decoy that dies early does not expire a second
		// time from the timer.
		decoy.Invoke("Expire", a_duration);

		//	Setup targetable
		Targetable targetable = decoy.gameObject.GetComponent<Targetable>();
		if (targetable == null)
			targetable = decoy.gameObject.AddComponent<Targetable>();
		targetable.radius = a_actor.Targetable.radius;
		targetable.height = a_actor.Targetable.height;
		targetable.aimOffset = a_actor.Targetable.aimOffset;
		targetable.team = a_actor.Targetable.team;

		//	Setup destroyable
		Destroyable destroyable = decoy.gameObject.GetComponent<Destroyable>();
		if (destroyable == null)
			destroyable = decoy.gameObject.AddComponent<Destroyable>();
		// The decoy's health is the actor's maximum scaled by the ratio: a maximum of 200 with a
		// ratio of 0.25 gives 50, and health starts full at 50.
		destroyable.maxHealth.BaseValue = (float)a_actor.Destroyable.maxHealth * a_healthRatio;
		destroyable.health = (float)destroyable.maxHealth;
		destroyable.destroyDelay = -1;
		// The Destroyable may already exist on a reused pooled object, which is why Expire removes
		// these handlers; otherwise each reuse would add another copy.
		destroyable.OnTakeDamage += decoy.OnTakeDamage;
		destroyable.OnHeal += decoy.OnHeal;
		destroyable.OnDie += decoy.OnDie;
		
		// The actor's model prefab is instantiated under the decoy's transform, so it appears
		// where the decoy was placed.
		decoy.m_model = TransformUtility.Instantiate(a_actor.Model.Prefab, decoy.gameObject.transform);
		
		foreach (var item in a_actor.Inventory.Items)
		{
			var type = item.ItemType;
			if(type != null)
			{
				// create priamry model.
				if(!string.IsNullOrEmpty(type.model))
				{
					// The primary model takes the first slot entry and the secondary model the
					// second, so an item with a secondary model needs at least two slot entries.
					var model = Item.CreateModel(decoy.m_model, type.model, (MelviNex.DataEntities.ItemSlotType)item.ItemData.slots[0]);
					if(model != null)
					{
						decoy.m_itemModels.Add(model);
					}
				}
				
				if(!string.IsNullOrEmpty(type.secondaryModel))
				{
					var model = Item.CreateModel(decoy.m_model, type.secondaryModel, (MelviNex.DataEntities.ItemSlotType)item.ItemData.slots[1]);
					if(model != null)
					{
						decoy.m_itemModels.Add(model);
					}
				}
			}
		}
		
		// The skin is applied only after all item models exist, so they are skinned as well. If
		// the asset is not found, the models keep their default look.
		var modelSkin = AssetManager.GetAsset<ActorSkin>(decoy.m_modelSkin);
		if(modelSkin != null)
		{
			modelSkin.ApplySkin(decoy.m_model);
			
			foreach(var model in decoy.m_itemModels)
			{
				modelSkin.ApplySkin(model, decoy.m_model);
			}
		}
		
		decoy.m_model.PlayAnim(decoy.m_idleAnimation);

		// A pooled object reused from earlier keeps its helper, so a new one is created only when
		// none exists yet.
		decoy.m_actorFloatingText = decoy.m_actorFloatingText ?? new ActorFloatingText();
		decoy.m_actorFloatingText.Decoy = decoy;

		var encounters = EncounterManager.Instance.Encounters;
		foreach(var encounter in encounters)
		{
			// Only encounters that are already targeting the actor get the decoy as an extra
			// target.
			if(encounter.PotentialTargets.Contains(a_actor.Targetable))
			{
				encounter.AddPotentialTarget(targetable);
			}
		}
		
		//	Create effects
		if(decoy.m_activatedEffectPrefab != null)
		{
            PoolManager.Instance[decoy.m_activatedEffectPrefab].Get(decoy.transform.position, decoy.transform.rotation);
		}

		if(decoy.m_loopEffectPrefab != null)
		{
			// The activated effect runs on its own, but the loop effect is kept so it can be
			// destroyed.
			decoy.m_loopEffect = PoolManager.Instance[decoy.m_loopEffectPrefab].Get(decoy.transform.position, decoy.transform.rotation) as Transform;
		}
	}

	public void PlayEffect(string effectName)
	{
		if(EffectSet)
		{
			EffectSet.SendEvent(effectName, Model.EffectSource, 1f);
		}
	}

	public void StopAllEffects()
	{
		if(EffectSet)
		{
			EffectSet.StopAll(Model.EffectSource);
		}
	}

	private void CleanEffects()
	{
		StopAllEffects();

		// This frees every pooled item parented under the decoy, such as effects attached to it.
		var effects = gameObject.GetComponentsInChildren<PoolItem>();
		foreach(var item in effects)
		{
			item.Free();
		}
	}

	private void Expire()
	{
		// An inactive object has already been torn down, so a repeated call does nothing.
		if(!gameObject.active)
		{
			return;
		}
		
		CancelInvoke("Expire");
		
		if(m_actor != null && m_actor.OnActorDecoyExpired != null)
		{
			m_actor.OnActorDecoyExpired(m_actor, GetComponent<Targetable>());
		}
		
		CleanEffects();
		
		//	Create deactivated effect
		if(m_deactivatedEffectPrefab != null)
		{
            PoolManager.Instance[m_deactivatedEffectPrefab].Get(transform.position, transform.rotation);
		}
		
		//	Destroy looping effect
		if(m_loopEffect != null)
		{
			ObjectUtils.Destroy(m_loopEffect.gameObject);
			m_loopEffect = null;
		}
		
		foreach(var model in m_itemModels)
		{
			ObjectUtils.Destroy(model.gameObject);
		}
		
		m_itemModels.Clear();
		
		//	Destroy model
		if(m_model != null)
		{
			ObjectUtils.Destroy(m_model.gameObject);
			m_model = null;
		}
		
		//	Turn off destroyable listeners
		Destroyable destroyable = GetComponent<Destroyable>();
		destroyable.OnTakeDamage -= OnTakeDamage;
		destroyable.OnHeal -= OnHeal;
		destroyable.OnDie -= OnDie;
		
		ObjectUtils.Destroy(gameObject);
	}
	
	private void OnTakeDamage(Destroyable target, Targetable attacker, float amount, bool isCriticalHit, bool isTicking)
	{
		m_actorFloatingText.OnTakeDamage(attacker, amount, isCriticalHit);
	}
	
	private void OnHeal(float amount)
	{
		m_actorFloatingText.OnHeal(amount);
	}
	
	private void OnDie(Destroyable source)
	{
		// Death runs the same teardown as the timer does.
		Expire();
	}
}

using System.Collections.Generic;
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

/// <summary>
/// An equipped item, made by ItemData.Instantiate. Equipping shows its models on the actor's
/// model nodes of its slots and applies its attribute modifiers; unequipping undoes both.
/// </summary>
public class Item : MonoBehaviour
{
	private List<ModifierType> m_modifiers = new List<ModifierType>();
	private List<ItemModel> m_models = new List<ItemModel>();

	public ItemData ItemData { get; set; }

	public ItemType ItemType { get; set; }

	public List<ModifierType> Modifiers
	{
		set { m_modifiers = value; }
	}

	public Material Material
	{
		set
		{
			if (value == null) return;
			foreach (var model in m_models)
			{
				foreach (var renderer in model.GetComponentsInChildren<Renderer>())
				{
					renderer.material = value;
				}
			}
		}
	}

	/// <summary>
	/// The primary model goes on the first slot's node and the secondary model on the second's.
	/// </summary>
	public virtual void OnEquip(Actor a_actor)
	{
		if (ItemType != null && a_actor.Model)
		{
			AddModel(a_actor.Model, ItemType.model, 0);
			AddModel(a_actor.Model, ItemType.secondaryModel, 1);
		}
		a_actor.ApplyModifiers(m_modifiers, a_actor.Targetable, this as IModifierContext);
	}

	public virtual void OnUnequip(Actor a_actor)
	{
		a_actor.RevertModifiers(m_modifiers, this as IModifierContext);
		foreach (var model in m_models)
		{
			ObjectUtils.Destroy(model.gameObject);
		}
		m_models.Clear();
	}

	public void PlayEffect(string a_effectName)
	{
		foreach (var model in m_models)
		{
			if (model.effects)
			{
				model.effects.SendEvent(a_effectName, model.EffectSource, 1.0f);
			}
		}
	}

	/// <summary>
	/// Null when no model asset has that name.
	/// </summary>
	public static ItemModel CreateModel(ActorModel a_actorModel, string a_model, ItemSlotType a_slot)
	{
		var prefab = AssetManager.GetAsset<ItemModel>(a_model);
		if (prefab == null)
		{
			return null;
		}
		return TransformUtility.Instantiate(prefab, a_actorModel.FindAttachNode(a_slot.attachNode));
	}

	private void AddModel(ActorModel a_actorModel, string a_model, int a_slotIndex)
	{
		if (string.IsNullOrEmpty(a_model) || ItemData.slots == null || ItemData.slots.Count <= a_slotIndex)
		{
			return;
		}
		var model = CreateModel(a_actorModel, a_model, ItemData.slots[a_slotIndex]);
		if (model != null)
		{
			m_models.Add(model);
		}
	}
}

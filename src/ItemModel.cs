using UnityEngine;

/// <summary>
/// The visual model of an equipped item, attached to a node of the actor's model, with its own
/// effect events.
/// </summary>
public class ItemModel : MonoBehaviour, IEffectSource
{
	public EffectSet effects;

	private EffectSource m_effectSource;

	public EffectSource EffectSource
	{
		get { return m_effectSource; }
	}

	public float EffectPitchMin
	{
		get { return effects.pitchMin; }
	}

	public float EffectPitchMax
	{
		get { return effects.pitchMax; }
	}

	void Awake()
	{
		if (effects)
		{
			effects.Init();
			m_effectSource = new EffectSource(this);
		}
	}
}

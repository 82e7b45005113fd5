using System;
using UnityEngine;

/// <summary>
/// A stat that modifiers change and later undo by value. Value is (base + offsets) * (1 + the sum
/// of the multipliers), where an active base override replaces the base: base 2, offset 1 and
/// multipliers 0.5 and -0.25 give 3 * 1.25 = 3.75. A struct, so copies never share changes.
/// </summary>
[Serializable]
public struct ModifiableFloat
{
	[SerializeField]
	private float m_baseValue;
	private float m_offset;
	private float m_multiplier;
	private float m_baseOverride;
	private int m_baseOverrideCount;

	public ModifiableFloat(float a_baseValue)
	{
		m_baseValue = a_baseValue;
		m_offset = 0.0f;
		m_multiplier = 0.0f;
		m_baseOverride = 0.0f;
		m_baseOverrideCount = 0;
	}

	public float BaseValue
	{
		get { return m_baseValue; }
		set { m_baseValue = value; }
	}

	/// <summary>
	/// The sum of the offsets; setting it replaces them all.
	/// </summary>
	public float Offset
	{
		get { return m_offset; }
		set { m_offset = value; }
	}

	public float Value
	{
		get { return ((m_baseOverrideCount > 0 ? m_baseOverride : m_baseValue) + m_offset) * (1.0f + m_multiplier); }
	}

	public void AddOffset(float a_offset)
	{
		m_offset += a_offset;
	}

	public void RemoveOffset(float a_offset)
	{
		m_offset -= a_offset;
	}

	public void AddMultiplier(float a_multiplier)
	{
		m_multiplier += a_multiplier;
	}

	public void RemoveMultiplier(float a_multiplier)
	{
		m_multiplier -= a_multiplier;
	}

	/// <summary>
	/// The latest override wins while any is active; the base comes back once each is removed.
	/// </summary>
	public void AddBaseOverride(float a_baseValue)
	{
		m_baseOverride = a_baseValue;
		++m_baseOverrideCount;
	}

	public void RemoveBaseOverride(float a_baseValue)
	{
		if (m_baseOverrideCount > 0)
		{
			--m_baseOverrideCount;
		}
	}

	public static implicit operator ModifiableFloat(float a_baseValue)
	{
		return new ModifiableFloat(a_baseValue);
	}

	public static implicit operator float(ModifiableFloat a_value)
	{
		return a_value.Value;
	}
}

/*
 * Difficulty picker that cycles through every Difficulty enum value with wrap-around arrow
 * buttons. The choice is read through SelectedDifficulty, and the label shows the localised enum
 * name.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using Core;
using MelviNex.DataEntities;

public class DifficultySelect : MonoBehaviour 
{
    [SerializeField] private SpriteText m_text;
    [SerializeField] private UIButton m_leftArrow;
    [SerializeField] private UIButton m_rightArrow;

    private int m_index;

    private List<Difficulty> m_difficulties = new List<Difficulty>();

    public Difficulty SelectedDifficulty
    {
        get
        {
            return m_difficulties[m_index];
        }
    }

    private void OnEnable()
    {
        m_leftArrow.SetValueChangedDelegate(OnLeftPress);
        m_rightArrow.SetValueChangedDelegate(OnRightPress);

        m_difficulties = Enum.GetValues(typeof(Difficulty)).Cast<Difficulty>().ToList();
    }

    /// <summary>
    /// Wraps from the first value to the last; with three values, index 0 becomes 2.
    /// </summary>
    private void OnLeftPress(IUIObject obj)
    {
        m_index--;

        if (m_index < 0)
        {
            m_index = m_difficulties.Count - 1;
        }

        UpdateText();
    }

    /// <summary>
    /// Wraps from the last value back to index 0.
    /// </summary>
    private void OnRightPress(IUIObject obj)
    {
        m_index++;

        if (m_index >= m_difficulties.Count)
        {
            m_index = 0;
        }

        UpdateText();
    }

    private void UpdateText()
    {
        m_text.Text = Service.GetLocalisedString(m_difficulties[m_index].ToString());
    }
}

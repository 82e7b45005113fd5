/*
 * Shows the active character's level and XP progress on a panel. ShowPanel stores the level-up
 * token, and Refresh then reads the active character and fills the caption and progress bar before
 * the panel is revealed. SetLevelInfo places the character's XP between two keys of the XP curve.
 * When there is a pending XP token, AdjustProgressBar animates the bar and, once the bar is full,
 * switches the screen to its level-up look. The button only hides the panel.
 */
using MelviNex.GameState.Entities;
using UnityEngine;
using System.Collections;
using static MelviNex.DataEntities.GameProperties.XP;
using System.Collections.Generic;

public class LevelUpScreen : MonoBehaviour 
{	
	[SerializeField] private UIBistateInteractivePanel	m_panel;
	[SerializeField] private Icon 						m_portrait;
	[SerializeField] private SpriteText 				m_abilityPoints;
	[SerializeField] private SpriteText 				m_characterInfo;
	[SerializeField] private UIProgressBar 				m_progressBar;
	[SerializeField] private UIProgressBar 				m_progressGlow;
	[SerializeField] private SpriteText 				m_progressText;
	[SerializeField] private UIButton 					m_button;
	[SerializeField] private Color 						m_progressColourPartial;
	[SerializeField] private Color 						m_progressColourFull;

	/// <summary>
	/// Subtracted from the character's level for the first caption and shown in the ability-points
	/// text; zero leaves the caption at the current level.
	/// </summary>
	private int 		m_levelUpToken;
	private CharacterData 	m_character;

	private void Start()
	{
		m_button.AddValueChangedDelegate(OnButtonPress);
		m_progressGlow.Hide(true);
	}	

	public void Refresh()
	{
		m_character = Core.Service.Data.GameState.Profile.activeCharacter;
		SetCharacterInfo();
		SetLevelInfo();
	}
	
	private void OnButtonPress(IUIObject obj)
	{
		m_panel.Hide();
	}

	private void SetCharacterInfo()
	{
		m_portrait.IconType = m_character.characterClass.entity.icon;
		// With a token of 2 and level 5 the caption reads level 3; AdjustProgressBar later
		// rewrites it with the full level once the bar fills.
		m_characterInfo.Text = string.Format("{0} {1} {2}", Core.Service.GetLocalisedString("LEVEL"), m_levelUpToken == 0 ? m_character.level : m_character.level-m_levelUpToken, Core.Service.GetLocalisedString(m_character.characterClass.entity.name));
	}


	private void SetLevelInfo()
	{
		m_abilityPoints.Text = string.Format(Core.Service.GetLocalisedString("SUMMARY_LEVEL_UP") + "\n+" + Core.Service.GetLocalisedString("SUMMARY_ABILITY_POINTS"), m_levelUpToken);
		// Hidden here; only AdjustProgressBar reveals it, and only when the token is positive.
		m_abilityPoints.Hide(true);
		List<CurveKey> curve = MelviNex.DataEntities.GameProperties.Instance.xp.curve;
		CharacterData character = Core.Service.Data.GameState.Profile.activeCharacter;

		int currXp = character.xp;
		// Keys are XP thresholds. For keys 0, 100, 250 and 175 XP, prevKey is 1 and nextKey is 2,
		// so val = 75/150 = 0.5 and the text gets 75, 150 and 3. XP at or below the first key
		// falls back to the first segment.
		int prevKey = curve.FindLastIndex(c => c.key < currXp);
		int nextKey = curve.FindIndex(0, c => c.key >= currXp);
		if (prevKey < 0)
		{
			prevKey = 0;
			nextKey = 1;
		}
		
		if (prevKey != curve.Count-1)
		{

			float lastVal = (float)((currXp-1) - curve[prevKey].key) / (float)(curve[nextKey].key - curve[prevKey].key);
			float val = (float)(currXp - curve[prevKey].key) / (float)(curve[nextKey].key - curve[prevKey].key);

			m_progressBar.Value = val;
			m_progressText.Text = string.Format(Core.Service.GetLocalisedString("SUMMARY_LEVEL_PROGRESS"), (currXp - curve[prevKey].key), curve[nextKey].key - curve[prevKey].key, nextKey + 1);

			if (character.xpUpToken > 0)
			{
				StartCoroutine(AdjustProgressBar(lastVal, val));
			}
			else
			{
				// XP exactly on a key fills the bar. With 100 XP, prevKey 0 and nextKey 1 give val
				// 1, so the bar restarts at 0 and the text gets 0, 150 and 3 for the next segment.
				// If nextKey is the last key, the max-level text shows instead.
				if (val == 1 && nextKey + 1 < curve.Count)
				{
					m_progressBar.Value = 0;
					m_progressText.Text = string.Format(Core.Service.GetLocalisedString("SUMMARY_LEVEL_PROGRESS"), (currXp - curve[prevKey + 1].key), curve[nextKey + 1].key - curve[prevKey + 1].key, nextKey + 2);
				}
				else if (val == 1)
				{
					m_progressText.Text = Core.Service.GetLocalisedString("MAX_LEVEL");
				}
			}
		}
		else
		{
			m_progressBar.Value = 1;
			m_progressText.Text = Core.Service.GetLocalisedString("MAX_LEVEL");
		}
	}
	
	private IEnumerator AdjustProgressBar(float lastVal, float val)
	{
		float timer = 0;
		m_progressBar.Value = lastVal;
		
		while (m_progressBar.Value < val)
		{
			m_progressGlow.Hide(true);
			m_progressBar.Color = m_progressColourPartial;
			m_progressBar.Value = Mathf.Lerp(lastVal, val, timer);
			// The timer grows at half the frame time, so Lerp reaches val after about two seconds.
			timer += Time.deltaTime/2.0f;
			yield return null;
		}
		
		if (val >= 1)
		{
			m_progressGlow.Value = 1.0f;
			m_progressGlow.Hide(false);
			m_progressBar.Color = m_progressColourFull;
			m_abilityPoints.Hide((m_levelUpToken <= 0));
			m_progressText.Text = Core.Service.GetLocalisedString("SUMMARY_LEVEL_UP");
			m_characterInfo.Text = string.Format("{0} {1} {2}", Core.Service.GetLocalisedString("LEVEL"), m_character.level, Core.Service.GetLocalisedString(m_character.characterClass.entity.name));
		}		
	}
	
	public void ShowPanel(int levelUpToken)
	{
		m_levelUpToken = levelUpToken;
		Refresh();
		m_panel.Reveal();
	}
}

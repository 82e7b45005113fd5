/*
 * Handles one artifact slot button in the artifact menu. Init stores the menu, slot index and
 * artifact type, sets the icon and a rarity inset, and calls Refresh. Refresh checks whether the
 * loadout already holds that type and sends taps to either the menu's select handler or its unlock
 * handler. OnUnlock writes a new ArtifactData into the slot for the index and refreshes, so later
 * taps select.
 */
using System.Linq;
using UnityEngine;
using Core;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Icons;
using MelviNex.GameState.Entities;

public class ArtifactButton : MonoBehaviour
{
	[SerializeField]
	private UIButton3D			m_button		= null;
	[SerializeField]
	private Icon				m_icon			= null;
	[SerializeField]
	private Icon				m_inset			= null;
	[SerializeField]
	private SpriteRoot			m_selectedGlyph = null;
		
	private ArtifactMenu		m_menu			= null;
	private ArtifactType		m_artifactType	= null;		
	private int					m_artifactIndex	= 0;
	
	private string				m_customActionString = null;
	private string				m_customCancelString = null;
	private TitleDialogueBox.DialogueDelegate	m_customAction = null;

	public ArtifactType ArtifactType
	{
		get { return m_artifactType;}
	}

	public TitleDialogueBox.DialogueDelegate CustomAction
	{
		get { return m_customAction; }
	}

	public string CustomActionString
	{
		get { return m_customActionString; }
	}
	
	public string CustomCancelString
	{
		get { return m_customCancelString; }
	}

	public ArtifactData ArtifactData
	{
		// Returns the first loadout artifact whose type entity matches this button's type, or null
		// when that type is not held.
		get { return Profile.artifactLoadout.Artifacts.FirstOrDefault((ArtifactData a) => { return a.type.entity == m_artifactType; }); }
	}

	private PlayerProfile Profile
	{
		get { return Core.Service.Data.GameState.Profile; }
	}

	public void Init(ArtifactMenu a_menu, int a_index, ArtifactType a_artifactType)
	{
		m_menu				= a_menu;
		m_artifactIndex		= a_index;
		m_artifactType		= a_artifactType;
		
		m_icon.IconType = (IconType)m_artifactType.icon;
		m_inset.IconType = Core.Env.DataSet.Get<IconType>("rarity_none");

		Refresh();
	}

	public void Init(ArtifactMenu a_menu, int a_index, ArtifactType a_artifactType, TitleDialogueBox.DialogueDelegate customButtonAction, string customActionString, string customCancelString)
	{
		m_customActionString = customActionString;
		m_customCancelString = customCancelString;
		m_customAction = customButtonAction;
		Init(a_menu, a_index, a_artifactType);
	}
	
	public void OnUnlock()
	{
		// Reports the successful slot unlock with the artifact's entity id before the loadout
		// changes.
		Core.Env.Reporting.Event(ReportingEvents.UnlockArtifactSlotSuccessful, ReportingArgs.ArtifactId, m_artifactType.entityId);
		
		ArtifactData artifact = new ArtifactData
		{
			type = m_artifactType
		};
		
		PlayerProfile profile = Core.Service.Data.GameState.Profile;
		
		// Indices 0 to 2 pick artifact1 to artifact3; any other index leaves the loadout
		// unchanged, although the token still increments.
		switch (m_artifactIndex)
		{
		case 0:
			profile.artifactLoadout.artifact1 = artifact;
			break;
			
		case 1:
			profile.artifactLoadout.artifact2 = artifact;
			break;
			
		case 2:
			profile.artifactLoadout.artifact3 = artifact;
			break;
		}
		
		Profile.activeCharacter.transactionToken++;
		
		Refresh();
	}
	
	private void Refresh()
	{
		if (Profile.artifactLoadout.Artifacts.FirstOrDefault((ArtifactData a) => { return a.type.entity == m_artifactType; }) != null)
		{
			m_icon.Sprite.SetColor(Color.white);
			
			// The value-changed delegate is reassigned on each Refresh, so the same button
			// switches from unlocking to selecting once its type is in the loadout.
			m_button.SetValueChangedDelegate(OnInputSelect);
				
			m_inset.Sprite.Hide(false);
		}
		else
		{
			// Color.white * 0.5 scales alpha as well, which gives a half-bright, half-transparent
			// icon for slots that are not held.
			m_icon.Sprite.SetColor(Color.white * 0.5f);
			
			m_button.SetValueChangedDelegate(OnInputUnlock);
	
			m_inset.Sprite.Hide(true);
		}
	}
	
	private void OnInputUnlock(IUIObject a_obj)
	{
		m_menu.OnInputUnlock(this);
	}

	private void OnInputSelect(IUIObject a_obj)
	{
		m_menu.OnInputSelect(this);
	}

	public void Select(bool tf)
	{
		m_selectedGlyph.Hide(!tf);
	}
}

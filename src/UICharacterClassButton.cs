/*
 * Labels one class in the class list. A button set up from a name id keeps a null class, so
 * Description falls back to the COMING_SOON string and Icon falls back to the Empty Portrait
 * entry.
 */
using UnityEngine;
using MelviNex.DataEntities.Icons;

public class UICharacterClassButton : MonoBehaviour 
{
	[SerializeField] SpriteText													m_className;

	private MelviNex.DataEntities.ClassType m_classType;

	public MelviNex.DataEntities.ClassType ClassType { get { return m_classType; } }
	public string Description
	{
		get
		{
			return Core.Service.GetLocalisedString(m_classType != null ? m_classType.classDescription.entity.entityId : "COMING_SOON");
		}
	}
	public MelviNex.DataEntities.IconType Icon
	{
		get { return m_classType != null ? m_classType.icon.entity : Core.Env.DataSet.Get<MelviNex.DataEntities.IconType>("Empty Portrait");}
	}

	public void Initialise(MelviNex.DataEntities.ClassType classType)
	{
		m_classType = classType;
		m_className.Text = Core.Service.GetLocalisedString(m_classType.name.entity);
	}

	public void Initialise(string classNameId)
	{
		m_className.Text = Core.Service.GetLocalisedString(classNameId);
	}
}

using MelviNex.DataEntities;

/// <summary>
/// One entry of a UISideScrollList, drawn as a model (ModelName) or an icon, with a highlight.
/// </summary>
public class UISideScrollListItem
{
	protected string m_modelName;

	public virtual string ModelName
	{
		get { return m_modelName; }
		set { m_modelName = value; }
	}

	public bool Highlight { get; set; }

	public IconType Icon { get; set; }
}

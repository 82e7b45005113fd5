/// <summary>
/// A line of dialogue shown by the DialogManager.
/// </summary>
public class DialogueData
{
	public enum DisplayPriority
	{
		High
	}
}

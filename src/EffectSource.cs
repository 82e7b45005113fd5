/// <summary>
/// The handle an emitter (an actor or item model) passes with its effect events, so the effect
/// set knows who plays them and in which pitch range.
/// </summary>
public class EffectSource
{
	private IEffectSource m_source;

	public EffectSource(IEffectSource a_source)
	{
		m_source = a_source;
	}
}

/*
 * Interface exposing a single read-only string giving the language.
 */
namespace Core
{
	public interface ILocale
	{
		string Language { get; }
	}
}

/*
 * Interface that accepts a piece of work, supplied as an enumerator, and starts it.
 */
using System.Collections;

namespace Core
{
	public interface IJobManager
	{
		void StartWork(IEnumerator work);
	}
}

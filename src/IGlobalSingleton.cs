/*
 * Interface reporting whether a singleton instance currently exists.
 */
using UnityEngine;

public interface IGlobalSingleton
{
	bool HasInstance {get;}
}

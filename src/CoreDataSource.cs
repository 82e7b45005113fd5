/*
 * Base component whose subclasses build and return the IDatabase from Load.
 */
using UnityEngine;

using Core;
using Core.Data;
using Core.Data.Database;

public abstract class CoreDataSource : MonoBehaviour {
	public abstract IDatabase Load();
}

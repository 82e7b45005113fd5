/*
 * Forwards random ranges to UnityEngine.Random.
 */
using System;

using UnityEngine;

using Core;

public class CoreRandom : IRandom {
	
	#region IRandom implementation
	
	public float Range(float min, float max) {
		return UnityEngine.Random.Range(min, max);
	}
	
	/// <summary>
	/// Max is exclusive here, so Range(0, 3) yields 0, 1 or 2.
	/// </summary>
	public int Range(int min, int max) {
		return UnityEngine.Random.Range(min, max);
	}
	
	#endregion
}

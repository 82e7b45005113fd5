/*
 * Declares two delegate types: one maps a string to a string, the other maps a Unity asset to a
 * path string.
 */
using System;

public delegate string GUIDFromPathDelegate(string guid);
public delegate string GetAssetPathDelegate(UnityEngine.Object asset);

/*
 * Declares a delegate type that loads a Unity asset given a path and a requested type.
 */
using System;
using UnityEngine;
using Core;

public delegate UnityEngine.Object AssetLoaderDelegate(string path, Type type);

/*
 * Aggregate takes three delegates, one of them for loading assets. The aggregator then exposes its
 * source textures, sprite frames, default frame and a packed material, and reports any error
 * through an out string.
 */
using System;
using UnityEngine;

public delegate UnityEngine.Object LoadAssetDelegate(string path, Type type);
public delegate string PathFromGUIDDelegate(string path);

public interface ISpriteAggregator
{
	void Aggregate(PathFromGUIDDelegate guid2Path, LoadAssetDelegate load, GUIDFromPathDelegate path2Guid);
	
	Texture2D[] SourceTextures{get;}
	CSpriteFrame[] SpriteFrames{get;}
	Material GetPackedMaterial(out string errString);
	CSpriteFrame DefaultFrame{get;}
	
	void SetUVs(Rect uvs);
	GameObject gameObject{get;}
	bool DoNotTrimImages{get;}
}

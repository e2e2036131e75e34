/*
 * Delegates for loading assets and converting between paths and GUIDs, plus an aggregator contract
 * that receives them and exposes source textures and sprite frames.
 */
using System;
using UnityEngine;

public delegate UnityEngine.Object  LoadAssetDelegate(string path, Type type);
public delegate string              PathFromGUIDDelegate(string guid);
public delegate string              GUIDFromPathDelegate(string path);

public interface ISpriteAggregator
{
	/// <summary>
	/// Receives all three conversions as arguments, so an implementation holds no loader of its
	/// own.
	/// </summary>
	void Aggregate(PathFromGUIDDelegate guid2Path, LoadAssetDelegate load, GUIDFromPathDelegate path2Guid);
	Texture2D[] SourceTextures { get; }
	CSpriteFrame[] SpriteFrames { get; }
}

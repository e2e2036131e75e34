/*
 * Two delegate signatures: one loads an asset by path and type, the other returns an asset's path.
 */
using System;
using UnityEngine;

public delegate UnityEngine.Object  AssetLoaderDelegate(string path, Type type);
public delegate string              GetAssetPathDelegate(UnityEngine.Object asset);

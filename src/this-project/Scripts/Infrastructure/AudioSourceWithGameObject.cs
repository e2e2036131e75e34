/*
 * Bundles an effect name, its source object, a name and a fade-in flag.
 */
using UnityEngine;

internal struct AudioSourceWithGameObject
{
	public GameObject gameObjectWhereFxComesFrom;
	public bool fadeInFx;
	public string fxName;
	public string name;
}

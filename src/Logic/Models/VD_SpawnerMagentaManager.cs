/*
 * Collects every VD_SpawnerMagentaEffect that Object.FindObjectsOfType returns into an array when
 * InitializeLevel runs; Initialize and Reset do nothing.
 */
using UnityEngine;

public class VD_SpawnerMagentaManager 
{
    private VD_SpawnerMagentaEffect[] levelMagentaSpawner;

    //////////////////////////////////
	public void Initialize()
	{

	}

    //////////////////////////////////
    public void InitializeLevel()
    {
        object[] objs = Object.FindObjectsOfType(typeof(VD_SpawnerMagentaEffect));
        levelMagentaSpawner = new VD_SpawnerMagentaEffect[objs.Length];
        int count = 0;
        foreach (object obj in objs)
        {
            levelMagentaSpawner[count] = (VD_SpawnerMagentaEffect)obj;
            count++;
        }
    }

    //////////////////////////////////
	public void Reset()
	{

	}
}

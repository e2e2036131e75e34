/*
 * Collects the scene's energy generators and receivers in InitializeLevel, which must run before
 * the other methods that index those arrays. The class then passes calls on to them. It restarts
 * pathfinding on enabled generators, either all of them or the one with a given instance ID. It
 * also asks every receiver whether a removed quad cut its electricity path.
 */
using System.Collections.Generic;

using UnityEngine;

public class VD_PathfindingModule {
	private VD_EnergyGenerator[] generators;
	private VD_EnergyReciever[] recievers;
	/// <summary>
	/// Each InitializeLevel call appends every generator found here, without clearing entries from
	/// an earlier call.
	/// </summary>
	List<VD_EnergyGenerator> generatorsLeft = new List<VD_EnergyGenerator>();
	
	
	public void InitializeLevel()
	{
		int lCounter;
		
		Object[] temp2 = Object.FindObjectsOfType (typeof(VD_EnergyGenerator));
		
		generators = new VD_EnergyGenerator[temp2.Length];
		lCounter = 0;
		foreach (Object lObject in temp2)
		{
			generators[lCounter] = (VD_EnergyGenerator)lObject;
			generatorsLeft.Add((VD_EnergyGenerator)lObject);
			
			lCounter++;
		}
		
		temp2 = Object.FindObjectsOfType (typeof(VD_EnergyReciever));
		
		recievers = new VD_EnergyReciever[temp2.Length];
		
		lCounter = 0;
		
		foreach (Object lObject in temp2)
		{
			recievers[lCounter] = (VD_EnergyReciever)lObject;
			lCounter++;
		}
	}
	
	public void ReactivatePathfinding()
	{
		for (int i = 0; i<generators.Length; i++)
		{
			if (generators[i].IsEnabled())
			{
				generators[i].RestartPathFinding();
			}
		}
	}
	
	/// <summary>
	/// Matches against Unity's GetInstanceID. An ID with no match does nothing, and a disabled
	/// generator is skipped.
	/// </summary>
	public void ReactivatePathfinding(int generatorId)
	{
		for (int i = 0; i<generators.Length; i++)
		{
			if (generators[i].GetInstanceID() == generatorId)
			{
				if (generators[i].IsEnabled())
				{
					generators[i].RestartPathFinding();
				}
			}
		}
	}
	
	/// <summary>
	/// Sends the removed quad to every receiver, which decides for itself whether its path was
	/// broken.
	/// </summary>
	public void CheckIfElectricityPathHasBeenCut(VD_Quad electricityRemoved)
	{
		for (int i = 0; i<recievers.Length; i++)
		{
			recievers[i].CheckIfElectricityPathHasBeenCut(electricityRemoved);
		}
	}
	
	public void CheckIfElectricityPathHasBeenCutOutside(VD_Quad electricityRemoved)
	{
		for (int i = 0; i<recievers.Length; i++)
		{
			recievers[i].CheckIfElectricityPathHasBeenCutOutside(electricityRemoved);
		}
	}
	
	public void NextPathfind()
	{
		
	}
}

/*
 * Manager whose per-frame Update returns immediately until StartUpdating has been called.
 */
using UnityEngine;

public class VD_SocialNetworkManager : VD_Manager
{
	public void Update()
	{
		if(!canStartUpdating)
			return;
	}
}

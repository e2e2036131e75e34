// Stand-in for the ad service: it shows no ad, so the ads screen never has an ad to wait for.
using UnityEngine;

public class VD_AddsManager : VD_Manager {

	// No ad is shown, so it counts as skipped at once
	public bool IsAddSkipped()
	{
		return true;
	}

}

/*
 * Gathers the cut-scene screens on this object's direct children and forwards each show or hide
 * call to all of them in child order. Initialize must run before any forwarding call, because the
 * array is built there.
 */
using UnityEngine;

public class VD_CutSceneScreenPack : VD_Logic 
{
	private VD_CutSceneScreen[] cutSceneScreens;
	
	public override void Initialize()
	{
		base.Initialize();
		
		// The first pass only counts matching children so the array gets its exact size, and the
		// second pass fills it in the same order. Grandchildren are not searched.
		int vars = 0;
		for(int i = 0; i < transform.GetChildCount(); i++)
		{
			if(transform.GetChild(i).GetComponent<VD_CutSceneScreen>() != null)
			{
				vars++;
			}
		}
		
		cutSceneScreens = new VD_CutSceneScreen[vars];
		int j = 0;
		VD_CutSceneScreen temp;
		for(int i = 0; i < transform.GetChildCount(); i++)
		{
			temp = transform.GetChild(i).GetComponent<VD_CutSceneScreen>();
			if(temp != null)
			{
				cutSceneScreens[j] = temp;
				j++;
			}
		}
	}

	public void ForceShow()
	{
		for (int i = 0; i < cutSceneScreens.Length; i++)
		{
			cutSceneScreens[i].ForceShow();
		}
	}
	
	public void Show()
	{
		for (int i = 0; i < cutSceneScreens.Length; i++)
		{
			cutSceneScreens[i].Show();
		}
	}
	
	public void Hide()
	{
		for (int i = 0; i < cutSceneScreens.Length; i++)
		{
			cutSceneScreens[i].Hide();
		}
	}
	
	public void HideCompletely()
	{
		for (int i = 0; i < cutSceneScreens.Length; i++)
		{
			cutSceneScreens[i].HideCompletely();
		}
	}

	public void ForceHideCompletely()
	{
		for (int i = 0; i < cutSceneScreens.Length; i++)
		{
			cutSceneScreens[i].ForceHideCompletely();
		}
	}
		
	public void ForceHide()
	{
		for (int i = 0; i < cutSceneScreens.Length; i++)
		{
			cutSceneScreens[i].ForceHide();
		}
	}
}

/*
 * Story-telling cutscene that ends by loading the Menu level in the PurchaseFullMenu game state.
 */
using UnityEngine;

public class VD_CutSceneStoryTellingEndDemo : VD_CutSceneStoryTelling 
{
	public VD_CutSceneStoryTellingEndDemo()
	{
	}
	
	protected override void LoadLevelAfterStoryTelling()
	{
		gameWorldManager.LoadLevel("Menu", changeSongBeforeLoadingNextLevel, GameState.PurchaseFullMenu);
	}
}

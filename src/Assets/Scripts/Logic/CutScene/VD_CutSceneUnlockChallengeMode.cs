/*
 * Runs a story-telling cut scene that starts itself on reset and sets the menu backgrounds to full
 * opacity, except worldsWithVoidOnlyNormal, which is hidden. Initialize collects every
 * VD_ChallengeWorldWithVoid in the scene, and LateReset switches each one to its BlackIdle
 * particles, so LateReset needs Initialize to have run first. The loading HUD is black, and the
 * scene ends by loading the Menu level in the SelectLevelMenuWorld01 state.
 */
using UnityEngine;

public class VD_CutSceneUnlockChallengeMode : VD_CutSceneStoryTelling
{
	public VD_MenuBackground worldsWithVoidGeneral;
	public VD_MenuBackground worldsWithVoidOnlyNormal;
	public VD_MenuBackground worldsWithVoid01;
	public VD_MenuBackground worldsWithVoid02;
	public VD_MenuBackground worldsWithVoid03;
	public VD_MenuBackground worldsWithVoid04;
	public VD_MenuBackground worldsWithVoid05;
	public VD_MenuBackground challengeBackground;
	
	private VD_ChallengeWorldWithVoid[] worldsWithVoid;
	
	public override void Initialize()
	{
		base.Initialize();
		
		// FindObjectsOfType returns Object[], so each element is cast into the typed array; if
		// none exist, the array has length zero and LateReset does nothing.
		object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(VD_ChallengeWorldWithVoid));
		worldsWithVoid = new VD_ChallengeWorldWithVoid[objs.Length];
		
		int i = 0;
		foreach (object obj in objs)
		{
			worldsWithVoid[i] = (VD_ChallengeWorldWithVoid) obj;
			i++;
		}
	}
	

	public override void Reset()
	{
		base.Reset();
		
		gameWorldManager.SetBornEnabled(false);
		StartCutScene();
		
		worldsWithVoidGeneral.SetVisible();
		worldsWithVoidGeneral.SetAllAlphaPerc(1f);
		
		worldsWithVoidOnlyNormal.SetInvisible();
		worldsWithVoidOnlyNormal.SetAllAlphaPerc(0f);
		
		worldsWithVoid01.SetVisible();
		worldsWithVoid01.SetAllAlphaPerc(1f);
		
		worldsWithVoid02.SetVisible();
		worldsWithVoid02.SetAllAlphaPerc(1f);
		
		worldsWithVoid03.SetVisible();
		worldsWithVoid03.SetAllAlphaPerc(1f);
		
		worldsWithVoid04.SetVisible();
		worldsWithVoid04.SetAllAlphaPerc(1f);
		
		worldsWithVoid05.SetVisible();
		worldsWithVoid05.SetAllAlphaPerc(1f);
		
		challengeBackground.SetVisible();
		challengeBackground.SetAllAlphaPerc(1f);
	}
	
	public void LateReset()
	{
		for(int i = 0; i < worldsWithVoid.Length; i++)
		{
			worldsWithVoid[i].ActivateAllParticles("BlackIdle");
		}
	}
	
	protected override void LoadLevelAfterStoryTelling()
	{
		gameWorldManager.LoadLevel("Menu", true, GameState.SelectLevelMenuWorld01);
	}
	
	protected override void ShowHudLoading()
	{
		hudLoading.SetColor(LoadingColor.Black);
		hudLoading.Show(true, true);
	}
}

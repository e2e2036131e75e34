/// <summary>
/// Story-telling cut scene that starts on reset with the born disabled and shows a black loading
/// HUD.
/// </summary>
public class VD_CutSceneUnlockInternetLanguage : VD_CutSceneStoryTelling
{
	public override void Reset()
	{
		base.Reset();
		
		gameWorldManager.SetBornEnabled(false);
		StartCutScene();
	}
	
	protected override void ShowHudLoading()
	{
		hudLoading.SetColor(LoadingColor.Black);
		hudLoading.Show(true, true);
	}
}

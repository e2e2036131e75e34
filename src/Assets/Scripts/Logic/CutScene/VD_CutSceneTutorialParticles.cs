/*
 * Tints a tutorial sprite with the current world's asset colour and keeps it on the born's
 * position, 0.05 lower on z.
 */
using UnityEngine;

public class VD_CutSceneTutorialParticles : VD_CutSceneScreenWithSprite
{
	public float rotationSpeed = 1f;
	public float radiumFactor = 0.006f;
	
	protected override void SetCurrentAlpha(float alpha)
	{
		Color worldColor = gameWorldManager.GetAssetColor(gameWorldManager.GetWorldColor());
		sprite.SetColor(new Color(worldColor.r, worldColor.g, worldColor.b, alpha));
	}
	
	public override void Reset()
    {
        base.Reset();
		
		Color worldColor = gameWorldManager.GetAssetColor(gameWorldManager.GetWorldColor());
		sprite.SetColor(worldColor);
    }
	
	public override void UpdateLogic()
	{
		base.UpdateLogic();

		transform.position = new Vector3(gameWorldManager.GetBornPosition().x, gameWorldManager.GetBornPosition().y, gameWorldManager.GetBornPosition().z - 0.05f);
	}
}

/*
 * Feeds a border shader's minScreenPos, maxScreenPos and difference values from the game camera's
 * screen transitions, and shows the border only while the camera is in GameIdle mode. Each effects
 * pass first measures how much of the width the borders take. It then weights the last and current
 * screens by their centre displacement and, during a transition, blends those weights by the
 * transition percentage. Finally it turns them into a screen range measured from one side or the
 * other, depending on isReverse.
 */
using UnityEngine;

public class VD_HudBlackBorderDistorsion : VD_HudBlackBorder 
{
	#region fields
	VD_GameCamera gameCamera;
	VD_ScreenManager screenManager;
	
	public float transitionStart = 0.0f;
	public float transitionEnd = 1.0f;
	public bool isReverse = false;
	#endregion
	
	#region initialize
	public override void Initialize()
	{
		base.Initialize();

		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
	}	
	#endregion
	
	#region protected functions
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		
		if(gameCamera.GetCameraMode() == CameraMode.GameIdle)
		{
			renderer.enabled = true;
		
			VD_ConfigurationManager configurationManagerInstance = VD_ConfigurationManager.GetInstance();
			Vector3 gamePlusBordersSize = configurationManagerInstance.GetGamePlusBordersSize();
			Vector3 gameSize = configurationManagerInstance.GetBasicGameSize();
			
			// This is the share of the full width taken by borders. A bordered width of 20 and a
			// game width of 16 give 4 / 20 = 0.2.
			float factor = (gamePlusBordersSize.x - gameSize.x) / gamePlusBordersSize.x;
	
			float currentScreenCenterFactor = 1.0f;
			float lastScreenCenterFactor = 1.0f;
			
			float transitionPerc = gameCamera.GetTransitionPerc();
				
			// During a transition both weights slide with transitionPerc. Going from None to
			// EndScreen at 0.4 gives last 0.2 and current 0.8; at 0 they are 0 and 1, and at 1
			// they are 0.5 and 0.5.
			if(gameCamera.IsTransitioning())
			{
				switch(screenManager.GetCurrentScreenCenterDisplacement())
				{
					case ScreenCenterDisplacement.EndScreen:
					
					switch(screenManager.GetLastScreenCenterDisplacement())
					{
						case ScreenCenterDisplacement.EndScreen:
								lastScreenCenterFactor = 0.0f;
								currentScreenCenterFactor = 1.0f;
							break;
						
						case ScreenCenterDisplacement.None:
								lastScreenCenterFactor = 0.5f * transitionPerc;
								currentScreenCenterFactor = 0.5f + 0.5f * (1.0f - transitionPerc);
							break;
						
						case ScreenCenterDisplacement.StartScreen:
								lastScreenCenterFactor = transitionPerc;
								currentScreenCenterFactor = 1.0f - transitionPerc;
							break;
					}
					
					break;
					
					case ScreenCenterDisplacement.None:
					
					switch(screenManager.GetLastScreenCenterDisplacement())
					{
						case ScreenCenterDisplacement.EndScreen:
								lastScreenCenterFactor = 0.5f * (1.0f - transitionPerc);
								currentScreenCenterFactor =  0.5f + 0.5f * transitionPerc;
							break;
						
						case ScreenCenterDisplacement.None:
								lastScreenCenterFactor = 0.5f;
								currentScreenCenterFactor =  0.5f;
							break;
						
						case ScreenCenterDisplacement.StartScreen:
								lastScreenCenterFactor =  0.5f + 0.5f * transitionPerc;
								currentScreenCenterFactor =  0.5f * (1.0f - transitionPerc);
							break;
					}
					
					break;
					
					case ScreenCenterDisplacement.StartScreen:
					
						switch(screenManager.GetLastScreenCenterDisplacement())
						{
							case ScreenCenterDisplacement.EndScreen:
									lastScreenCenterFactor = 1.0f - transitionPerc;
									currentScreenCenterFactor = transitionPerc;
								break;
							
							case ScreenCenterDisplacement.None:
									lastScreenCenterFactor = 0.5f + 0.5f * (1.0f - transitionPerc);
									currentScreenCenterFactor = 0.5f * transitionPerc;
								break;
							
							case ScreenCenterDisplacement.StartScreen:
									lastScreenCenterFactor = 1.0f;
									currentScreenCenterFactor = 0.0f;
								break;
						}
					
					break;
				}
			}
			else
			{
				// Outside a transition only the current displacement counts. EndScreen gives
				// last/current weights of 0/1, None gives 0.5/0.5, and StartScreen gives 1/0.
				switch(screenManager.GetCurrentScreenCenterDisplacement())
				{
					case ScreenCenterDisplacement.EndScreen:
						lastScreenCenterFactor = 0.0f;
						currentScreenCenterFactor = 1.0f;
						break;
					
					case ScreenCenterDisplacement.None:
						lastScreenCenterFactor = 0.5f;
						currentScreenCenterFactor = 0.5f;
						break;
					
					case ScreenCenterDisplacement.StartScreen:
							
						lastScreenCenterFactor = 1.0f;
						currentScreenCenterFactor = 0.0f;
						
						break;
				}
			}
			
			float minScreenPos;
			float maxScreenPos;
			
			// Reverse builds the range up from 0 using the current-screen weight; otherwise the
			// range is built down from 1 using the last-screen weight. With factor 0.2, last
			// weight 0.5, transitionStart 0 and transitionEnd 1, the normal case gives min 0.9 and
			// max 1.0.
			if(isReverse)
			{
				float diff = factor * currentScreenCenterFactor;
				minScreenPos = diff * (1.0f - transitionEnd);
				maxScreenPos = diff * (1.0f - transitionStart);
			}
			else
			{
				minScreenPos = 1.0f - factor * lastScreenCenterFactor * (1.0f - transitionStart);
				maxScreenPos = 1.0f - factor * lastScreenCenterFactor * (1.0f - transitionEnd);
			}
			
			// The difference is zero whenever transitionStart equals transitionEnd or the chosen
			// weight is 0, because then min and max coincide.
			renderer.material.SetFloat("minScreenPos", minScreenPos);
			renderer.material.SetFloat("maxScreenPos", maxScreenPos);
			renderer.material.SetFloat("difference", maxScreenPos - minScreenPos );
		}
		else
		{
			// In every other camera mode the border is only hidden, and the shader values keep
			// whatever they last held.
			renderer.enabled = false;
		}
	}
	#endregion
}

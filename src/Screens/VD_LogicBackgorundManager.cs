/*
 * Holds every VD_LogicBackgorund in the scene and decides whether a paint stroke should set one
 * off. InitializeLevel must run first, because every other lookup walks the array it fills.
 * CheckBackgorunds is given the colour and quad of a stroke and activates at most one matching
 * background, handing it the stroke's centre as a removing quad. UpdateBackgorunds runs each
 * frame: it keeps the previous frame's activation for HasActivatedBackGorundsLastFrame and clears
 * the current flag once the brush manager reports a paintable was touched. Reset clears both
 * flags.
 */
using UnityEngine;

public class VD_LogicBackgorundManager
{
	private VD_LogicBackgorund[] levelBackgorunds;
	private VD_BrushManager brushManager;
	private VD_PhysicsManager physicsManager;
	private VD_GameCamera gameCamera;
	private VD_ScreenManager screenManager;
	
	private bool hasActivatedBackGorund = false;
	private bool hasActivatedBackGorundLastFrame = false;
	
	public void Initialize(VD_BrushManager bm, VD_GameWorldManager gwm, VD_PhysicsManager pm, VD_GameCamera gc, VD_ScreenManager sm)
	{
		brushManager = bm;
		physicsManager = pm;
		gameCamera = gc;
		screenManager = sm;
	}
	
	public void InitializeLevel()
	{
		object[] levelBackgorundsObjects;
		// The untyped result of the scene search is copied into a typed array so later loops need
		// no casts.
		levelBackgorundsObjects = GameObject.FindObjectsOfType(typeof(VD_LogicBackgorund));
		levelBackgorunds = new VD_LogicBackgorund[levelBackgorundsObjects.Length];
		int i = 0;
		foreach (object o in levelBackgorundsObjects)
		{
			levelBackgorunds[i] = (VD_LogicBackgorund) o;
			i++;
		}
	}
	
	public void Reset()
	{
		hasActivatedBackGorundLastFrame = false;
		hasActivatedBackGorund = false;
	}
	
	public void RemovePossiblePaintings(VD_Screen newScreen)
	{
		for (int i = 0; i < levelBackgorunds.Length; i++)
		{
			// Screens are matched by id rather than by reference.
			if (levelBackgorunds[i].screen.id == newScreen.id)
			{
				VD_Quad quad = levelBackgorunds[i].screen.quadWithAddedSides;
				
				// Paintings inside the background screen's padded quad are removed, and the
				// background and its colour are passed along with the request.
				physicsManager.RemovePaintingsInsideQuad(RemovePaintingsMode.GraphicsAndPhysics, quad, true, true, -1f, levelBackgorunds[i], false, true, levelBackgorunds[i].color);
			}
		}
	}
	
	public bool CheckBackgorunds(TerrainColor paintingColor, VD_Quad paintQuad)
	{
		bool activated = false;
		// The loop stops at the first background that activates, so one stroke never triggers two.
		for (int i = 0; i < levelBackgorunds.Length && !activated; i++)
		{
			// Only backgrounds that are not Disactivated and share the stroke's colour are
			// considered.
			if (levelBackgorunds[i].GetCurrentState() != LogicState.Disactivated && levelBackgorunds[i].color == paintingColor)
			{
				if (levelBackgorunds[i].screen == screenManager.GetCurrentScreen() && levelBackgorunds[i].screen.quadWithAddedSides.Overlaps(paintQuad))
				{
					// Perfect!
				}
				else
				{
					// Backgorund that is not in the current screen
					if (levelBackgorunds[i].screen != screenManager.GetCurrentScreen() && levelBackgorunds[i].screen.quadWithAddedSides.Overlaps(paintQuad) &&
					    (!screenManager.GetCurrentScreen().quadWithAddedSides.Overlaps(paintQuad) || (gameCamera.IsTransitioning() && levelBackgorunds[i].screen == screenManager.GetLastScreen())))
					{
						// Pass
					}
					else
					{
						// Out of the normal screen checks, a background is still tried only in
						// CameraVoid mode, or when it sits on the current screen, that screen is
						// wider than 1, and its unpadded quad overlaps the stroke.
						if (gameCamera.GetCameraMode() != CameraMode.CameraVoid && !(levelBackgorunds[i].screen.relativeWidth > 1 && levelBackgorunds[i].screen.quad.Overlaps(paintQuad) && (levelBackgorunds[i].screen.id == screenManager.GetCurrentScreen().id)))
						{
							continue;
						}
						
						// Example: with a game width of 20, a stroke centre 15 units from the
						// removal node is accepted and one 25 units away is skipped.
						if (Vector3.Distance(paintQuad.center, levelBackgorunds[i].removePaintNode.transform.position) < VD_ConfigurationManager.GetInstance().GetGameSize().x)
						{
							// Pass
						}
						else
						{
							// We DO NOT Approve ---> Discart
							continue;
						}
					}
				}
				// Activate Backgorund!
				levelBackgorunds[i].AddRemovingQuad(paintQuad.center, brushManager.GetSelectedBrushTerrainColor());
				activated = true;
				hasActivatedBackGorund = true;
			}
		}
		return activated;
	}
	
	public bool HasActivatedBackGorundsLastFrame()
	{
		return hasActivatedBackGorundLastFrame;
	}
	
	public void UpdateBackgorunds()
	{
		// Copying the flag before it can be cleared makes HasActivatedBackGorundsLastFrame report
		// the previous frame's result.
		hasActivatedBackGorundLastFrame = hasActivatedBackGorund;
		if (brushManager.HasTouchedPaintableLastFrame())
		{
			hasActivatedBackGorund = false;
		}
	}
}

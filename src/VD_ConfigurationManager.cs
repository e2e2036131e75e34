/*
 * Tracks the display resolution, the fullscreen flag and the screen aspect ratio, and fits a play
 * area 480 units wide to the screen with black border HUD elements. A resolution change goes from
 * SetResolution to Screen.SetResolution and then to UpdateResolution. UpdateResolution refreshes
 * the aspect ratio, updates the camera, screen, input and HUD managers, and finishes with
 * UpdateBorders. UpdateBorders places the border elements and stores the visible viewport. The
 * size queries read the screen manager's gameResolution and border flags, so a VD_ScreenManager
 * must be in the scene before they are called.
 */
using UnityEngine;

public class VD_ConfigurationManager {
	
	/// <summary>
	/// The single shared instance, created by the first GetInstance call.
	/// </summary>
	private static VD_ConfigurationManager mInstance= null;
	
	/// <summary>
	/// The requested fullscreen state. SetResolution compares it with Screen.fullScreen to decide
	/// whether anything must change.
	/// </summary>
	private bool mFullscreen;

	
	/// <summary>
	/// The pixel area left visible inside the black borders. It starts as the full screen, and only
	/// UpdateBorders changes it. GetScreenWithoutBorders* read it only while black borders are in
	/// use.
	/// </summary>
	private Vector2 mViewport;
	
	/// <summary>
	/// A copy of Screen.resolutions taken at construction. SetDefaults, Initialize and
	/// ApplyResolution all index into this array.
	/// </summary>
	private Resolution[] mResolutions;
	
	private int mCurrentResolutionIndex;

	
	private VD_HudManager hudManager= null;

	
	private VD_ScreenManager screenManager= null;
	
	private VD_GameCamera gameCamera= null;

	
	private VD_InputManager inputManager= null;
	
	private VD_GameWorldManager gameWorldManager= null;
	
	/// <summary>
	/// Height divided by width, so 1024x768 gives 0.75. A larger value means a taller screen.
	/// </summary>
	private float mAspectRatio;
	
	/// <summary>
	/// Private, so only GetInstance creates the object. Each manager reference is looked up once
	/// here and stays null if that object is not yet in the scene.
	/// </summary>
	private VD_ConfigurationManager() {
		
		mFullscreen= true;
		mViewport= new Vector2(Screen.width, Screen.height);
		
		// Adding 0f forces float division. Integer division would give 0 for any landscape screen.
		mAspectRatio= (Screen.height+0f)/(Screen.width+0f);
		
		hudManager= Object.FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		screenManager= Object.FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		gameCamera= Object.FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		inputManager= Object.FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		gameWorldManager= Object.FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		
		mResolutions= Screen.resolutions;
	}
	
	/// <summary>
	/// The first call runs the constructor, so the scene lookups happen at that moment.
	/// </summary>
	public static VD_ConfigurationManager GetInstance() {
		if (mInstance== null) {
			mInstance= new VD_ConfigurationManager();	
		}
		
		return mInstance;
	}
	
	//=============================================================================
	// General Methods.
	//=============================================================================
	
	
	public void SetDefaults() {
		// Picks the last listed resolution. When the list is empty the index becomes -1, but the
		// else branch never reads it.
		mCurrentResolutionIndex= mResolutions.Length-1;
		
		if (mResolutions.Length> 0) {
			SetResolution(mResolutions[mCurrentResolutionIndex].width, mResolutions[mCurrentResolutionIndex].height);
		} else {
			// With no listed resolutions the current size is kept, so SetResolution acts only if
			// the fullscreen state differs.
			SetResolution(Screen.width, Screen.height);	
		}
	}
	
	/// <summary>
	/// Applies a saved size and fullscreen flag only if the size exactly matches a listed
	/// resolution. Otherwise SetDefaults picks the last entry and overwrites the index.
	/// </summary>
	public void Initialize(int aWidth, int aHeight, bool aFullscreen) {
		mFullscreen= aFullscreen;
		
		int i= 0;
		bool foundResolution= false;
		
		foreach(Resolution r in mResolutions) {
			// The index is set before the comparison, so the break leaves it pointing at the
			// matching entry.
			mCurrentResolutionIndex= i;
			
			if (r.width== aWidth &&
			    r.height== aHeight) {
				foundResolution= true;
				SetResolution(aWidth, aHeight);
				break;
			}
			
			i++;
		}
		
		if (!foundResolution) {
			SetDefaults();	
		}
	}
	
	/// <summary>
	/// gameCamera and screenManager are never looked up again here, so the constructor must already
	/// have found them. A null input or HUD manager is looked up again, but one that is still
	/// missing would fail at its call below.
	/// </summary>
	public void UpdateResolution() {
		mAspectRatio= (Screen.height+0f)/(Screen.width+0f);
		
		// The input and HUD managers may not exist yet when the instance is created: look them up on use.
		if (inputManager== null) inputManager= Object.FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		if (hudManager== null) hudManager= Object.FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		
		gameCamera.UpdateResolution();
		
		screenManager.UpdateResolution();
		
		inputManager.UpdateResolution();
		
		hudManager.UpdateResolution();
		
		// UpdateBorders needs the HUD manager and the camera's orthographic size, so it runs after
		// the others are updated.
		UpdateBorders(Screen.width, Screen.height);
	}
	
	/// <summary>
	/// Does nothing when the size and fullscreen state already match the screen. Repeated calls
	/// with the same values therefore skip the manager updates.
	/// </summary>
	private void SetResolution(int aWidth, int aHeight) {
		if (aWidth!= Screen.width || aHeight!= Screen.height || Screen.fullScreen!= mFullscreen) {
			Screen.SetResolution(aWidth, aHeight, mFullscreen);
			
			UpdateResolution();
		}
	}
	
	//=============================================================================
	// Resolution Methods.
	//=============================================================================
	
	public float GetBlackBorderX() {
		// Half the gap between the screen width and the visible width. For example, a 1024 wide
		// screen with a 768 viewport gives 128 per side. Without black borders the visible width
		// equals the screen width, so the result is 0.
		return ((Screen.width+0f)-GetScreenWithoutBordersWidth())*0.5f;
	}
	
	public float GetBlackBorderY() {
		return ((Screen.height+0f)-GetScreenWithoutBordersHeight())*0.5f;
	}
	
	/// <summary>
	/// The 0.01 added to the game ratio lets near-equal screens count as not taller. A taller
	/// screen keeps the basic width and extends the height; otherwise the height is kept and the
	/// width grows. Example: with a game resolution of 480x320, the basic size is 480x320 and the
	/// threshold is 0.6767. A 1024x576 screen has a ratio of 0.5625, which gives 320/0.5625, about
	/// 568.9 by 320.
	/// </summary>
	public Vector2 GetGamePlusBordersSize() {
		float gameAspectRatio= (GetBasicGameResolution().y/GetBasicGameResolution().x)+0.01f;
		
		if (mAspectRatio> gameAspectRatio) {
			return new Vector2(GetBasicGameSize().x, GetBasicGameSize().x*mAspectRatio);
		} else {
			return new Vector2(GetBasicGameSize().y/mAspectRatio, GetBasicGameSize().y);
		}
	}
	
	/// <summary>
	/// Same as GetGamePlusBordersSize, except that with black borders on, or on a taller screen,
	/// the basic size is returned unchanged.
	/// </summary>
	public Vector2 GetGameSize() {
		if (screenManager== null) {
			screenManager= Object.FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		}
		
		float gameAspectRatio= (GetBasicGameResolution().y/GetBasicGameResolution().x)+0.01f;
		
		if (screenManager.usingBlackBorders || mAspectRatio> gameAspectRatio) {
			return GetBasicGameSize();
		} else {
			return new Vector2(GetBasicGameSize().y/mAspectRatio, GetBasicGameSize().y);
		}
	}
	
	/// <summary>
	/// The width is fixed at 480 units and the height follows the game resolution's ratio. For
	/// example, 1024x768 gives 480x360.
	/// </summary>
	public Vector2 GetBasicGameSize() {
		float gameWidth= 480f;
		
		return new Vector2(gameWidth, gameWidth*GetBasicGameResolution().y/GetBasicGameResolution().x);
	}
	
	public Vector2 GetBasicGameResolution() {
		if (screenManager== null) {
			screenManager= Object.FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		}
		
		return screenManager.gameResolution;
	}
	
	/// <summary>
	/// Has three layouts. With black borders on, or on a taller screen, it draws top and bottom
	/// bars (taller) or side bars (wider). Otherwise a positive extraBorderSize adds four thin
	/// bars. With neither, all four bars are removed. Afterwards, distortion bars are added on a
	/// screen that is not taller when distortion borders are on and black borders are off.
	/// </summary>
	public void UpdateBorders(int aWidth, int aHeight) {
		float gameWidth= GetBasicGameSize().x;
		// The visible world height is twice the orthographic size.
		float gameHeight= gameCamera.GetOrthographicSize()*2f;
		
		mAspectRatio= (Screen.height+0f)/(Screen.width+0f);
		
		// The pixel width the game would fill if scaled to the full screen height. For example, a
		// height of 768 with a 480x320 game gives 1152.
		float widthEnd= aHeight/(GetBasicGameResolution().y)*GetBasicGameResolution().x;
		
		float bordersMargin= screenManager.extraBlackBordersSpacePerc;
		
		
		float gameAspectRatio= (GetBasicGameResolution().y/GetBasicGameResolution().x)+0.01f;
		float xBorderSize= screenManager.extraBorderSize;
				
		if (screenManager.usingBlackBorders || mAspectRatio> gameAspectRatio) {
			// The pixel width of each side bar, which the next line converts to game units.
			// Example: a 1366 wide screen with a widthEnd of 1152 gives 107 px per side, and
			// 480*107/1152 is about 44.6 units.
			float xBordersX= ((aWidth+0f)-widthEnd)/2f;
			float xBordersSizeX= gameWidth*xBordersX/widthEnd;
			
			
			// The pixel height the game would fill if scaled to the full screen width.
			float heightEnd= aWidth/(GetBasicGameResolution().x)*GetBasicGameResolution().y;
			float yBordersY= ((aHeight+0f)-heightEnd)/2f;
			float yBordersSizeY= gameHeight*yBordersY/heightEnd;
			
			
			
			if (mAspectRatio> gameAspectRatio) {
				mViewport= new Vector2(aWidth-xBorderSize, heightEnd-xBorderSize);
				
				// Side bars exist only for a positive extra border. Otherwise they are removed so
				// that bars from an earlier layout do not remain.
				if (xBorderSize> 0) {
					hudManager.AddHudElement("BlackBorderLeft");
					hudManager.AddHudElement("BlackBorderRight");
				} else {
					hudManager.RemoveHudElement("BlackBorderLeft");
					hudManager.RemoveHudElement("BlackBorderRight");
				}
				
				hudManager.AddHudElement("BlackBorderUp");
				hudManager.AddHudElement("BlackBorderDown");
				
				VD_HudElement hudElement= hudManager.GetHudElement("BlackBorderUp");
				Transform t= hudElement.transform;
					// Up and Down get the same position and scale. The scale grows by the
					// bordersMargin fraction of each dimension, and the position moves back by
					// half that margin.
					t.position= new Vector3(0f-(bordersMargin*0.5f), 
						                        1f-(xBorderSize+(bordersMargin*0.5f)*yBordersSizeY)/(Screen.height+0f), 
						                        0f);
					t.localScale= new Vector3(gameWidth+(bordersMargin)*gameWidth, 
						                          xBorderSize+yBordersSizeY+(bordersMargin)*yBordersSizeY, 
						                          0f);
				hudElement.RecalculateInitialTransform();
				
				hudElement= hudManager.GetHudElement("BlackBorderDown");
				t= hudElement.GetComponent<Transform>();
					t.position= new Vector3(0f-(bordersMargin*0.5f), 
						                        1f-(xBorderSize+(bordersMargin*0.5f)*yBordersSizeY)/(Screen.height+0f), 
						                        0f);
					t.localScale= new Vector3(gameWidth+(bordersMargin)*gameWidth, 
						                          xBorderSize+yBordersSizeY+(bordersMargin)*yBordersSizeY, 
						                          0f);
				hudElement.RecalculateInitialTransform();
				
				if (xBorderSize> 0) {
					hudElement= hudManager.GetHudElement("BlackBorderLeft");
					t= hudElement.GetComponent<Transform>();
						t.position= new Vector3(1f-xBorderSize/(Screen.width+0f), 0f-(bordersMargin*0.5f), 0f);
						t.localScale= new Vector3(xBorderSize, gameHeight+(bordersMargin)*gameHeight, 0f);
					hudElement.RecalculateInitialTransform();
					
					hudElement= hudManager.GetHudElement("BlackBorderRight");
					t= hudElement.GetComponent<Transform>();
						t.position= new Vector3(1f-xBorderSize/(Screen.width+0f), 0f-(bordersMargin*0.5f), 0f);
						t.localScale= new Vector3(xBorderSize, gameHeight+(bordersMargin)*gameHeight, 0f);
					hudElement.RecalculateInitialTransform();
				}
			} else {
				// When black borders and distortion borders are both on and the screen is not
				// taller, this branch and the distortion block both do nothing. The bars and
				// mViewport then keep their earlier values.
				if (!screenManager.usingDistorsionBorders) {
					mViewport= new Vector2(widthEnd, aHeight+0f);
					
					hudManager.AddHudElement("BlackBorderLeft");
					hudManager.AddHudElement("BlackBorderRight");
					
					if (xBorderSize> 0) {
						hudManager.AddHudElement("BlackBorderUp");
						hudManager.AddHudElement("BlackBorderDown");
					} else {
						hudManager.RemoveHudElement("BlackBorderUp");
						hudManager.RemoveHudElement("BlackBorderDown");
					}
					
					VD_HudElement hudElement= hudManager.GetHudElement("BlackBorderLeft");
					Transform t= hudElement.GetComponent<Transform>();
						t.position= new Vector3(1f-(xBorderSize+(bordersMargin*0.5f)*xBordersSizeX)/(Screen.width+0f), 
							                        0f-(bordersMargin*0.5f), 0f);
						t.localScale= new Vector3(xBordersSizeX+(bordersMargin)*xBordersSizeX+xBorderSize, 
							                          gameHeight+(bordersMargin)*gameHeight, 0f);
					hudElement.RecalculateInitialTransform();
					
					hudElement= hudManager.GetHudElement("BlackBorderRight");
					t= hudElement.GetComponent<Transform>();
						t.position= new Vector3(1f-(xBorderSize+(bordersMargin*0.5f)*xBordersSizeX)/(Screen.width+0f), 
							                        0f-(bordersMargin*0.5f), 0f);
						t.localScale= new Vector3(xBordersSizeX+(bordersMargin)*xBordersSizeX+xBorderSize, 
							                          gameHeight+(bordersMargin)*gameHeight, 0f);
					hudElement.RecalculateInitialTransform();
					
					if (xBorderSize> 0) {
						hudElement= hudManager.GetHudElement("BlackBorderUp");
						t= hudElement.transform;
							t.position= new Vector3(0f-(bordersMargin*0.5f), 1f-xBorderSize/(Screen.height+0f), 0f);
							t.localScale= new Vector3(gameWidth+(bordersMargin)*gameWidth, xBorderSize, 0f);
						hudElement.RecalculateInitialTransform();
						
						hudElement= hudManager.GetHudElement("BlackBorderDown");
						t= hudElement.GetComponent<Transform>();
							t.position= new Vector3(0f-(bordersMargin*0.5f), 1f-xBorderSize/(Screen.height+0f), 0f);
							t.localScale= new Vector3(gameWidth+(bordersMargin)*gameWidth, xBorderSize, 0f);
						hudElement.RecalculateInitialTransform();
					}
				}
			}
		} else if (xBorderSize> 0) {
			hudManager.AddHudElement("BlackBorderUp");
			hudManager.AddHudElement("BlackBorderDown");
			
			hudManager.AddHudElement("BlackBorderLeft");
			hudManager.AddHudElement("BlackBorderRight");
			
			VD_HudElement hudElement= hudManager.GetHudElement("BlackBorderLeft");
			Transform t= hudElement.GetComponent<Transform>();
				t.position= new Vector3(1f-xBorderSize/(Screen.width+0f), 0f-(bordersMargin*0.5f), 0f);
				t.localScale= new Vector3(xBorderSize, gameHeight+(bordersMargin)*gameHeight, 0f);
			hudElement.RecalculateInitialTransform();
				
			hudElement= hudManager.GetHudElement("BlackBorderRight");
			t= hudElement.GetComponent<Transform>();
				t.position= new Vector3(1f-xBorderSize/(Screen.width+0f), 0f-(bordersMargin*0.5f), 0f);
				t.localScale= new Vector3(xBorderSize, gameHeight+(bordersMargin)*gameHeight, 0f);
			hudElement.RecalculateInitialTransform();
			
			
			hudElement= hudManager.GetHudElement("BlackBorderUp");
			t= hudElement.transform;
				t.position= new Vector3(0f-(bordersMargin*0.5f), 1f-xBorderSize/(Screen.height+0f), 0f);
				t.localScale= new Vector3(gameWidth+(bordersMargin)*gameWidth, xBorderSize, 0f);
			hudElement.RecalculateInitialTransform();
				
			hudElement= hudManager.GetHudElement("BlackBorderDown");
			t= hudElement.GetComponent<Transform>();
				t.position= new Vector3(0f-(bordersMargin*0.5f), 1f-xBorderSize/(Screen.height+0f), 0f);
				t.localScale= new Vector3(gameWidth+(bordersMargin)*gameWidth, xBorderSize, 0f);
			hudElement.RecalculateInitialTransform();
		} else {
			hudManager.RemoveHudElement("BlackBorderUp");
			hudManager.RemoveHudElement("BlackBorderDown");
			
			hudManager.RemoveHudElement("BlackBorderLeft");
			hudManager.RemoveHudElement("BlackBorderRight");
		}
		
		// Applies only when black borders are off and the screen is not taller, which is the case
		// where GetGameSize widens the play area.
		if (screenManager.usingDistorsionBorders && !screenManager.usingBlackBorders && mAspectRatio<= gameAspectRatio) {
			float bordersX= ((aWidth+0f)-widthEnd)/2f;
			float bordersSizeX= gameWidth*bordersX/widthEnd;
			
			hudManager.AddHudElement("BlackBorderLeftDistorsion");
			hudManager.AddHudElement("BlackBorderRightDistorsion");
			
			VD_HudElement hudElement;
			Transform t;
			// This simplifies to basic width divided by widened width. For example, 480/568.9 is
			// about 0.844.
			float distorsionScale= 1f-((GetGamePlusBordersSize().x-GetBasicGameSize().x)/GetGamePlusBordersSize().x);
			
			hudElement= hudManager.GetHudElement("BlackBorderLeftDistorsion");
			t= hudElement.GetComponent<Transform>();
				t.position= new Vector3(distorsionScale-bordersMargin*0.5f*bordersSizeX/(Screen.width+0f), 
					                        0f-(bordersMargin*0.5f), 0f);
				t.localScale= new Vector3(bordersSizeX*2f+(bordersMargin)*bordersSizeX, 
					                          gameHeight+(bordersMargin)*gameHeight, 100);
			hudElement.RecalculateInitialTransform();
			
			hudElement= hudManager.GetHudElement("BlackBorderRightDistorsion");
			t= hudElement.GetComponent<Transform>();
				t.position= new Vector3(distorsionScale-bordersMargin*0.5f*bordersSizeX/(Screen.width+0f), 
					                        0f-(bordersMargin*0.5f), 0f);
				t.localScale= new Vector3(bordersSizeX*2f+(bordersMargin)*bordersSizeX, 
					                          gameHeight+(bordersMargin)*gameHeight, 100);
			hudElement.RecalculateInitialTransform();
		}
	}
	
	public int GetCurrentIndexResolution() {
		return mCurrentResolutionIndex;
	}
	
	/// <summary>
	/// Returns the internal array itself, so callers see and share the same array.
	/// </summary>
	public Resolution[] GetResolutions() {
		return mResolutions;
	}
	
	/// <summary>
	/// The index must lie within mResolutions. UpdateResolution runs here even when SetResolution
	/// skipped its work, so the managers are always refreshed, sometimes twice.
	/// </summary>
	public void ApplyResolution(int mIndexResolution) {
		mCurrentResolutionIndex= mIndexResolution;
		
		SetResolution(mResolutions[mIndexResolution].width, mResolutions[mIndexResolution].height);
		
		UpdateResolution();
	}
	
	/// <summary>
	/// Keeps the current size. Nothing changes unless the new flag differs from Screen.fullScreen.
	/// </summary>
	public void SetFullScreen(bool aFullscreen) {
		mFullscreen= aFullscreen;
		
		SetResolution(Screen.width, Screen.height);	
	}
	
	public bool GetFullscreen() {
		return mFullscreen;	
	}
	
	//-----------------------------------------------------
	// Current Resolution 
	//-----------------------------------------------------
	
	public float GetScreenWidth() {
		return Screen.width+0f;
	}
	
	public float GetScreenHeight() {
		return Screen.height+0f;
	}
	
	/// <summary>
	/// Returns the stored viewport only while black borders are in use. Otherwise it returns the
	/// full screen width. The height method below follows the same rule.
	/// </summary>
	public float GetScreenWithoutBordersWidth() {
		if (screenManager== null) {
			screenManager= Object.FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		}
		
		if (screenManager.usingBlackBorders) {
			return mViewport.x;
		} else {
			return GetScreenWidth();
		}
	}
	
	public float GetScreenWithoutBordersHeight() {
		if (screenManager== null) {
			screenManager= Object.FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		}
		
		if (screenManager.usingBlackBorders) {
			return mViewport.y;
		} else {
			return GetScreenHeight();
		}
	}
	
	public float GetAspectRatio() {
		return mAspectRatio;	
	}
}

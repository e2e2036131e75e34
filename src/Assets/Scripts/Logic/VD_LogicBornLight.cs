/*
 * Controls a darkness overlay whose lit focus point follows the character on screen, or stays at
 * the screen centre when moveWithBorn is off. Initialize uses a darkness element from this
 * object's children and registers it with the HUD manager so EndLevel can remove it. If there is
 * none, it uses one found elsewhere in the scene, which EndLevel only hides. Each UpdateState
 * moves the focus point, and the first update after Reset shows the darkness through SetHidden
 * with force set.
 */
using UnityEngine;

public class VD_LogicBornLight : VD_Logic 
{
	VD_HudFocusPointDarkness darkness;
	public float darknessSize = 1500;
	public float darknessSizeHidden = 10000;
	public float transitionSpeed = 1;
	public bool moveWithBorn = true;
	public bool doTorchEffect = true;
	VD_GameCamera gameCamera;
	VD_HudManager hudManager;
	
	/// <summary>
	/// True only when the darkness came from this object's children, so only that one is removed
	/// from the HUD at EndLevel.
	/// </summary>
	bool hasToRemoveAfterEndLevel;
	
	/// <summary>
	/// Set by Reset so the next UpdateState forces the darkness visible.
	/// </summary>
	bool firstFrame;
	
	public override void  Initialize()
	{
		base.Initialize();
		
		this.gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		hudManager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;;
			
		this.darkness = GetComponentInChildren<VD_HudFocusPointDarkness>();
		
		if ( this.darkness == null )
		{
			this.hasToRemoveAfterEndLevel = false;
			this.darkness = FindObjectOfType(typeof(VD_HudFocusPointDarkness)) as VD_HudFocusPointDarkness;	
		}
		else
		{
			this.hasToRemoveAfterEndLevel = true;
			hudManager.AddHudElement(this.darkness.name);
		}
	}
	
	public override void  Reset()
	{
		base.Reset();
		
		this.firstFrame = true;
	}
	
	/// <summary>
	/// Converts a world position to screen fractions of the area inside the black borders: a point
	/// at pixel x 1060 with a 100-pixel border and a 1920-pixel width gives 0.5.
	/// </summary>
	Vector2 CalculateScreenPos(Vector3 worldPos)
	{	
		worldPos = this.gameCamera.camera.WorldToScreenPoint(worldPos);
		
		return new Vector2((worldPos.x-VD_ConfigurationManager.GetInstance().GetBlackBorderX()) / VD_ConfigurationManager.GetInstance().GetScreenWidth(), (worldPos.y-VD_ConfigurationManager.GetInstance().GetBlackBorderY()) / VD_ConfigurationManager.GetInstance().GetScreenHeight());
	}
	
	/// <summary>
	/// Acts only when the request changes the visibility, so repeated calls do nothing. Without
	/// force, the normal and hidden sizes both go to SetFocusPoint. With force, both size arguments
	/// get the same value: the hidden size when hiding, the normal size when showing.
	/// </summary>
	public void  SetHidden(bool hide, bool force)
	{
		if ( hide && !this.darkness.IsHidden() )
		{
			float darknessSize;
			float darknessSizeHidden;
		
			if (!force) 
			{	
				darknessSize = this.darknessSize;
				darknessSizeHidden = this.darknessSizeHidden;
			}
			else
			{
				darknessSize = this.darknessSizeHidden;
				darknessSizeHidden = this.darknessSizeHidden;
			}
			
			if ( this.moveWithBorn )
			{
				Vector2 bornScreenPosition = this.CalculateScreenPos(this.gameWorldManager.GetBornPosition());
				darkness.SetFocusPoint(DarknessType.FullDarkness, bornScreenPosition, 0.3f, HudAlignment.BottomLeft, this.transitionSpeed, true, new Vector3(darknessSize,darknessSize,1), new Vector3(darknessSizeHidden,darknessSizeHidden,1), 1, doTorchEffect);
			}
			else
			{
				darkness.SetFocusPoint(DarknessType.FullDarkness, new Vector2(0.5f,0.5f), 0.3f, HudAlignment.BottomLeft, this.transitionSpeed, true, new Vector3(darknessSize,darknessSize,1), new Vector3(darknessSizeHidden,darknessSizeHidden,1), 1, doTorchEffect);	
			}
			
			darkness.Hide();
		}
		else if ( !hide && this.darkness.IsHidden() )
		{
			float darknessSize;
			float darknessSizeHidden;
		
			if (!force) 
			{	
				darknessSize = this.darknessSize;
				darknessSizeHidden = this.darknessSizeHidden;	
			}
			else
			{
				darknessSize = this.darknessSize;
				darknessSizeHidden = this.darknessSize;
			}
			
			if ( this.moveWithBorn )
			{
				Vector2 bornScreenPosition = this.CalculateScreenPos(this.gameWorldManager.GetBornPosition());
				darkness.SetFocusPoint(DarknessType.FullDarkness, bornScreenPosition, 0.3f, HudAlignment.BottomLeft, this.transitionSpeed, true, new Vector3(darknessSize,darknessSize,1), new Vector3(darknessSizeHidden,darknessSizeHidden,1), 1, doTorchEffect);
			}
			else
			{
				darkness.SetFocusPoint(DarknessType.FullDarkness, new Vector2(0.5f,0.5f), 0.3f, HudAlignment.BottomLeft, this.transitionSpeed, true, new Vector3(darknessSize,darknessSize,1), new Vector3(darknessSizeHidden,darknessSizeHidden,1), 1, doTorchEffect);		
			}
			
			darkness.Show();
		}
	}
	
	protected override LogicState UpdateState()
	{
		Vector3 bornScreenPosition = this.CalculateScreenPos(this.gameWorldManager.GetBornPosition());

		if ( this.moveWithBorn )
		{
			darkness.UpdateFocusPosition(new Vector2(bornScreenPosition.x, bornScreenPosition.y));
		}
		else
		{
			darkness.UpdateFocusPosition(new Vector2(0.5f,0.5f));		
		}
		
		// The darkness is shown with force on the first update after Reset; if it is already
		// visible, SetHidden does nothing.
		if (this.firstFrame)
		{
			this.firstFrame = false;
			this.SetHidden(false, true);
		}
		
		return base.UpdateState();
	}
	
	private Vector3 CalculateScreenBornPosition()
	{
		Vector3 bornScreenPosition = this.gameCamera.camera.WorldToScreenPoint(this.gameWorldManager.GetBornPosition());
		bornScreenPosition = new Vector2(bornScreenPosition.x / VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth(), bornScreenPosition.y /  VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight());
		return bornScreenPosition;	
	}
	
	public void  EndLevel()
	{
		// Both kinds of darkness are hidden, but only a child-owned one is taken off the HUD.
		this.darkness.ForceHide();
		
		if ( this.hasToRemoveAfterEndLevel )
		{
			hudManager.RemoveHudElement(this.darkness.name);
		}
	}
}

/*
 * Shows or hides the main-menu figure and two dark magenta background objects, based on the menu's
 * game state and the selected profile's progress. Initialize first finds the child sprite, the
 * scene managers and both backgrounds by name, and only then calls the base. UpdateState moves
 * between Idle and Activated as the menu manager enters or leaves the main menu. ChangeState sets
 * the visuals for the new state and then passes the state to the base through ChangeBaseState.
 */
using UnityEngine;

/// <summary>
/// Navigates through the main menu objects.
/// </summary>
public class VD_LogicBornMainMenu : VD_Logic {
	/// <summary>
	/// Sprite on the child named BornSprite; every show, hide, pause, unpause and animation call in
	/// this class goes through it.
	/// </summary>
	protected VD_GraphicsSpriteWithMultipleAtlas sprite;
	private VD_ProfileManager profileManager;
	private VD_MenuManager menuManager;
	private VD_TextManager textManager;
	private GameObject magenta1;
	private GameObject magenta2;
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Initialize()
	{
		// The object needs a child named BornSprite that carries the sprite component. The
		// SendMessage below lets the sprite initialize itself, and raises no error if nothing
		// answers.
		this.sprite = this.transform.FindChild("BornSprite").GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		sprite.SendMessage("Initialize",SendMessageOptions.DontRequireReceiver);
		this.gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		this.menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		this.textManager = FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		this.profileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
		this.magenta1 = GameObject.Find("BackgroundMagentaDark1");
		this.magenta2 = GameObject.Find("BackgroundMagentaDark2");
		base.Initialize();
	}
	public override void Pause()
	{
		sprite.Pause();
		base.Pause();
	}
	
	public override void Unpause()
	{
		sprite.Unpause();
		base.Unpause();
	}
	
	/// <summary>
	/// Hide this instance.
	/// </summary>
	public void Hide()
	{
		this.sprite.Disable();
	}
	/// <summary>
	/// Sets the animation.
	/// </summary>
	/// <param name="animation">Animation.</param>
	protected virtual void SetAnimation(string animation, bool isLookingRight, bool reverseAnimation)
	{
		this.sprite.SetAnimation(animation,isLookingRight,reverseAnimation);	
	}
	/// <summary>
	/// Sets the animation.
	/// </summary>
	/// <param name="animation">Animation.</param>
	protected virtual void SetAnimation(string animation, bool isLookingRight)
	{
		// Overload that always plays the animation forward.
		this.SetAnimation(animation,isLookingRight,false);
	}
	
	/// <summary>
	/// Updates the state and change depending of the operation performed.
	/// </summary>
	/// <returns>The state.</returns>
	protected override LogicState UpdateState ()
	{
			// Only Idle and Activated are handled, and any other state is returned unchanged.
			// Example: in Idle while the menu manager reports MainMenu, the result is Activated;
			// once the menu leaves MainMenu, it returns to Idle.
			switch(this.currentState)
			{
			case LogicState.Idle:
				if (this.menuManager.GetGameState() == GameState.MainMenu)
					return LogicState.Activated;
				break;
			case LogicState.Activated:
				if (this.menuManager.GetGameState() != GameState.MainMenu)
					return LogicState.Idle;
				break;
			}
			return currentState;
	}

	public override void UpdateLogic(){
		base.UpdateLogic();
	}

	/// <summary>
	/// Changes the state.
	/// </summary>
	/// <param name="newState">New state.</param>
	protected override void ChangeState (LogicState newState)
	{
		// Idle hides everything. Activated first requires the selected profile to be neither empty
		// nor corrupted. Then the Internet language with both events gives IdleAwesome; otherwise
		// the cleared-level event alone gives Idle; otherwise the started-game event gives
		// IdleBabyBorn. If none of these apply, everything is hidden.
		switch(newState)
		{
		case LogicState.Idle:
			this.sprite.Disable();
			this.magenta1.renderer.enabled = false;
			this.magenta2.renderer.enabled = false;
			break;
			
		case LogicState.Activated:
			if (!this.profileManager.IsProfileEmpty(this.profileManager.GetSelectedProfileNumber()) 
			    && !this.profileManager.IsProfileCorrupted(this.profileManager.GetSelectedProfileNumber()))
			{
				if (this.textManager.GetSelectedLanguage() == Language.Internet 
				    && this.gameWorldManager.EventHappened(GameEvent.ClearedLevelWithBabyBornTransform) 
				    && this.gameWorldManager.EventHappened(GameEvent.StartedGame))
				{
					this.sprite.Enable();
					this.SetAnimation("IdleAwesome",true);
					this.magenta1.renderer.enabled = true;
					this.magenta2.renderer.enabled = true;
				}
				else if (this.gameWorldManager.EventHappened(GameEvent.ClearedLevelWithBabyBornTransform))
				{
					this.sprite.Enable();
					this.SetAnimation("Idle",true);
					this.magenta1.renderer.enabled = true;
					this.magenta2.renderer.enabled = true;
				}
				else if (this.gameWorldManager.EventHappened(GameEvent.StartedGame))
				{
					this.sprite.Enable();
					this.SetAnimation("IdleBabyBorn",true);
					this.magenta1.renderer.enabled = true;
					this.magenta2.renderer.enabled = true;
				}
				else
				{
					this.sprite.Disable();
					this.magenta1.renderer.enabled = false;
					this.magenta2.renderer.enabled = false;
				}
			}
			else
			{
				this.sprite.Disable();
				this.magenta1.renderer.enabled = false;
				this.magenta2.renderer.enabled = false;
			}
			break;
		}
		// Going through the virtual ChangeBaseState lets a subclass replace the base state change
		// and still keep the visual switch above.
		ChangeBaseState(newState);
	}
	
	protected virtual void ChangeBaseState(LogicState newState)
	{
		base.ChangeState(newState);
	}
}

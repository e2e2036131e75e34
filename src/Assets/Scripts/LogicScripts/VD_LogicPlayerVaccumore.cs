using UnityEngine;
using System.Collections;
using System.Collections.Generic;

 

/// <summary>
/// A creature with a sucking wind child and a three-slot menu of aliment names. InitializeVaccumore
/// must run before Reset and LateReset. It caches components, finds the object manager and minigame
/// logic, gives the wind its velocity and rotates the object to pushDirection. In Idle and Attack,
/// CheckCollision eats anything in the body trigger at most once every 0.3 seconds. An object
/// matching the first menu entry scores and refills the menu, a bonus object starts a timed phase
/// in which everything scores, and anything else costs a life. On Die, the wind fades to alpha zero
/// before the creature deactivates.
/// </summary>
public class VD_LogicPlayerVaccumore : VD_Logic
{
	// Physics
	private VD_PhysicsTrigger physicsComponent;
    private VD_MinigameVaccumoreLogic mGameLogic;
	
	// Pushing
	public Direction pushDirection;
	
	// Sucking triggers
	private VD_LogicPlayerSuckingVaccumore suckingTrigger;
	private VD_PhysicsTrigger suckingTriggerPhysics;
    private VD_GraphicsSpriteWithMultipleAtlas sprite;
	public float pushForce = 5f;
	public float suckingTriggerDissapearSpeed = 4f;
	
	public float zPosition = -6.1f;
	public float zWindPosition = -6.7f;
	
	public float xPositionVariation = 2f;
	
	public float windMarginScaleY = 25f;
	public float windMarginPositionY = 15f;
	
	private bool isDead;
	private bool haveToAttack;
	private int accelerationModifierId;
	/// <summary>
	/// Alpha of the wind material. It is 1 after Reset and drops to 0 during Die.
	/// </summary>
	private float currentTriggerAlpha;

    /// <summary>
    /// Aliment names, where index 0 is the one that must be eaten next. UpdateVaccumoreMenuGraphics
    /// reads indices 0 to 2, so the list needs at least three entries when it runs.
    /// </summary>
    private List<string> mCurrentVaccumoreMenu;
    private MeshFilter meshElementAlimento1;
    private MeshFilter meshElementAlimento2;
    private MeshFilter meshElementAlimento3;
	 
    /// <summary>
    /// The Bafarada meshes are shown only in the first menu slot; slots two and three use the plain
    /// meshes.
    /// </summary>
    public Mesh alimento1Bafarada;
    public Mesh alimento2Bafarada;
    public Mesh alimento3Bafarada;
    public Mesh alimento4Bafarada;
    public Mesh alimento5Bafarada;
    public Mesh alimento6Bafarada;
    public Mesh alimento7Bafarada;
    public Mesh alimento1;
    public Mesh alimento2;
    public Mesh alimento3;
    public Mesh alimento4;
    public Mesh alimento5;
    public Mesh alimento6;
    public Mesh alimento7;
    /// <summary>
    /// Seconds since the last eat. It is reset only when something is eaten.
    /// </summary>
    private float mTimerEat;
    /// <summary>
    /// Points per eat: 100 normally, and MultiplicadorOnFire while mIronStomach is set.
    /// </summary>
    private int mPuntos;
    private bool mIronStomach;
    private float TimerIronStomach;
    private int MultiplicadorOnFire;

    VD_MinigameVaccumoreObjectManager objectManager;

	public void InitializeVaccumore(float aTimerIronStomach, int aMultiplicadorOnFire)
	{
        TimerIronStomach = aTimerIronStomach;
        MultiplicadorOnFire = aMultiplicadorOnFire;
		physicsComponent = GetComponent(typeof(VD_PhysicsTrigger)) as VD_PhysicsTrigger;
        objectManager = FindObjectOfType(typeof(VD_MinigameVaccumoreObjectManager)) as VD_MinigameVaccumoreObjectManager;
		
		// Graphics
		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		sprite.gameObject.transform.position = new Vector3(sprite.gameObject.transform.position.x,sprite.gameObject.transform.position.y,zPosition);
        //Init suckingTrigger

        suckingTrigger = GetComponentInChildren<VD_LogicPlayerSuckingVaccumore>();
		suckingTriggerPhysics = suckingTrigger.GetComponent<VD_PhysicsTrigger>();
		suckingTrigger.SetVelocityModifier(CalculateVelocityModifier());
		suckingTrigger.SetDisableGravityInside(true);
		// Transform.Rotate is relative, so running InitializeVaccumore again would add another
		// rotation on top of the first.
		RotateByOrientation();
        mCurrentVaccumoreMenu = new List<string>();
        // Requires child objects named exactly Alimento1, Alimento2 and Alimento3, each with a
        // MeshFilter.
        meshElementAlimento1 = this.transform.FindChild("Alimento1").GetComponent<MeshFilter>();
        meshElementAlimento2 = this.transform.FindChild("Alimento2").GetComponent<MeshFilter>();
        meshElementAlimento3 = this.transform.FindChild("Alimento3").GetComponent<MeshFilter>();
        mGameLogic = FindObjectOfType(typeof(VD_MinigameVaccumoreLogic)) as VD_MinigameVaccumoreLogic; 
	}


    void PlaySuckSound()
    {
        // Starts the loop only when it is not already playing, because this runs on every Idle
        // tick.
        if (!gameWorldManager.IsFxPlaying("Vaccumore_suck_low_minigame", GetFxGameObject()))
        {
            gameWorldManager.PlayFx("Vaccumore_suck_low_minigame", GetFxGameObject());
        }
    }

	public override void Reset ()
	{
		currentTriggerAlpha = 1f;
		// The alpha is written to the shared material, so it changes every renderer that uses that
		// material.
		SetSuckingTriggerAlpha(currentTriggerAlpha);

		sprite.Enable();
		physicsComponent.Enable();
		
		suckingTriggerPhysics.Enable();
		suckingTrigger.renderer.enabled = true;

		isDead = false;
		haveToAttack = false;
        mTimerEat = 0f;

        // Menu slots stay hidden until FillVaccumoreMenu shows them.
        ResetVaccumoreMenuRenderer();
        mPuntos = 100;
        mIronStomach = false;
		base.Reset();
	}

	public void LateReset()
	{
		// Needs suckingTrigger, which InitializeVaccumore assigns, and uses the current
		// pushDirection.
		suckingTrigger.SetWindDimensions(pushDirection, windMarginScaleY);
	}
	
	public void SetVelocityModifier(float aVelocity)
	{
		// Replaces the force, while AddSuckingVelocityModifier adds to it. Both push the
		// recomputed vector to the wind at once.
		pushForce = aVelocity;
		suckingTrigger.SetVelocityModifier(CalculateVelocityModifier());
	}
	public void AddSuckingVelocityModifier(float aModifier)
	{
		pushForce += aModifier;
		suckingTrigger.SetVelocityModifier(CalculateVelocityModifier());
	}
	
	public Vector3 CalculateVelocityModifier()
	{
		// For example, with pushForce 5: Floor gives (0,-5,0), Roof (0,5,0), Left (5,0,0) and
		// Right (-5,0,0).
		Vector3 result = Vector3.zero;
		
		switch(pushDirection)
		{
			case Direction.Floor:
				result.y = -pushForce;
				break;
			case Direction.Roof:
				result.y = pushForce;
				break;
			case Direction.Left:
				result.x = pushForce;
				break;
			case Direction.Right:
				result.x = -pushForce;
				break;
			default:
				break;
		}
		
		
		return result;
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
	/// Returns null for any name other than Alimento1 to Alimento7.
	/// </summary>
	Mesh GetMeshElementByAliment(string aAliment, bool isBafarada)
	{
        Mesh mesh = null;
        if (isBafarada)
        {
            switch (aAliment)
            {
                case "Alimento1":mesh = alimento1Bafarada;break;
                case "Alimento2":mesh = alimento2Bafarada;break;
                case "Alimento3":mesh = alimento3Bafarada;break;
                case "Alimento4":mesh = alimento4Bafarada;break;
                case "Alimento5":mesh = alimento5Bafarada;break;
                case "Alimento6":mesh = alimento6Bafarada;break;
                case "Alimento7":mesh = alimento7Bafarada;break;
            }
        }
        else
        {
            switch (aAliment)
            {
                case "Alimento1": mesh = alimento1;break;
                case "Alimento2": mesh = alimento2;break;
                case "Alimento3": mesh = alimento3;break;
                case "Alimento4": mesh = alimento4;break;
                case "Alimento5": mesh = alimento5;break;
                case "Alimento6": mesh = alimento6;break;
                case "Alimento7": mesh = alimento7;break;
            } 
        }
        return mesh;
	}

    public void ResetVaccumoreMenuRenderer()
    {
        meshElementAlimento1.renderer.enabled = false ;
        meshElementAlimento2.renderer.enabled = false;
        meshElementAlimento3.renderer.enabled = false;
    }



	
	protected override LogicState UpdateState()
	{
        // The timer grows in every state, including Die and Disactivated.
        mTimerEat += Time.deltaTime;


		     
		switch(currentState)
		{
			case LogicState.Idle:
				CheckCollision();
              
                PlaySuckSound();

				if(isDead)
				{
					return LogicState.Die;
				}
				
				if(haveToAttack)
				{
					return LogicState.Attack;
				}

				break;
			    
			case LogicState.Attack:
				CheckCollision();
				if(isDead)
				{ 
					return LogicState.Die;
				}
				
				if(sprite.IsAnimationDone())
				{
					return LogicState.Idle;
				}
				break;
				
			case LogicState.Die:
				// At the default speed of 4, the wind fades from 1 to 0 in 0.25 seconds.
				currentTriggerAlpha -= Time.deltaTime * suckingTriggerDissapearSpeed;
				if(currentTriggerAlpha < 0)
				{
					currentTriggerAlpha = 0f;
				}
				SetSuckingTriggerAlpha(currentTriggerAlpha);
				
				// Deactivates only once both the death animation and the fade have finished.
				if(sprite.IsAnimationDone() && currentTriggerAlpha <= 0f)
				{
					return LogicState.Disactivated;
				}
				break;
				
			case LogicState.Disactivated:
				break;
		    
			default:
				break;
		}	
		
		return currentState;
	}

	public void ActivateDieState()
	{
		isDead = true;
	}
	
	public override void KillIt(Dying wayToDie)
	{
		base.KillIt(wayToDie);
		
		ActivateDieState();

        ResetVaccumoreMenuRenderer();
	}
	
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
			case LogicState.Idle:
				suckingTrigger.SetSuckingActive(true);

                sprite.SetAnimation("Suck");
                sprite.SetRandomFrame();
				break;
				
			case LogicState.Attack:
				suckingTrigger.SetSuckingActive(true);
                gameWorldManager.StopFx("Vaccumore_suck_low_minigame", GetFxGameObject());
                gameWorldManager.PlayFx("Vaccumore_eats", GetFxGameObject());
                sprite.SetAnimation("Eat");
				// Cleared on entry so Idle does not send it straight back to Attack.
				haveToAttack = false;
				break;
				
			case LogicState.Die:
                // Sucking stays on during Die while the wind fades out. It is switched off only in
                // Disactivated.
                suckingTrigger.SetSuckingActive(true);
                gameWorldManager.StopFx("Vaccumore_suck_low_minigame", GetFxGameObject());
                gameWorldManager.PlayFx("Vaccumore_splat", GetFxGameObject());
                sprite.SetAnimation("Die");

                physicsComponent.Disable();
				break;
			
			case LogicState.Disactivated:
				physicsComponent.Disable();
				suckingTrigger.SetSuckingActive(false);
				sprite.Disable();
				suckingTriggerPhysics.Disable();
				suckingTrigger.renderer.enabled = false;
				break;
				
			default:
				break;
		}
		
		base.ChangeState(newState);
	}
	
	private void SetSuckingTriggerAlpha(float alpha)
	{
		Color c = suckingTrigger.renderer.sharedMaterial.GetColor("_Color");
		suckingTrigger.renderer.sharedMaterial.SetColor("_Color", new Color(c.r, c.g, c.b, alpha));
	}
	
	public void RotateByOrientation()
	{
		// Uses the trigger's physics sizes before any swap below, so the offset is the same for
		// every direction.
		suckingTrigger.transform.localPosition = new Vector3(suckingTriggerPhysics.physicsWidth * 0.075f, suckingTriggerPhysics.physicsHeight * 0.5f + windMarginPositionY, 0f);
		
		switch(pushDirection)
		{
			case Direction.Floor:
				transform.Rotate(new Vector3(0f, 0f, 0f));
				break;
				
			case Direction.Roof:
				transform.Rotate(new Vector3(0f, 0f, 180f));
				break;
			case Direction.Left:
				transform.Rotate(new Vector3(0f, 0f, 90f));
				
				// A 90 or 270 degree turn swaps the axes, so the trigger's width and height are
				// swapped to match.
				float aux = suckingTriggerPhysics.physicsHeight;
				suckingTriggerPhysics.physicsHeight = suckingTriggerPhysics.physicsWidth;
				suckingTriggerPhysics.physicsWidth = aux;
				break;
				
			case Direction.Right:
				transform.Rotate(new Vector3(0f, 0f, 270f));
				
				aux = suckingTriggerPhysics.physicsHeight;
				suckingTriggerPhysics.physicsHeight = suckingTriggerPhysics.physicsWidth;
				suckingTriggerPhysics.physicsWidth = aux;
				break;
		
			default:
				break;
		}
		
		// Stores the rotated transform and the swapped sizes as the trigger's new starting values.
		suckingTriggerPhysics.SaveNewInitialTransform();
		suckingTriggerPhysics.SaveNewInitialDimensions();
		
		suckingTrigger.transform.position = new Vector3(suckingTrigger.transform.position.x,suckingTrigger.transform.position.y,zWindPosition);
	}

    public void FillVaccumoreMenu(bool clearCurrentMenu)
    {
        if (clearCurrentMenu)
        {
            mCurrentVaccumoreMenu.Clear();
        }
        int i = 0;
        // Tops the list up to the manager's menu size. With clearCurrentMenu false, existing
        // entries keep their order and new ones are appended.
        while (mCurrentVaccumoreMenu.Count < objectManager.GetVaccumoreMenuSize())
        {
            mCurrentVaccumoreMenu.Add(objectManager.GenerateOneAliment());
            i++;
        }
        UpdateVaccumoreMenuGraphics();
    }

    public void UpdateVaccumoreMenuGraphics()
    {
        meshElementAlimento1.mesh = GetMeshElementByAliment(mCurrentVaccumoreMenu[0],true) ;
        meshElementAlimento2.mesh = GetMeshElementByAliment(mCurrentVaccumoreMenu[1],false) ;
        meshElementAlimento3.mesh = GetMeshElementByAliment(mCurrentVaccumoreMenu[2], false);
        meshElementAlimento1.renderer.enabled = true;
        meshElementAlimento2.renderer.enabled = true;
        meshElementAlimento3.renderer.enabled = true;
    }

    public void CheckCollision()
    {
        // The cooldown is checked once before the loop, so every object inside in that tick is
        // processed and all of them count as eaten.
        if (mTimerEat > 0.3f)
        {
            for (int i = 0; i < physicsComponent.insideTriggerObjects.Count; i++)
            {
                // While mIronStomach is set, every object scores mPuntos whatever its type, and
                // the menu is left unchanged.
                if (mIronStomach)
                {
                    mGameLogic.SetPuntuation(mPuntos);
                    
                }
                else
                {
                    VD_LogicAlimentVaccumore logicAliment = physicsComponent.insideTriggerObjects[i].GetComponent<VD_LogicAlimentVaccumore>();
                    bool alimentOk = (logicAliment != null) && (mCurrentVaccumoreMenu[0].CompareTo(logicAliment.alimentoName) == 0);
                    if (!alimentOk)
                    {

                        if (physicsComponent.insideTriggerObjects[i].GetComponent<VD_LogicBonusVaccumore>())
                        {
                            // mPuntos is replaced by MultiplicadorOnFire, not multiplied by it.
                            mPuntos = MultiplicadorOnFire;
                            mIronStomach = true;
                            StartCoroutine(DisableVaccumoreMultiplierAndBurn());
                        }
                        else
                        {
                            mGameLogic.SetLife(false);
                        }
                    }
                    else
                    {
                        // Dropping index 0 moves the next entries forward, and the refill appends
                        // one new aliment at the end.
                        mCurrentVaccumoreMenu.RemoveAt(0);
                        FillVaccumoreMenu(false);
                        mGameLogic.SetPuntuation(mPuntos);
                    }
                }
                // Every processed object gets the message, starts the Eat attack and resets the
                // cooldown, whether it scored or cost a life.
                physicsComponent.insideTriggerObjects[i].SendMessageUpwards("ComerAlimento", SendMessageOptions.DontRequireReceiver);
                haveToAttack = true;
                mTimerEat = 0f;
            }
        }
    }

    public void Burning(float perc)
    {
        Color bafaradaColor = new Color(0.89f, 0.77f, 0.21f, 0f);
        // The base colour has alpha 0 and is scaled by perc, so Burning(0) sets all channels to
        // zero.
        sprite.SetColor( bafaradaColor*perc);
    }

   IEnumerator DisableVaccumoreMultiplierAndBurn()
    {
        gameWorldManager.PlayFx("Flower_ambient", GetFxGameObject());
        float mTimer = 0f;
        // Splits TimerIronStomach into three equal phases of weaker glow. With 9 seconds, perc is
        // about 0.8 until 2.97 seconds, about 0.6 until 5.94 seconds, then about 0.4, each varying
        // by ±0.1 with a sine of time.
        while(mTimer < TimerIronStomach)
        {
            if (mTimer < TimerIronStomach * 0.33f)
            {
                Burning(0.8f+ 0.1f*Mathf.Sin(Time.time));
            }
            else if (mTimer < TimerIronStomach * 0.66f)
            {
                Burning(0.6f + 0.1f * Mathf.Sin(Time.time));
            }
            else
            {
                Burning(0.4f + 0.1f * Mathf.Sin(Time.time));
            }
            mTimer += Time.deltaTime;
            yield return null;
        }
        // Clears the colour, ends the bonus phase and restores 100 points per eat.
        Burning(0f);
        mIronStomach = false;
        mPuntos = 100;
        gameWorldManager.StopFx("Flower_ambient", GetFxGameObject());
    }
}

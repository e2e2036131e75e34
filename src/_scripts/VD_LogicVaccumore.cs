/*
 * Drives a wall-mounted enemy that pushes physics objects along one direction through a child wind
 * trigger, eats what that trigger reports, and can be set on fire or killed. Initialize finds the
 * child trigger and the fire checker, gives the trigger a push vector from pushDirection, then
 * rotates the object and its trigger to that direction. The state loop runs Idle → Attack → Idle
 * while alive, and Die → Disactivated after death, checking the fire paint every frame while
 * alive. The fire particles are created lazily the first time burning is detected and are kept in
 * fireParticleList afterwards, so that later burns restart the same particles.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_LogicVaccumore : VD_Logic {

	/// <summary>
	/// Movable solid body; its edge positions anchor the fire particles, and it is disabled when
	/// the object dies.
	/// </summary>
	private VD_PhysicsSolidMovable physicsComponent;
	/// <summary>
	/// Side the wind pushes toward; it sets the push vector, the rotation, gravity inside the
	/// trigger and where the fire spawns.
	/// </summary>
	public Direction pushDirection;
	public float pushForce = 5;

	/// <summary>
	/// Alpha lost per second by the wind sprite while dying; at 4 a fully opaque trigger fades out
	/// in 0.25 s.
	/// </summary>
	public float suckingTriggerDissapearSpeed = 4;
	
	public float zPosition = -6.1f;
	public float zWindPosition = -6.7f;

	private VD_LogicVaccumoreSuckingTrigger suckingTrigger;
	private VD_PhysicsTrigger suckingTriggerPhysics;

	private VD_GraphicsSpriteWithMultipleAtlas sprite;

	private bool isDead;
	/// <summary>
	/// Set by ApplyObjectEffect and read in Idle on the next UpdateState, so eating happens one
	/// update after the hit.
	/// </summary>
	private bool haveToAttack;

	private VD_ColorChecker fireChecker;

	private int accelerationModifierId;
	private float currentTriggerAlpha;

	/// <summary>
	/// Created only when numberOfFireParticles &gt; 0, and Attach/Unattach guard on that same count
	/// before touching it.
	/// </summary>
	protected List<VD_LogicParticleFire> fireParticleList;
	protected List<Vector2> fireSpriteDisplacementList;
	public int numberOfFireParticles= 0;
	public float fireParticleSize = 25;
	public float sizeVariation = 2;
	public float particleDisplacementHeightPerc = 0.4f;
	public float particleDisplacementHeightPercVariation = 0.05f;
	public float xPositionVariation = 2;

	public float windMarginScaleY= 25;
	public float windMarginPositionY= 15;
	
	#region Initialization

	public override void Initialize(){
		physicsComponent = GetComponent (typeof(VD_PhysicsSolidMovable)) as VD_PhysicsSolidMovable;
		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas> ();


		// Only z changes, which sets the draw depth against zWindPosition for the trigger.
		sprite.transform.position = new Vector3 (sprite.transform.position.x, sprite.transform.position.y, zPosition);

		suckingTrigger = GetComponentInChildren<VD_LogicVaccumoreSuckingTrigger> ();
		suckingTriggerPhysics= suckingTrigger.GetComponent<VD_PhysicsTrigger>();
		// The push vector is fixed here from pushDirection and pushForce; editing either later
		// does not reach the trigger.
		suckingTrigger.SetVelocityModifier(CalculateVelocityModifier ());

		// Only a Roof vaccumore turns gravity off inside its wind, so that objects can be lifted
		// upward.
		suckingTrigger.SetDisableGravityInside(pushDirection==Direction.Roof);



		fireChecker = this.transform.FindChild("FireChecker").GetComponent(typeof(VD_ColorChecker)) as VD_ColorChecker;

		// Must run after suckingTrigger, suckingTriggerPhysics and fireChecker are set, because it
		// moves the first and swaps the sizes of the other two.
		RotateByOrientation ();

		base.Initialize ();
		
		if (numberOfFireParticles > 0) {
			fireParticleList= new List<VD_LogicParticleFire>();
			fireSpriteDisplacementList= new List<Vector2>();
		}


	}

	/// <summary>
	/// With force false, fully stopped particles are finished and dropped from the list, while
	/// running ones are told to play their end animation and are kept. With force true, any
	/// existing particles are finished and dropped at once.
	/// </summary>
	public void UnattachFireParticle(bool force){
		if (numberOfFireParticles>0) {
			if(!force){
				// The first particle's state stands for the whole group, since all of them are
				// started and stopped together.
				if(fireParticleList.Count>0 && fireParticleList[0].GetCurrentState()==LogicState.Disactivated){
					for(int i=0; i<numberOfFireParticles; i++) fireParticleList[i].FinishParticle();
				fireParticleList.Clear();
				}else if(fireParticleList.Count>0 && fireParticleList[0].GetCurrentState()!=LogicState.PerformingAnimationEnd) {
					for(int i=0; i<numberOfFireParticles; i++) fireParticleList[i].FinishParticlePerformingAnimation();
				}
			}else{
				if(fireParticleList.Count>0){
					for(int i=0; i<numberOfFireParticles; i++) fireParticleList[i].FinishParticle();
					fireParticleList.Clear();
				}
			}
		}
	}

	/// <summary>
	/// Spawns the fire particles at the edge opposite pushDirection, then restarts any that are
	/// ended or ending.
	/// </summary>
	public void AttachFireParticle()
	{
		if (numberOfFireParticles>0) {
			int i;
			if(fireParticleList.Count==0){
				float leftMargin, separation;
				// Particles are spread over 36 units centered on the edge; with 4 particles
				// separation = 36/3 = 12 and the offsets are -18, -6, 6, 18.
				if(numberOfFireParticles>1){
					leftMargin= -18;
					separation = 36f/(numberOfFireParticles-1);
				}else{
					leftMargin= 0;
					separation = 0;
				}
				
				for(i=0; i<numberOfFireParticles; i++){
					// Middle particles are biggest: with 4 particles numberOfFireParticles/2 is 2
					// by integer division, so i=2 gets 1.0 and i=0 gets 0.5+0.5/3 ≈ 0.67 of
					// fireParticleSize.
					float sizeMul= 0.5f+0.5f*(1.0f/(Mathf.Abs((i) -numberOfFireParticles/2 )+1));
					VD_LogicParticle logicParticle= gameWorldManager.InitParticle(ParticleType.Fire, TextAnchor.UpperCenter, transform.position, Quaternion.identity, fireParticleSize*sizeMul+Random.value*sizeVariation );

					// Only the first particle keeps its sound, so one burning object does not
					// stack several fire sounds.
					if(i>0)
						logicParticle.StopAudio();

					fireParticleList.Add( logicParticle.GetComponent<VD_LogicParticleFire>() );
					fireSpriteDisplacementList.Add(Vector2.zero);
					switch (pushDirection) {
					case Direction.Floor:
						Vector3 bottomCenterPosition= physicsComponent.GetBottomCenterPosition();
						// Each particle sits 20 units past the edge and 0.01 nearer the camera in
						// z; the rotation turns the flame away from the wall.
						fireParticleList[i].transform.position= new Vector3( bottomCenterPosition.x- (leftMargin+separation*(i) + xPositionVariation*(0.5f-Random.value)), bottomCenterPosition.y-20, bottomCenterPosition.z-0.01f ); 
						fireParticleList[i].transform.rotation= Quaternion.Euler(new Vector3(0,0,0)); 
						break;
					case Direction.Right:
						Vector3 centerLeftPosition= physicsComponent.GetCenterLeftPosition();
						fireParticleList[i].transform.position= new Vector3( centerLeftPosition.x-20, centerLeftPosition.y- (leftMargin+separation*(i) + xPositionVariation*(0.5f-Random.value)), centerLeftPosition.z-0.01f ); 
						fireParticleList[i].transform.rotation= Quaternion.Euler(new Vector3(0,0,270)); 
						break;
					case Direction.Left:
						Vector3 centerRightPosition= physicsComponent.GetCenterRightPosition();
						fireParticleList[i].transform.position= new Vector3( centerRightPosition.x+20, centerRightPosition.y- (leftMargin+separation*(i) + xPositionVariation*(0.5f-Random.value)), centerRightPosition.z-0.01f ); 
						fireParticleList[i].transform.rotation= Quaternion.Euler(new Vector3(0,0,90)); 
						break;
					case Direction.Roof:
						Vector3 topCenterPosition= physicsComponent.GetTopCenterPosition();
						fireParticleList[i].transform.position= new Vector3( topCenterPosition.x- (leftMargin+separation*(i) + xPositionVariation*(0.5f-Random.value)), topCenterPosition.y+20, topCenterPosition.z-0.01f ); 
						fireParticleList[i].transform.rotation= Quaternion.Euler(new Vector3(0,0,180)); 
						break;
					}
				}
			}

			// Also runs when the particles already exist, so a fire that was ending after the
			// paint went away lights up again.
			for(i=0; i<numberOfFireParticles; i++){
				if(fireParticleList[i].GetCurrentState()==LogicState.PerformingAnimationEnd || fireParticleList[i].GetCurrentState()==LogicState.Disactivated){
					fireParticleList[i].StartParticle(); 
				}
			}
		}
	}
	private void PlaySuckSound(){
		// Called every Idle update, so the check keeps the loop from restarting each frame.
		if (!gameWorldManager.IsFxPlaying("Vaccumore_suck", GetFxGameObject ())) {
			gameWorldManager.PlayFx("Vaccumore_suck", GetFxGameObject());
		}

	}

	public override void Reset(){
		// Undoes the fade from the Die state; SetSuckingTriggerAlpha writes the shared material,
		// so every renderer using it sees the change.
		currentTriggerAlpha= 1;
		SetSuckingTriggerAlpha(currentTriggerAlpha);

		sprite.Enable ();
		physicsComponent.Enable ();
		suckingTriggerPhysics.Enable ();
		suckingTrigger.renderer.enabled = true;

		isDead = false;
		haveToAttack = false;

		// Forced, so no fire end animation survives a reset.
		UnattachFireParticle(true);

		base.Reset ();
	}

	public void LateReset(){		
		// Sizes the wind sprite from the trigger's width and height, which RotateByOrientation may
		// already have swapped.
		suckingTrigger.SetWindDimensions(pushDirection, windMarginScaleY);
	}
	
	#endregion



	#region Logic

	/// <summary>
	/// Gives a velocity in the push direction, for example Floor with pushForce 5 gives (0, -5, 0)
	/// and Left gives (5, 0, 0).
	/// </summary>
	public Vector3 CalculateVelocityModifier (){
		Vector3 velocityModifier= Vector3.zero;

		switch (pushDirection) {
		case Direction.Floor:
			velocityModifier.y=-pushForce;
			break;
		case Direction.Roof:
			velocityModifier.y=+pushForce;
			break;
		case Direction.Left:
			velocityModifier.x=pushForce;
			break;
		case Direction.Right:
			velocityModifier.x=-pushForce;
			break;
		default:
			break;
		}

		return velocityModifier;
	}

	/// <summary>
	/// perc is handed to the game world manager, which picks the tint for the sprite.
	/// </summary>
	public void Burning(float perc){
		sprite.SetColor (gameWorldManager.GetBurningColor (perc));
	}

	public override void Pause()
	{
		sprite.Pause();
		base.Pause ();
	}
	
	public override void Unpause()
	{
		sprite.Unpause();
		base.Unpause ();
	}

	protected override LogicState UpdateState(){
		switch (currentState) {
		case LogicState.Idle:
			PlaySuckSound();

			// Death takes priority over a pending attack.
			if(isDead){
				return LogicState.Die;
			}else if(haveToAttack){
				return LogicState.Attack;
			}
			CheckBurning();
			break;

		case LogicState.Attack:
			if(isDead){
				return LogicState.Die;
			}else if(sprite.IsAnimationDone()){
				return LogicState.Idle;
			}
			CheckBurning();
			break;

		case LogicState.Die:
			// Clamped at 0 so that the alpha written to the material never goes negative.
			currentTriggerAlpha-= Time.deltaTime*suckingTriggerDissapearSpeed;
			if(currentTriggerAlpha<0) currentTriggerAlpha= 0;
			SetSuckingTriggerAlpha(currentTriggerAlpha);

			// Both the Die animation and the wind fade have to finish before the object is
			// deactivated.
			if(sprite.IsAnimationDone() &&
                currentTriggerAlpha <= 0)
				return LogicState.Disactivated;
			break;

		case LogicState.Disactivated:
			break;
		}

		return currentState;
	}

	/// <summary>
	/// Burning is only decided from the paint under the fire checker; each frame it either keeps
	/// the burn and the fire going or lets the fire end.
	/// </summary>
	public void CheckBurning(){
		fireChecker.StartChecking ();
		if (fireChecker.IsPaintedOfRightColor()) {
			physicsComponent.ActivateBurnThisFrame();
			AttachFireParticle();
		}else{
			UnattachFireParticle(false);
		}
	}

	public void ActivateDieState(){
		isDead = true;
	}

	public override void KillIt(Dying wayToDie)
	{
		base.KillIt (wayToDie);

		// Executed by a box
		if (wayToDie != Dying.Box) {
			ActivateDieState();
		}
	}

	protected override void ChangeState(LogicState newState){
		switch (newState) {
		case LogicState.Idle:
			// Turning sucking on again does not add the push to objects already inside; only newly
			// entering objects get it.
			suckingTrigger.SetSuckingActive(true);

			sprite.SetAnimation("Suck");
			sprite.SetRandomFrame();
			break;

		case LogicState.Attack:
			suckingTrigger.SetSuckingActive(true);

			gameWorldManager.StopFx("Vaccumore_suck", GetFxGameObject());
			gameWorldManager.PlayFx("Vaccumore_eats", GetFxGameObject());

			sprite.SetAnimation("Eat");
			// Cleared so that returning to Idle does not go straight back into Attack.
			haveToAttack= false;
			break;

		case LogicState.Die:
			// Turning sucking off removes the push and the gravity change from objects still
			// inside the trigger.
			suckingTrigger.SetSuckingActive(false);
			suckingTriggerPhysics.Disable();
			suckingTrigger.renderer.enabled= false;

			gameWorldManager.StopFx("Vaccumore_suck", GetFxGameObject());
			gameWorldManager.PlayFx("Vaccumore_splat", GetFxGameObject());
			sprite.SetAnimation("Die");

			physicsComponent.Disable();
			UnattachFireParticle(false);
			break;
		case LogicState.Disactivated:
			physicsComponent.Disable();
			suckingTrigger.SetSuckingActive(false);

			sprite.Disable();
			suckingTriggerPhysics.Disable();
			suckingTrigger.renderer.enabled= false;
			break;
		}
		base.ChangeState(newState);
	}

	/// <summary>
	/// Only the alpha is replaced; the rgb of the current material color is kept.
	/// </summary>
	private void SetSuckingTriggerAlpha(float alpha){
		Color prevColor= suckingTrigger.renderer.sharedMaterial.GetColor("_Color");
		suckingTrigger.renderer.sharedMaterial.SetColor("_Color", new Color(prevColor.r, 
		                                                                    prevColor.g, 
		                                                                    prevColor.b, 
		                                                                    alpha)); 
	}

	
	public void RotateByOrientation(){
		// The trigger is placed before rotating, above the body by half its height plus
		// windMarginPositionY, so the rotation carries it to the pushing side.
		suckingTrigger.transform.localPosition = new Vector3 (suckingTriggerPhysics.physicsWidth * 0.075f, suckingTriggerPhysics.physicsHeight * 0.5f + windMarginPositionY, 0);
		switch (pushDirection) {
		case Direction.Floor:
			transform.Rotate(new Vector3(0,0,0));
			break;
		case Direction.Roof:
			transform.Rotate(new Vector3(0,0,180));
			break;
		case Direction.Left:
			transform.Rotate(new Vector3(0,0,90));
		
			// For sideways directions the trigger's and checker's width and height are swapped to
			// match the 90° or 270° turn.
			float aux= suckingTriggerPhysics.physicsHeight;
			suckingTriggerPhysics.physicsHeight= suckingTriggerPhysics.physicsWidth;
			suckingTriggerPhysics.physicsWidth= aux;

			aux= fireChecker.height;
			fireChecker.height= fireChecker.width;
			fireChecker.width= aux;
			break;

		case Direction.Right:
			transform.Rotate(new Vector3(0,0,270));

			aux= suckingTriggerPhysics.physicsHeight;
			suckingTriggerPhysics.physicsHeight= suckingTriggerPhysics.physicsWidth;
			suckingTriggerPhysics.physicsWidth= aux;

			aux= fireChecker.height;
			fireChecker.height= fireChecker.width;
			fireChecker.width= aux;
			break;
		default:
			break;
		}
		// Saved after the swap and rotation, so what is stored is the oriented transform and size.
		suckingTriggerPhysics.SaveNewInitialTransform ();
		suckingTriggerPhysics.SaveNewInitialDimensions ();
		suckingTrigger.transform.position= new Vector3 (suckingTrigger.transform.position.x, suckingTrigger.transform.position.y, zWindPosition);
	}



	/// <summary>
	/// Kills the touched object and its parents as Sucked, and queues the Eat animation for the
	/// next update.
	/// </summary>
	public void ApplyObjectEffect(VD_Collision col)
	{
		col.otherObject.SendMessageUpwards("KillIt", Dying.Sucked, SendMessageOptions.DontRequireReceiver);
		
		haveToAttack= true;
	}
	
	#endregion

}

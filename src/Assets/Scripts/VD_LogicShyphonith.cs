/*
 * Runs one enemy's behaviour as a state machine: it walks or stands, turns, skids on ice, can fall
 * asleep and breathe, and fires a beam that kills Born when its probe reports a hit. UpdateState
 * returns the next state each step, and ChangeState runs the entry actions for that state before
 * storing it in currentState. The probe is stepped only while the enemy is on the current screen
 * and Born is inside chaseRangeQuad, except during Attack, where it is stepped every frame.
 * chaseRangeQuad holds offsets relative to the physics body on the facing side, so it is rebuilt
 * whenever facing changes. While breathing in its sleep, the enemy puts Born's collision layer in
 * doNotCollisionWith and takes it out again on every exit except to the other breath state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VD_LogicShyphonith : VD_LogicCrawlaggar {

    /// <summary>
    /// Length of the shooting quad along x; RecalculateShootRangeQuad also offsets the quad by half
    /// of it toward the facing side.
    /// </summary>
    public float chaseRangeFront = 200.0f;
    /// <summary>
    /// Countdown used by CheckLost, which lowers it while Born is outside the quad and puts it back
    /// to 1.0 once Born is inside.
    /// </summary>
    public float losingTarget = 1.0f;
    public float timeStatic = 3.0f;
    public float timeAttack = 1.0f;
    public float timeToTurn = 3.0f;
    public float timeToSleep = 2.0f;
    /// <summary>
    /// Frame of the Attack animation at or after which the single kill attempt and beam happen,
    /// once per attack.
    /// </summary>
    public int killBornFrame = 13;
    /// <summary>
    /// Each breath state lasts at least this many seconds, and also until its animation is done.
    /// </summary>
    public float timeBetweenInhaleAndExhale = 1.5f;
    /// <summary>
    /// During Skid, frames below this number block particle unattachment; with 6, frames 0 to 5 are
    /// blocked.
    /// </summary>
    public int unattachParticleSkidFrame = 6;

    public bool antFrameDir;
    /// <summary>
    /// Only x shifts the beam start, with its sign flipped by facing; Reset passes just y and z to
    /// the probe's displacement.
    /// </summary>
    public Vector3 probeShotStartInitialPositionLeft = new Vector3(-40.0f, 0, 0);
    public float probeParticlesSize = 20.0f;
    public float shootWidth = 10.0f;
    /// <summary>
    /// Accumulator for TimeHappened, wrapped back to 0 every timeStatic seconds.
    /// </summary>
    private float timeCount;
    /// <summary>
    /// Accumulator for TimeAttackExpired, wrapped back to 0 every timeAttack seconds.
    /// </summary>
    private float timeCAttack;
    private VD_LogicTrigger awakeTrigger;
    private VD_ProbeShot probe;
    private VD_LogicShyphonithShoot shoot;

    public bool staticShyphonith;
    public bool turnableShyphonith;
    /// <summary>
    /// Idle countdown before turning; Reset sets it to 0, so the first countdown step in Idle after
    /// a reset reaches zero at once.
    /// </summary>
    private float totTimeToTurn;
    public bool sleeperShyphonith;
    /// <summary>
    /// Idle countdown before falling asleep; also zeroed by Reset, so a sleeper starts SleepStart
    /// on its first countdown step.
    /// </summary>
    private float totTimeToSleep;
    /// <summary>
    /// Seconds spent in the current breath state; zeroed when either breath state is entered.
    /// </summary>
    private float currentTimeBetweenInhaleAndExhale;
    /// <summary>
    /// Born's collision layer, read after base.Initialize and added to or removed from
    /// doNotCollisionWith around sleep.
    /// </summary>
    private CollisionLayer bornPhysicsLayer;
    /// <summary>
    /// Set when the kill attempt fires; Attack can only end after it is true, and ChangeState
    /// clears it on each new attack.
    /// </summary>
    private bool triedToKill;
    /// <summary>
    /// Starts true on entering Attack and takes the probe result whenever the probe reports
    /// ResultsCalculated; it decides at killBornFrame whether Born is killed.
    /// </summary>
    private bool lastProbeResult;

	/// <summary>
	/// Order matters: physicsComponent must be found before the awake trigger, the probe parameters
	/// and the range quad, which all read it, and gameWorldManager before the probe is pointed at
	/// Born's physics.
	/// </summary>
	public override void Initialize() {
        physicsComponent = GetComponentInChildren(typeof(VD_PhysicsCharacter)) as VD_PhysicsCharacter; 
        awakeTrigger = physicsComponent.transform.FindChild("AwakeTrigger").GetComponent<VD_LogicTrigger>();
        gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
        probe = transform.parent.GetComponentInChildren<VD_ProbeShot>();
        probe.SetProbeParameters(physicsComponent.transform, gameWorldManager.GetBorn().GetBornPhysics());
        probe.particleSize = probeParticlesSize;
        // First quad, built from the facing the physics body starts with.
        chaseRangeQuad = RecalculateShootRangeQuad();
        patrol = GetComponent(typeof(VD_Patrol)) as VD_Patrol;
        shoot = GetComponentInChildren(typeof(VD_LogicShyphonithShoot)) as VD_LogicShyphonithShoot;
        // Countdowns start full here; Reset later sets them to 0 instead.
        totTimeToTurn = timeToTurn;
        totTimeToSleep = timeToSleep;


        base.Initialize();
        bornPhysicsLayer = gameWorldManager.GetBorn().GetBornPhysics().collisionLayer;
    }

    private void PlayWalkSound() {
        // The check keeps calls made every walking frame from restarting a sound that is already
        // playing.
        if (!gameWorldManager.IsFxPlaying("Shyphonith_walk", GetFxGameObject())) {
            gameWorldManager.PlayFx("Shyphonith_walk", GetFxGameObject());
        }
    }
    
    /// <summary>
    /// Empty: this enemy's walking is heard through PlayWalkSound, which the walking states call
    /// directly.
    /// </summary>
    protected override void PlayWalkFx() {
    }

    /// <summary>
    /// Builds the quad from the current facing. With the default 200 the offset is (+100, 0, 0)
    /// when looking right and (-100, 0, 0) when looking left, with width 200 and height
    /// chaseVisualHeightRange.
    /// </summary>
    private VD_Quad RecalculateShootRangeQuad() {
        VD_Quad quad;
        if (physicsComponent.isLookingRight) {
            quad = new VD_Quad(new Vector3(chaseRangeFront * 0.5f, 0, 0), chaseRangeFront, chaseVisualHeightRange);
        } else {
            quad = new VD_Quad(new Vector3(-chaseRangeFront * 0.5f, 0, 0), chaseRangeFront, chaseVisualHeightRange);
        }
        return quad;
    }

    private void UpdateProbe() {
        // IsInSawRange needs both the enemy on the current screen and Born inside the facing-side
        // quad.
        bool isNearScreen = IsInSawRange(gameWorldManager.GetBornPosition());

        if (isNearScreen) {
            probe.UpdateProbe();
        }
    }

    public override void Reset() {
        // Zeroed rather than refilled, so the first Idle countdown step after a reset turns or
        // sleeps at once.
        totTimeToSleep = 0;
        totTimeToTurn = 0;

        shoot.ForceHide();
        // The probe origin goes back to a zero x offset, keeping only the y and z of the
        // configured start.
        probe.SetFromTransformDisplacement(new Vector3(0, probeShotStartInitialPositionLeft.y, probeShotStartInitialPositionLeft.z));
        base.Reset();
    }

	/// <summary>
	/// Each case returns a new state to switch to, or falls through to return currentState when
	/// nothing changes this step.
	/// </summary>
	protected override LogicState UpdateState() {
		switch(currentState) {
            case LogicState.Disactivated: 
                break;
            case LogicState.DieByFalling:
                // A fall skips any animation and disables on the next step.
                return LogicState.Disactivated;
		    case LogicState.Die: 
			    // Waits for the Die animation before disabling.
			    if (sprite.IsAnimationDone()) {
				    return LogicState.Disactivated;
			    }
			    break;
		    case LogicState.Walk:
                // Facing is sampled before the movement calls, so that if a direction change is
                // detected below, ForceDirection gets the facing from the start of this frame.
                bool lookingRight = physicsComponent.isLookingRight;

                PlayWalkSound();

                // Movement runs before the checks, so the transitions below see this frame's
                // position and contact with Born.
                UpdateProbe();
                UpdateIsAtBorder();
                StopIfBorder();
                DoWalkMovement();
                KillBornIfCollided();

                // Checks run in priority order: death, falling, ice, change of direction, then a
                // probe hit.
                if (isDead) {
                    // Every exit from walking stops the walk sound that PlayWalkSound keeps going.
                    gameWorldManager.StopFx("Shyphonith_walk", GetFxGameObject());
                    return LogicState.Die;
                } else if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
                    return LogicState.DieByFalling;
                } else if (physicsComponent.IsOverIce()) {
                    gameWorldManager.StopFx("Shyphonith_walk", GetFxGameObject());
                    return LogicState.IceWalkLoop;
                } else if(physicsComponent.HasChangedDirection()) {
                    gameWorldManager.StopFx("Shyphonith_walk", GetFxGameObject());
                    if (lookingRight) {
                        ForceDirection(MoveDirection.Right);
                    } else {
                        ForceDirection(MoveDirection.Left);
                    }
                    return LogicState.Idle;
                } else if (probe.GetProbeResult() && !HasCollidedWithBorn()) {
                    gameWorldManager.StopFx("Shyphonith_walk", GetFxGameObject());
                    return LogicState.Attack;
                }
			    break;
            case LogicState.SleepStart:
                // While falling asleep it can still kill on contact, die, fall or be woken.
                KillBornIfCollided();
                if (isDead) {
                    return LogicState.Die;
                } else if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
                    return LogicState.DieByFalling;
                } else if (CheckIfWake()) {
                    return LogicState.Wake;
                } else if (sprite.IsAnimationDone()) {
                    // Once the falling-asleep animation ends, the inhale/exhale cycle starts.
                    return LogicState.SleepInhale;
                }
                break;
            case LogicState.SleepInhale:
                KillBornIfCollided();
                // Time is added before the checks, so the frame that leaves still counts toward
                // the total.
                currentTimeBetweenInhaleAndExhale += Time.deltaTime;
                if (isDead) {
                    // The Born layer added on entering a breath state is taken out on every exit
                    // except to the other breath state; otherwise the enemy would keep ignoring
                    // collisions with Born after waking or dying.
                    physicsComponent.doNotCollisionWith.Remove(bornPhysicsLayer);
                    return LogicState.Die;
                } else if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
                    physicsComponent.doNotCollisionWith.Remove(bornPhysicsLayer);
                    return LogicState.DieByFalling;
                } else if (CheckIfWake()) {
                    physicsComponent.doNotCollisionWith.Remove(bornPhysicsLayer);
                    return LogicState.Wake;
                } else if (sprite.IsAnimationDone() && currentTimeBetweenInhaleAndExhale >= timeBetweenInhaleAndExhale) {
                    return LogicState.SleepExhale;
                }
                break;
            case LogicState.SleepExhale:
                KillBornIfCollided();
                currentTimeBetweenInhaleAndExhale += Time.deltaTime;
                if (isDead) {
                    physicsComponent.doNotCollisionWith.Remove(bornPhysicsLayer);
                    return LogicState.Die;
                } else if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
                    physicsComponent.doNotCollisionWith.Remove(bornPhysicsLayer);
                    return LogicState.DieByFalling;
                } else if (CheckIfWake()) {
                    physicsComponent.doNotCollisionWith.Remove(bornPhysicsLayer);
                    return LogicState.Wake;
                } else if (sprite.IsAnimationDone() && currentTimeBetweenInhaleAndExhale >= timeBetweenInhaleAndExhale) {
                    return LogicState.SleepInhale;
                }
                break;
            // Walking on ice: unlike Walk, a change of direction here goes to Skid instead of
            // Idle.
            case LogicState.IceWalkLoop:
                PlayWalkSound();

                UpdateProbe();
                StopIfBorder();
                DoWalkMovement();
                KillBornIfCollided();
                if (isDead) {
                    gameWorldManager.StopFx("Shyphonith_walk", GetFxGameObject());
                    return LogicState.Die;
                } else if(physicsComponent.IsOverOutOfTerrainElapsedTime()) {
                    gameWorldManager.StopFx("Shyphonith_walk", GetFxGameObject());
                    return LogicState.DieByFalling;
                } else if(!physicsComponent.IsOverIce()) {
                    gameWorldManager.StopFx("Shyphonith_walk", GetFxGameObject());
                    return LogicState.Walk;
                } else if(physicsComponent.HasChangedDirection()) {
                    gameWorldManager.StopFx("Shyphonith_walk", GetFxGameObject());
                    return LogicState.Skid;
                } else if(probe.GetProbeResult() && !HasCollidedWithBorn()) {
                    gameWorldManager.StopFx("Shyphonith_walk", GetFxGameObject());
                    // Movement is stopped on the transition frame so ice momentum ends as the
                    // attack starts.
                    StopMovement();
                    return LogicState.Attack;
                }
                break;
            // Leaves when the Turn animation ends: static ones go back to Idle, mobile ones to
            // Walk.
            case LogicState.Turn:
                KillBornIfCollided();
                if (isDead) {
                    return LogicState.Die;
                } else if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
                    return LogicState.DieByFalling;
                } else if (staticShyphonith && sprite.IsAnimationDone()) {
                    return LogicState.Idle;
                } else if (!staticShyphonith && sprite.IsAnimationDone()) {
                    return LogicState.Walk;
                }
                break;
            case LogicState.Skid:
                KillBornIfCollided();
                // The skid holds the body still while the animation plays.
                StopMovement();
                // Recomputed each frame from the animation frame; every exit below clears it so
                // the block never outlasts the skid.
                physicsComponent.SetBlockUnattachParticle(sprite.GetCurrentFrame() < unattachParticleSkidFrame);

                if (isDead) {
                    physicsComponent.SetBlockUnattachParticle(false);
                    return LogicState.Die;
                } else if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
                    physicsComponent.SetBlockUnattachParticle(false);
                    return LogicState.DieByFalling;
                } else if (staticShyphonith) {
                    physicsComponent.SetBlockUnattachParticle(false);
                    if (sprite.IsAnimationDone()) {
                        return LogicState.Idle;    
                    }
                } else {
                    // Mobile ones resume ice walking if still on ice, otherwise normal walking.
                    if (physicsComponent.IsOverIce() && sprite.IsAnimationDone()) {
                        physicsComponent.SetBlockUnattachParticle(false);
                        return LogicState.IceWalkLoop;
                    } else if (sprite.IsAnimationDone()) {
                        physicsComponent.SetBlockUnattachParticle(false);
                        return LogicState.Walk;
                    }
                }
                break;
		    // Static or waiting, it stands still, watches through the probe and counts down to
		    // sleeping or turning.
		    case LogicState.Idle:
                UpdateProbe();
                KillBornIfCollided();
                StopMovement();

                if (isDead) {
                    return LogicState.Die;
                } else if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
                    return LogicState.DieByFalling;
                } else if (probe.GetProbeResult() && !HasCollidedWithBorn()) {
                    return LogicState.Attack;
                } else if (sleeperShyphonith && !isBurning) {
                    totTimeToSleep-= Time.deltaTime;
                    if(totTimeToSleep <= 0) {
                        totTimeToSleep = timeToSleep;
                        return LogicState.SleepStart;
                    } else if(probe.GetProbeResult() && !HasCollidedWithBorn()) {
                        return LogicState.Attack;
                    }
                } else if (!staticShyphonith) {
                    totTimeToTurn-=Time.deltaTime;
                    if (totTimeToTurn <= 0) {
                        totTimeToTurn = timeToTurn;
                        // Mobile ones flip facing here before Turn; static ones are flipped in
                        // ChangeState when Turn is entered.
                        ForceChangeDirection();
                        return LogicState.Turn;
                    }
                } else if (staticShyphonith && turnableShyphonith) {
                    totTimeToTurn-= Time.deltaTime;
                    if (totTimeToTurn <= 0) {
                        totTimeToTurn = timeToTurn;
                        return LogicState.Turn;
                    } else if (sleeperShyphonith && !isBurning) {
                        totTimeToSleep-= Time.deltaTime;
                        if (totTimeToSleep <= 0) {
                            totTimeToSleep = timeToSleep;
                            return LogicState.SleepStart;
                        }
                    } 
                }
                
                // If facing changed while idle, the animation and range quad are refreshed to
                // match.
                if (physicsComponent.HasChangedDirection()) {
                    sprite.SetAnimation("Idle", physicsComponent.isLookingRight);
                    chaseRangeQuad = RecalculateShootRangeQuad();
                }
                StopMovement();
			    break;
		    case LogicState.Attack:
                // The probe is stepped every frame here, whatever the range, so its result keeps
                // updating during the shot.
                probe.UpdateProbe();
                StopMovement();
                KillBornIfCollided();
                if (isDead) {
                    // Slow mode is switched on when Attack is entered, so every exit switches it
                    // off.
                    probe.SetSlowMode(false);
                    return LogicState.Die;
                }
                if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
                    probe.SetSlowMode(false);
                    return LogicState.DieByFalling;
                }
                if (physicsComponent.IsSliding()) {
                    probe.SetSlowMode(false);
                    return LogicState.SlideLoop;
                }
                if (physicsComponent.IsStickedNotFloor()) {
                    probe.SetSlowMode(false);
                    return LogicState.StickedLoop;
                }
                // Attack ends only after the kill attempt has fired and the animation is done;
                // mobile ones then walk, static ones idle.
                if (sprite.IsAnimationDone() && triedToKill) {
                    probe.SetSlowMode(false);
                    if(!staticShyphonith) {
                        return LogicState.Walk;
                    }
                    return LogicState.Idle;
                }

                if (probe.GetCurrentState() == LogicState.ResultsCalculated) {
                    // Because lastProbeResult starts true, the kill still goes ahead at
                    // killBornFrame if the probe has not finished calculating by then.
                    lastProbeResult = probe.GetProbeResult();
                }

                // Fires once per attack at the first frame at or past killBornFrame, for example
                // frame 13 with the default.
                if(!triedToKill && sprite.GetCurrentFrame() >= killBornFrame) {
                    triedToKill = true;
                    // By default the beam ends at the probe's final ray position; on a hit, Born
                    // receives KillIt and the beam ends at the target instead.
                    Vector3 target = probe.GetFinalRayPosition();
                    if (lastProbeResult) {
                        gameWorldManager.GetBorn().SendMessageUpwards("KillIt", Dying.Normal);
                        target = probe.GetTargetPosition(); 
                    }
                    Vector3 initial;
                    // With the default x of -40, the start is ray x + 40 when looking right and
                    // ray x - 40 when looking left.
                    if (physicsComponent.isLookingRight) {
                        initial = new Vector3(probe.GetInitialRayPosition().x - probeShotStartInitialPositionLeft.x,
                                              probe.GetInitialRayPosition().y,
                                              probe.GetInitialRayPosition().z);
                    } else {
                        initial = new Vector3(probe.GetInitialRayPosition().x + probeShotStartInitialPositionLeft.x,
                                              probe.GetInitialRayPosition().y,
                                              probe.GetInitialRayPosition().z);
                    }
                    // The beam's z is the sprite's z plus 0.01, so it does not share the sprite's
                    // depth.
                    shoot.SetDimensions(initial,
                                        target,
                                        shootWidth,
                                        sprite.transform.position.z + 0.01f);
                    // Show sets the beam to full alpha, and Hide at once starts its fade, so it is
                    // seen as a flash that fades away.
                    shoot.Show();
                    shoot.Hide();
                }
			    break;
            case LogicState.Wake:
                KillBornIfCollided();
                if (isDead) {
                    return LogicState.Die;
                } else if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
                    return LogicState.DieByFalling;
                } else if (sprite.IsAnimationDone()) {
                    return LogicState.Idle;
                }
                break;
            default:
			    // Any state without a case is logged and kept unchanged.
			    Debug.Log("ERROR " + name + " State not recognized! " + currentState);
			    break;
		    }
		return currentState;
	}

	/// <summary>
	/// Entry actions run before currentState is assigned at the end, so checks of currentState
	/// inside still see the state being left.
	/// </summary>
	protected override void ChangeState(LogicState newState) {
		switch (newState) {
            case LogicState.Walk:
                PlayWalkSound();
                sprite.SetAnimation("Walk", !physicsComponent.isLookingRight);
                // The patrol node is reset only when walking starts from a state that was not
                // walking, so moving between Walk and IceWalkLoop keeps the current node.
                if (currentState != LogicState.IceWalkLoop && currentState != LogicState.Walk) {
                    patrol.SetNodeWithCurrentDirection(physicsComponent.transform.position, physicsComponent.isLookingRight);
                }
                // Facing may differ from when the quad was last built, so it is rebuilt on every
                // walking entry.
                chaseRangeQuad = RecalculateShootRangeQuad();
                break;
            case LogicState.IceWalkLoop:
                PlayWalkSound();
                sprite.SetAnimation("Walk", !physicsComponent.isLookingRight);
                if (currentState != LogicState.IceWalkLoop && currentState != LogicState.Walk) {
                    patrol.SetNodeWithCurrentDirection(physicsComponent.transform.position, physicsComponent.isLookingRight);
                }
                chaseRangeQuad = RecalculateShootRangeQuad();
                break;
            case LogicState.Turn:
                gameWorldManager.PlayFx("Shyphonith_turn", GetFxGameObject());
                // Only static ones flip here; mobile ones were already flipped in Idle before Turn
                // was returned.
                if (staticShyphonith) {
                    ForceChangeDirection();
                }
                sprite.SetAnimation("Turn", physicsComponent.isLookingRight);
                chaseRangeQuad = RecalculateShootRangeQuad();
                break;
            case LogicState.Skid:
                gameWorldManager.PlayFx("Shyphonith_turn", GetFxGameObject());
                if (staticShyphonith) {
                    ForceChangeDirection();
                }
                sprite.SetAnimation("Skid", physicsComponent.isLookingRight);
                // Skid is entered after a change of direction, so the quad is rebuilt for the new
                // facing.
                chaseRangeQuad = RecalculateShootRangeQuad();
                break;
		    case LogicState.Attack:
                // Slow mode lasts for the whole attack; UpdateState switches it off on each exit.
                probe.SetSlowMode(true);
                gameWorldManager.PlayFx("Shyphonith_shoot", GetFxGameObject());
                sprite.SetAnimation("Attack", !physicsComponent.isLookingRight);
                // Per-attack flags: no attempt made yet, and a hit assumed until the probe reports
                // otherwise.
                triedToKill = false;
                lastProbeResult = true;
			    break;
            case LogicState.Wake:
                // Physics is enabled and collisions are checked at once, so Born standing on the
                // enemy when it wakes is killed this frame.
                physicsComponent.Enable();
                physicsManager.CheckCollisionsForNewEnabledObject(physicsComponent);
                KillBornIfCollided();
                gameWorldManager.PlayFx("Shyphonith_turn", GetFxGameObject());
                sprite.SetAnimation("Wake", !physicsComponent.isLookingRight);
                break;
            case LogicState.SleepStart:
                sprite.SetAnimation("FallSleep", !physicsComponent.isLookingRight);
                break;
            case LogicState.SleepExhale:
                physicsComponent.Enable();
                // Added only when absent, so repeated breaths do not stack duplicate entries for
                // the single Remove on exit.
                if (!physicsComponent.doNotCollisionWith.Contains(bornPhysicsLayer)) {
                    physicsComponent.doNotCollisionWith.Add(bornPhysicsLayer);
                }
                // Restarts the minimum breath time counted in UpdateState.
                currentTimeBetweenInhaleAndExhale = 0;
                sprite.SetAnimation("SleepExhale", !physicsComponent.isLookingRight);
                gameWorldManager.PlayFx("Shyphonith_exhale", GetFxGameObject());
                break;
            case LogicState.SleepInhale:
                physicsComponent.Enable();
                if (!physicsComponent.doNotCollisionWith.Contains(bornPhysicsLayer)) {
                    physicsComponent.doNotCollisionWith.Add(bornPhysicsLayer);
                }
                currentTimeBetweenInhaleAndExhale = 0;
                sprite.SetAnimation("SleepInhale", !physicsComponent.isLookingRight);
                gameWorldManager.PlayFx("Shyphonith_inhale", GetFxGameObject());
                break;
		    case LogicState.Die:
                // Dying turns off physics and the probe; DieByFalling below turns off only the
                // probe.
                physicsComponent.Disable();
                probe.Disactivate();
			    sprite.SetAnimation("Die", !physicsComponent.isLookingRight);
                gameWorldManager.PlayFx("Crawlaggar_dies", GetFxGameObject());
			    break;
            case LogicState.DieByFalling:
                probe.Disactivate();
                gameWorldManager.PlayFx("Crawlaggar_dies", GetFxGameObject());
                break;
		    case LogicState.Disactivated:
			    // Final state: the sprite and physics are both turned off.
			    sprite.Disable();
			    physicsComponent.Disable();
			    break;
            case LogicState.Idle:
                sprite.SetAnimation("Idle", !physicsComponent.isLookingRight);
                // Idle can follow a turn or a skid, so the quad is rebuilt for the current facing.
                chaseRangeQuad = RecalculateShootRangeQuad();
                break;
            default:
                break;
		}
		currentState = newState;
	}
	
	/// <summary>
	/// Reports Born as lost only after it has stayed outside the quad long enough for losingTarget
	/// to drop below zero. From 1.0, at 0.02 s per frame, that is the 51st frame outside, and being
	/// seen again restores 1.0.
	/// </summary>
	private bool CheckLost (Vector3 preyPosition) {
        bool contains = chaseRangeQuad.IsPointInsideQuad(preyPosition - physicsComponent.transform.position);
        if (!contains) {
            losingTarget-= Time.deltaTime;
        }
		if (contains) {
            losingTarget = 1.0f;
			return false;
		} else if (!contains && losingTarget < 0.0f) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Adds frame time and returns true once timeStatic is reached, resetting to 0 so any overshoot
	/// is dropped.
	/// </summary>
	private bool TimeHappened() {
		timeCount = timeCount + Time.deltaTime;
		if (timeCount >= timeStatic) {
			timeCount = 0;
			return true;		
		} else {
			return false;		
		}
	}
	
	/// <summary>
	/// Same pattern as TimeHappened, timed by timeAttack.
	/// </summary>
	private bool TimeAttackExpired() {
		timeCAttack = timeCAttack + Time.deltaTime;
		if (timeCAttack >= timeAttack) {
			timeCAttack = 0;
			return true;		
		} else {
			return false;		
		}
	}

    protected bool CheckIfWake() {
        // && binds tighter than ||, so burning alone wakes; otherwise Born must be on the same
        // screen and the awake trigger active.
        return  isBurning || 
                screenManager.SameScreen(physicsComponent.transform.position, gameWorldManager.GetBornPosition()) && 
                awakeTrigger.IsActivated();
    }

    /// <summary>
    /// Divides horizontal velocity by 3 and keeps y and z, for example an x of 9 becomes 3.
    /// </summary>
    protected void BreakForSkiding() {
        Vector3 vel = physicsComponent.GetVelocity();
        physicsComponent.SetVelocity(new Vector3(physicsComponent.GetVelocity().x / 3.0f, vel.y, vel.z));
    }

    private bool IsInSawRange(Vector3 preyPosition) {
        bool shyInsideCam;
        if (physicsComponent != null) {
            // The enemy's own position is tested against the current screen quad with its added
            // sides.
            shyInsideCam = screenManager.GetCurrentScreen().quadWithAddedSides.IsPointInsideQuad(physicsComponent.transform.position);
        } else {
            shyInsideCam = false;
        }
        // Born's position is turned into an offset from the body to match the quad's relative
        // coordinates.
        bool bornInsideShyRange = chaseRangeQuad.IsPointInsideQuad(preyPosition - physicsComponent.transform.position);

        return shyInsideCam && bornInsideShyRange;
    }

    /// <summary>
    /// Same quad test as IsInSawRange, without the screen condition.
    /// </summary>
    private bool IsInShootRange(Vector3 preyPosition) {
        bool bornInsideShyRange = chaseRangeQuad.IsPointInsideQuad(preyPosition - physicsComponent.transform.position);
        return bornInsideShyRange;
    }
}

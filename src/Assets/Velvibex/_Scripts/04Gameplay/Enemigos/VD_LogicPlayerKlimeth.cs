using System;
using UnityEngine;

public class VD_LogicPlayerKlimeth : VD_LogicWithGraphicsDisplacementController 
{
	protected VD_PhysicsManager physicsManager;												// Gestor de fisicas.
	protected VD_PhysicsCharacter physicsComponent;											// Fisica.
    protected VD_GraphicsSpriteWithMultipleAtlas sprite;									// Grafica.

	private VD_MiniGameController minigameController;										// Controlador del minijuego.

	// Bordes del jugador.
	protected bool isAtBorderLeft;
	protected bool isAtBorderRight;

	//Se actualiza cada n frames.
	private int currentToughUpdateFrame;													// Frame actual.


	public int numParticlesCreated = 3;                                                     // Numero de particulas creadas cuando la IA realiza la animacion de muerte.
	
	protected bool isDead;																	// Indica si el personaje ha muerto o no.
	private VD_Quad removePaintingsQuad = VD_Quad.NotInitialized;							// Contiene la zona en la que se deberían fundir las pinturas del terreno
	private VD_BrushManager brushManager;													// Gestor de pintura
	public float zPositionRespawnWhenDeadParticles = -6.1f;									// Posicion Z de las particulas cuando la IA ha muerto. De esta forma aparece delante 
																							// de la misma.

	private Vector3 mInitialPosition;
	private int turnTimes;
	private bool hasBeenUnpaused;															// Indica si se ha reactivado la escena tras realizar una pausa.
	private bool isSpritePaused;															// Indica si el sprite se ha parado o esta activado actualmente.                      

	//ANIMACION
	public int killBornFrame = 8;
	public float removePaintQuadSizeX;
	public float removePaintQuadSizeY;
	public Vector3 removePaintQuadSizeDisplacement;
	public int totalTurnTimes = 4;
	bool activateAlert;																		// Controla la activacion de la alarma.


	#region StartUp Section

	public override void Initialize()
	{
		base.Initialize();

		physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
		physicsComponent = GetComponentInChildren(typeof(VD_PhysicsCharacter)) as VD_PhysicsCharacter;
		sprite = transform.GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>();

		currentToughUpdateFrame = gameWorldManager.GetInitialToughUpdateFrame();

		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;

		minigameController = FindObjectOfType(typeof(VD_MiniGameController)) as VD_MiniGameController;

		mInitialPosition = physicsComponent.transform.position;
	}

	public override void Reset()
	{
		physicsComponent.Enable();
		sprite.Enable();

		// Inicializar variables locales
		isAtBorderLeft = false;
		isAtBorderRight = false;
		isDead = false;
		
        // Un estado por defecto.
        hasBeenUnpaused = false;
		isSpritePaused = false;

		activateAlert = false;

		physicsComponent.transform.position = mInitialPosition;

		base.Reset();
	}

	#endregion

	#region Private Functions ******************************************

	private void PlayWalkSound()
	{
		if (!gameWorldManager.IsFxPlaying("Klimeth_walk", GetFxGameObject()))
		{
			gameWorldManager.PlayFx("Klimeth_walk", GetFxGameObject());
		}
	}
	
	/// <summary>
	/// Kill the Player Klimeth. Aditionaly, we make a call to the minigame logic about the end of this minigame.
	/// </summary>
	public void KillIt()
	{
		isDead = true;
	}

	private VD_Quad CalculateRemoveQuad(bool lookingRight)
	{
		if (lookingRight)
		{
			return new VD_Quad(new Vector3(removePaintQuadSizeDisplacement.x, removePaintQuadSizeDisplacement.y, removePaintQuadSizeDisplacement.z), removePaintQuadSizeX, removePaintQuadSizeY);
		}

		return new VD_Quad(new Vector3(-removePaintQuadSizeDisplacement.x, removePaintQuadSizeDisplacement.y, removePaintQuadSizeDisplacement.z), removePaintQuadSizeX, removePaintQuadSizeY);
	}

	#endregion

	#region Gameplay Function ******************************************

    /// <summary>
    /// Reanuda el Logico.
    /// </summary>
    public override void Unpause()
    {
        base.Unpause();
        this.hasBeenUnpaused = this.isSpritePaused;
    }

	/// <summary>
	///  Actualiza el estado del logico. Se llama desde Update().
	/// </summary>
	/// <returns>Estado del logico</returns>
	protected override LogicState UpdateState()
	{
		// Actualizar contador que calcula frames en los que se aplican calculos pesados.
		UpdateToughUpdateFrame();

		if (isDead && currentState != LogicState.Die)
		{
			return LogicState.Die;
		}

		// Cambiar al siguiente estado (dependiendo del estado actual)
		switch (currentState)
		{
			case LogicState.InitIdle:
                sprite.Pause();
                this.isSpritePaused = true;
				
				return LogicState.Idle;
			
			case LogicState.Idle:
			{
                if (hasBeenUnpaused)
                {
                    hasBeenUnpaused = false;
                    this.sprite.Pause();
                    this.isSpritePaused = true;
                }
				
				if(activateAlert)
				{
					return LogicState.Alert;
				}
				
				if((sprite.GetCurrentFrame() >= 8) && (sprite.GetCurrentAnimation().CompareTo("Walk") == 0))
				{
					sprite.SetAnimation("Walk", !physicsComponent.isLookingRight);
					gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
                    this.sprite.Pause();
                    this.isSpritePaused = true;
				}
				else if(sprite.IsAnimationDone())
				{
					sprite.SetAnimation("Walk", !physicsComponent.isLookingRight);
					gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
                    this.sprite.Pause();
                    this.isSpritePaused = true;
                }
                if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				else if (physicsComponent.HasTriedToMove())
				{
					return LogicState.Walk;
				}
			} break;

			case LogicState.Walk:
				UpdateIsAtBorder();

				// Cambiar los colores de las baldosas que pasan por delante de Klimeth.
				DeleteAPaint();

				PlayWalkSound();
				
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				else if(!physicsComponent.HasTriedToMove())
				{
					return LogicState.Idle;
				}

				break;

			case LogicState.Turn:
				//Cambiar los colores de las baldosas que pasan por delante de Klimeth.
				DeleteAPaint();

				PlayWalkSound();
				
				if(sprite.IsAnimationDone())
				{	
					if(physicsComponent.HasTriedToMove())
					{
						return LogicState.Walk;
					}
					else
					{
						return LogicState.Idle;
					}
				}
				else
				{
					if(physicsComponent.HasChangedDirection())
					{
						sprite.ReverseAnimation(physicsComponent.isLookingRight);
					}
				}

				break;
			
			case LogicState.Die:
                if (sprite.IsAnimationDone())
                {
					sprite.Disable();
                }
				break;

			case LogicState.Alert:
				PlayWalkSound();
				if(sprite.IsAnimationDone())
				{
					turnTimes = turnTimes + 1;
					if(turnTimes < totalTurnTimes)
					{
						sprite.SetAnimation("Walk");
						sprite.SetAnimation("Turn", (turnTimes % 2) == 0);
					}
					else
					{
						gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
						return LogicState.Idle;
					}
				}
				break;

			default:break;
		}

		return currentState;
	}
	
	public void ActivateAlertState()
	{
		activateAlert = true;
	}
	
	/// <summary>
	/// Works as the changeState that can be found in the Start step. Changes state and calles the function associated with it.
	/// </summary>
	/// <param name="newState"></param>
	protected override void ChangeState(LogicState newState)
	{
		// Código de inicialización al cambiar de estado
		switch (newState)
		{
			case LogicState.InitIdle:
				removePaintingsQuad = CalculateRemoveQuad(physicsComponent.isLookingRight);
				sprite.SetAnimation("Walk", !physicsComponent.isLookingRight);
                sprite.Pause();
                this.isSpritePaused = true;
				break;

			case LogicState.Idle:
				removePaintingsQuad = CalculateRemoveQuad(physicsComponent.isLookingRight);
				break;

			case LogicState.Alert:
				sprite.SetAnimation("Turn", !physicsComponent.isLookingRight);
                turnTimes = 0;
                sprite.Unpause();
                this.isSpritePaused = false;
				activateAlert = false;
				break;

			case LogicState.Walk:
				removePaintingsQuad = CalculateRemoveQuad(physicsComponent.isLookingRight);

				gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
				PlayWalkSound();

				sprite.SetAnimation("Walk", !physicsComponent.isLookingRight);
                sprite.Unpause();
                this.isSpritePaused = false;
				break;

			case LogicState.Turn:
				gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
				PlayWalkSound();
				sprite.SetAnimation("Turn", physicsComponent.isLookingRight);
                sprite.Unpause();
                this.isSpritePaused = false;
                break;

			case LogicState.Die:
                physicsComponent.SetForceUnattachAllParticles(true);
                physicsComponent.Disable();
				sprite.SetAnimation("Die", !physicsComponent.isLookingRight);
				gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
				gameWorldManager.PlayFx("Klimeth_dies", GetFxGameObject());
                sprite.Unpause();
                this.isSpritePaused = false;
                minigameController.FinishMinigame();
				break;

			default:break;
		}

		currentState = newState;
	}

	/// <summary>
	/// Actualiza el contador que indica en que frame se hacen calculos pesados. Estos cálculos pesados son mucho mas costosos
	/// hacerlos todo el rato, y lo que nos indica este "toughupdateframe" es un subsample temporal en el cual hacemos los
	/// calculos pesados. Por lo tanto, en vez de hacer "n" calculos pesados en "n" frames, hacemos un calculo pesado cada "n" frames
	/// </summary>
	private void UpdateToughUpdateFrame()
	{
		currentToughUpdateFrame ++;

		currentToughUpdateFrame %= gameWorldManager.numberOfToughUpdateFrames;
	}

	/// <summary>
	/// Delete a paint from the terrain.
	/// </summary>
	/// <remarks>
	/// Indique the area that it has to delete and call the function that will remove it.
	/// Furthermore, make the creation of particles as an effect.
	/// </remarks>
	public void DeleteAPaint()
	{
		if(currentToughUpdateFrame == 0 && !physicsComponent.IsSleeping())
		{
			bool particlesOriginCalculated = physicsManager.RemovePaintingsInsideQuad(RemovePaintingsMode.GraphicsAndPhysics, new VD_Quad(removePaintingsQuad.center + physicsComponent.transform.position, removePaintingsQuad.width, removePaintingsQuad.height), false, false, -1f, this, false);
			if (particlesOriginCalculated)
    		{
            	// Create the Particle Effect. And every time a paint is destroted, the points of the player will increase.
            	for (int index = 0; index < numParticlesCreated; ++index)
            	{
                	float brushSize = brushManager.brushParticleSize - UnityEngine.Random.value * brushManager.brushParticlesSizeRandomization;
 	               	Vector3 particlesCreationPos = new Vector3(physicsComponent.GetPosition().x + removePaintingsQuad.leftBound + ((removePaintingsQuad.width - brushSize) / numParticlesCreated) * index + brushSize, removePaintingsQuad.center.y + (removePaintingsQuad.height * 0.3f) + physicsComponent.GetPosition().y, zPositionRespawnWhenDeadParticles);
    	            Quaternion particlesCreationRotation = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.value * 360));
                	gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter, particlesCreationPos, particlesCreationRotation, brushSize, "Black");
                	minigameController.SetPuntuation(50);
	            }
    		}	
		}
	}

	/// <summary>
	/// Return a bool indicating if the player has or not crashed.
	/// </summary>
	/// <returns>a bool indicating if the player has or not crashed.</returns>
	private bool CheckIfCrash()
	{
		if (physicsComponent.collisionInfo.HasCollisionsWithObjects())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Update if the player has reached or not one of his sides of his sprite.
	/// </summary>
	protected void UpdateIsAtBorder()
	{
		if(physicsComponent.IsOnReadedTerrain() && physicsComponent.IsEnabled())
		{
			float w;
        	int x, y;

	        // Obtiene el color de los paneles del alrededor a "xxx" Unidades.
    	    // Cuando se utiliza el Partitioner no es posible calcular esto.
    	    TerrainColor index;
        	Vector2 paintingUV;
         	bool p_OffLimits, p_DeadFloor;

    		int displX;	         	
    		if(physicsComponent.isLookingRight)
    		{
    			displX = (int)(physicsComponent.quad.width * physicsComponent.GetCurrentTerrain().worldToTerrainPixelFactor.x) / 2;
    		}
    		else
    		{
    			displX = (int)(-physicsComponent.quad.width * physicsComponent.GetCurrentTerrain().worldToTerrainPixelFactor.x) / 2;
    		}
	        physicsComponent.GetCurrentTerrain().CheckFloor((int)physicsComponent.GetCurrentTerrainPixel().x + displX, (int)physicsComponent.GetCurrentTerrainPixel().y, (int)physicsComponent.GetCurrentTerrainPixel().y - 1, physicsComponent.quad.width * 2, physicsComponent.quad.height, !physicsComponent.IsOnAir(), physicsManager.maxAngleHeight, out index, out w, out x, out y, out isAtBorderLeft, out isAtBorderRight, out paintingUV, out p_OffLimits, out p_DeadFloor);
     	}
     	else
     	{
    		isAtBorderLeft = false;
    		isAtBorderRight = false;
     	}
     	
		return;
	}

	/// <summary>
	/// Indicate the direction and speed we want to the walk. 
	/// </summary>
	/// <remarks>
	/// MoveDirection = Left || Right || Stop.
	/// This function calls the function move, indicating the direction and speed.
	/// </remarks>
	/// <param name="aDirection">Indicate the direction indicated</param>
	/// <param name="aSpeed">Speed of the movement</param>
	public void DoWalkMovement(MoveDirection aDirection, float aSpeed)
	{
		if(aDirection == MoveDirection.Left)
		{
			// Si esta dentro de la pantalla Left.
			if (physicsComponent.transform.position.x - physicsComponent.physicsWidth*0.5f > -240f)
			{
				Move(MoveDirection.Left, aSpeed);
			}
		}
		else if(aDirection == MoveDirection.Right)
		{
			// Si esta dentro de la pantalla Right.
			if (physicsComponent.transform.position.x + physicsComponent.physicsWidth*0.5f < 240f)
			{
				Move(MoveDirection.Right, aSpeed);
			}
		}
		else if(aDirection == MoveDirection.Stop)
		{
			Move(MoveDirection.Stop, aSpeed);
		}
	}

	/// <summary>
	/// Stop the movement in the 2 axis.
	/// </summary>
	protected void StopMovement()
	{
		Vector3 vel = physicsComponent.GetVelocity();
		
		physicsComponent.SetVelocity(new Vector3(0.0f, vel.y, vel.z));
		Move(MoveDirection.Stop, 0.0f);
	}

	/// <summary>
	///  Change the movement direction. 
	/// </summary>
	/// <remarks>
	/// This function must be called every frame if the user wants to keep a constant movement.
	/// As soon as it's not called, the velocity of the character will decrease by it's frinction.
	/// Bullets and other objects are an exception to this, so they keep updating themselves in a constant velocity.
	/// </remarks>
	/// <param name="direction">Direction of the movement.</param>
	/// <param name="speed">A float that represents the intensity of the movement.</param>
	protected void Move(MoveDirection direction, float speed)
	{
		physicsComponent.SetNextMovement(direction, speed);
	}

	/// <summary>
	/// Return the position of the character.
	/// </summary>
	/// <returns>Position of the character.</returns>
	public Vector3 GetPosition()
	{
		return physicsComponent.transform.position;
	}

	#endregion
}

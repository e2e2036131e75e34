using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// A door whose collider (phys) grows along growingDir toward nodeStop while disactivated and
/// shrinks to zero while activated. The light, tapa and tapa collider are redrawn from the collider
/// size every step.
/// </summary>
[RequireComponent(typeof(VD_Physics))]
public class VD_LogicDoorRay : VD_LogicActivableByTriggers
{
	// Max growth to reach the node of stop. The door can´t cross this limit
	private float maxGrowth;
	
	// Component. If you can modify this collider you can manage the door
	private VD_Physics phys;
	
	// This is the initial growth when we build the door. Reset method change
	// the collider size to this initial growth
	private float initialGrowth;
	
	//debug values
	public GameObject dLight;
	/// <summary>
	/// Its renderer is hidden once an ungrow completes and shown again in OnDisactivated.
	/// </summary>
	private MeshFilter childFilter;
	
	//debug values
	public GameObject dBase;
	public GameObject dTapaDoor;
	public GameObject dMetallicCanal;
	
	
	public float heightGrowSpeed = 5.0f;
	public float heightUngrowSpeed = 30.0f;
	public Direction growingDir = Direction.Roof;
			
	public Vector3 initTapaPos;
	public Vector3 temporaryTapaPos;

	private VD_PhysicsSolidMovable tapaPhys;
	
	public float minGrowthUntilDetectingLimit = 20.0f;
	
	// Has arrived to max size (stop limit)
	private bool hasArrivedToLimit;
	
	// Optional
	public VD_Node nodeStop;

	// Z Positions of the diferent parts of the door
	public float baseDoorZ = -7.1f;
	public float buttonZ = -6.9f;
	
	// If we want to graphic close the door move by itself, play sound. If we do the door with the trigger, 
	// we don´t want to play sound
	private bool dontPlaySound = false;
	
	// ----
	// Do it will make the door one-time-use
	// order = inverse; -> With this door you can close the door when crossing once!. Audio will be the opposite
	public bool oneUseDoor = false;
	
	/// <summary>
	/// Set on the first activation of a oneUseDoor. From then on both update methods only ungrow.
	/// Only Reset clears it.
	/// </summary>
	private bool usedDoor = false;
	// ----
	
	private float physDifferenceBetweenTapaAndPhys = 5.0f;
	
	public bool disableKill = false;
	
	public float rayMargin = -0.01f;
	
	public float canalsDisplacementZ = 0.0f;

	private void SetZ()
	{
		// The parent must have children with exactly these names. FindChild gives null otherwise,
		// and .gameObject then throws. With baseDoorZ -7.1 the z values are: canals -7.15 (plus
		// canalsDisplacementZ), top -7.125, base -7.1, light -7.075.
		GameObject baseDoor = transform.parent.FindChild("assets-basedoor").gameObject;
		baseDoor.transform.position = new Vector3(baseDoor.transform.position.x, baseDoor.transform.position.y, baseDoorZ);
		
		GameObject metallicCanals = transform.parent.FindChild("assets-metallicCanals").gameObject;
		metallicCanals.transform.position = new Vector3(metallicCanals.transform.position.x, metallicCanals.transform.position.y, baseDoorZ - 0.05f + canalsDisplacementZ);
		
		GameObject topDoor = transform.parent.FindChild("assets-topdoor").gameObject;
		topDoor.transform.position = new Vector3(topDoor.transform.position.x, topDoor.transform.position.y, baseDoorZ - 0.025f);
		
		GameObject lightDoor = transform.parent.FindChild("assets-lightdoor").gameObject;
		lightDoor.transform.position = new Vector3(lightDoor.transform.position.x, lightDoor.transform.position.y, baseDoorZ + 0.025f);
		
		// Now the button
		GameObject button = transform.parent.FindChild("Button").gameObject;
		button.transform.position = new Vector3(button.transform.position.x, button.transform.position.y, buttonZ);
	}
	
	// Return the door to its original size as the door was made
	// Receive an external activator signal to return to initial point
	public override void Reset()
	{
		// Cleared first, so that a one-use door works again after Reset.
		usedDoor = false;
		// The collider drops to initialGrowth (0) and is then set to maxGrowth, so after Reset the
		// door stands fully grown.
		ReturnToInitialGrowth();
		if (growingDir == Direction.Roof || growingDir == Direction.Floor)
		{
			phys.ChangeColliderHeight(maxGrowth, growingDir, false);
		}
		if (growingDir == Direction.Left || growingDir == Direction.Right)
		{
			phys.ChangeColliderWidth(maxGrowth, growingDir, false);
		}
		// Keeps any OnActivated or OnDisactivated call made during base.Reset silent.
		dontPlaySound = true;
		base.Reset();
		dontPlaySound = false;
	}
	
	public override void Initialize()
	{
		// SetZ and RotateByOrientation run before initTapaPos is read, so it holds the placed and
		// rotated tapa.
		SetZ();
	
		phys = GetComponent(typeof(VD_Physics)) as VD_Physics;
		
		tapaPhys = GetComponentInChildren<VD_PhysicsSolidMovable>();
		
		
		RotateByOrientation();
			
		
		initTapaPos = dTapaDoor.transform.position;
		
		temporaryTapaPos = dTapaDoor.transform.position; ;
		
		// El componente que actua como la luz en el dibujo de la puerta
		childFilter = dLight.GetComponentInChildren<MeshFilter>();
		// Always 0, so ungrowing shrinks the collider to nothing. Without nodeStop, maxGrowth
		// stays 0 and the door is not shifted, so GrowIfPossible reaches its limit on its first
		// step.
		initialGrowth = 0;
		// We are going to stretch the door lineary to the stop position
		if (nodeStop != null)
		{
			// Get the total height of the door
			
			switch (growingDir)
			{
				case Direction.Roof:
					// Move the door position
					transform.position = new Vector3(transform.position.x, transform.position.y - physDifferenceBetweenTapaAndPhys, transform.position.z);
					
					// Update initial transform of the door
					phys.SaveNewInitialTransform();
					
					// Measured from the shifted position. Example: door at y 100 is moved to 95;
					// with nodeStop at y 200, maxGrowth is 105.
					maxGrowth = Mathf.Abs(nodeStop.transform.position.y - transform.position.y);
					break;
					
				case Direction.Floor:
					// Move the door position
					transform.position = new Vector3(transform.position.x, transform.position.y + physDifferenceBetweenTapaAndPhys, transform.position.z);
					
					// Update initial transform of the door
					phys.SaveNewInitialTransform();
					
					maxGrowth = Mathf.Abs(nodeStop.transform.position.y - transform.position.y);
					break;
					
				case Direction.Left:
					// Move the door position
					transform.position = new Vector3(transform.position.x + physDifferenceBetweenTapaAndPhys, transform.position.y, transform.position.z);
					
					// Update initial transform of the door
					phys.SaveNewInitialTransform();
					
					maxGrowth = Mathf.Abs(nodeStop.transform.position.x - transform.position.x);
					break;
					
				case Direction.Right:
					// Move the door position
					transform.position = new Vector3(transform.position.x - physDifferenceBetweenTapaAndPhys, transform.position.y, transform.position.z);
					
					// Update initial transform of the door
					phys.SaveNewInitialTransform();
					
					maxGrowth = Mathf.Abs(nodeStop.transform.position.x - transform.position.x);
					break;
			}
			
			

			if (maxGrowth < 0)
			{
				maxGrowth = 0;
			}
		}
		
		// Runs after phys, tapaPhys, childFilter and maxGrowth are set, which Reset and the On...
		// overrides use.
		base.Initialize();
	}
	
	

	/// <summary>
	/// The tapa collider is kept only for Roof, the one case where KillCollidingStuckObjects reads
	/// tapaPhys.
	/// </summary>
	public void LateReset()
	{
		if(growingDir != Direction.Roof)
		{
			tapaPhys.Disable();
		}
	}
	
	// When door begins to close!
	public override void OnDisactivated()
	{
		if (!usedDoor)
		{
			if(!dontPlaySound)
			{
				gameWorldManager.PlayFx("Door_open", GetFxGameObject());
			}
			// Lets growth resume. phys is enabled again because UngrowIsComplete disabled it.
			hasArrivedToLimit = false;
			childFilter.renderer.enabled = true;
			phys.Enable();
		}
	}
	
	// When door begins to open
	public override void OnActivated()
	{
		if (!usedDoor)
		{
			if(!dontPlaySound)
			{
				gameWorldManager.PlayFx("Door_close", GetFxGameObject());
			}
			hasArrivedToLimit = false;
		}
		// Set after the sound check, so the first activation of a one-use door still plays its
		// sound and clears hasArrivedToLimit.
		if (oneUseDoor)
		{
			usedDoor = true;
		}
	}
	
	// While the door is closing
	public override void OnUpdateDisactivated()
	{
		if (!usedDoor)
		{
			if (!hasArrivedToLimit)
			{
				GrowIfPossible(Time.deltaTime);
			}
			
			// Runs every frame while disactivated, even after growth has reached its limit.
			if (!disableKill)
			{
				KillCollidingStuckObjects();
			}
		}
		else
		{
			// A used one-use door shrinks even while disactivated.
			if (!hasArrivedToLimit)
			{
				Ungrow(Time.deltaTime);
			}
		}
	}
	
	// While the door is opening
	public override void OnUpdateActivated()
	{
		if (!usedDoor)
		{
			if (!hasArrivedToLimit)
			{
				Ungrow(Time.deltaTime);
			}
		}
		else
		{
			if (!hasArrivedToLimit)
			{
				Ungrow(Time.deltaTime);
			}
		}	
	}
	
	// Used by Grow and Ungrow to update the graphics
	// Extends the child light of the door to the same width/height as the physic component !!
	// Initial size suposition: first ray is [0.0] and second ray is [7.0]
	// and BE SURE YOU HAVE THE LIGHT DOOR PRECISELY to the same position than the collider
	private void UpdateGraphics()
	{
		// The light is scaled along its local y by collider size / span between mesh vertices 0
		// and 1. With a span of 7 and a height of 70, the scale is 10. The light is centred at
		// half the size and the tapa sits 10 short of the full size. Left and Right also read the
		// y span because RotateByOrientation turns the light by 90 degrees. A zero span divides by
		// zero.
		switch (growingDir)
		{
			case Direction.Roof:
				float vertexInitialDifference;
				
				Vector3[] vertices;
				vertices = childFilter.sharedMesh.vertices;
				vertexInitialDifference = vertices[0].y - vertices[1].y;
				
				dLight.transform.localScale = new Vector3(0.75f,phys.GetHeight() / vertexInitialDifference,dLight.transform.localScale.z);
				dLight.transform.localPosition = new Vector3(dLight.transform.localPosition.x,phys.GetHeight() * 0.5f,dLight.transform.localPosition.z);
				
				dTapaDoor.transform.localPosition = new Vector3(dTapaDoor.transform.localPosition.x,phys.GetHeight() - 10.0f,dTapaDoor.transform.localPosition.z);
		
				if(tapaPhys != null)
				{
					// The tapa collider follows the drawn tapa, physDifferenceBetweenTapaAndPhys
					// behind it against the growth direction. For Roof it sits 5 below.
					tapaPhys.MoveToPosition(new Vector3(dTapaDoor.transform.position.x, dTapaDoor.transform.position.y - physDifferenceBetweenTapaAndPhys, dTapaDoor.transform.position.z));
				}
				break;
				
			case Direction.Floor:
				vertices = childFilter.sharedMesh.vertices;
				vertexInitialDifference = vertices[0].y - vertices[1].y;
				
				dLight.transform.localScale = new Vector3(0.75f,phys.GetHeight() / vertexInitialDifference,dLight.transform.localScale.z);
				dLight.transform.localPosition = new Vector3(dLight.transform.localPosition.x, -phys.GetHeight() * 0.5f, dLight.transform.localPosition.z);
				
				dTapaDoor.transform.localPosition = new Vector3(dTapaDoor.transform.localPosition.x,-phys.GetHeight() + 10.0f,dTapaDoor.transform.localPosition.z);
		
				if(tapaPhys != null)
				{
					tapaPhys.MoveToPosition(new Vector3(dTapaDoor.transform.position.x, dTapaDoor.transform.position.y + physDifferenceBetweenTapaAndPhys, dTapaDoor.transform.position.z));
				}
				break;
				
			case Direction.Right:
				vertices = childFilter.sharedMesh.vertices;
				vertexInitialDifference = vertices[0].y - vertices[1].y;
				
				dLight.transform.localScale = new Vector3(0.9f , phys.GetWidth() / vertexInitialDifference,dLight.transform.localScale.z);
				dLight.transform.localPosition = new Vector3(phys.GetWidth() * 0.5f, 0, dLight.transform.localPosition.z);
				
				dTapaDoor.transform.localPosition = new Vector3(-phys.GetWidth() + 10.0f, 0,dTapaDoor.transform.localPosition.z);
		
				if(tapaPhys != null)
				{
					tapaPhys.MoveToPosition(new Vector3(dTapaDoor.transform.position.x + physDifferenceBetweenTapaAndPhys, dTapaDoor.transform.position.y, dTapaDoor.transform.position.z));
				}
				break;
				
			case Direction.Left:
				vertices = childFilter.sharedMesh.vertices;
				vertexInitialDifference = vertices[0].y - vertices[1].y;
				
				dLight.transform.localScale = new Vector3(0.9f, phys.GetWidth() / vertexInitialDifference,dLight.transform.localScale.z);
				dLight.transform.localPosition = new Vector3(-phys.GetWidth() * 0.5f, 0, dLight.transform.localPosition.z);
				
				dTapaDoor.transform.localPosition = new Vector3(phys.GetWidth() - 10.0f, 0,dTapaDoor.transform.localPosition.z);
				
				if(tapaPhys != null)
				{
					tapaPhys.MoveToPosition(new Vector3(dTapaDoor.transform.position.x - physDifferenceBetweenTapaAndPhys, dTapaDoor.transform.position.y, dTapaDoor.transform.position.z));
				}
				break;
		}
			
	}
	
	
	// Used by update method when the door is closing
	// Door graphically ungrow to its initial size
	// Receive an external activator signal to close the door
	private void UngrowIsComplete()
	{
		// The collider is set back to initialGrowth because the last step can leave it below zero.
		// hasArrivedToLimit stops further Ungrow calls. phys stays disabled until OnDisactivated.
		childFilter.renderer.enabled = false;
		ReturnToInitialGrowth();
		hasArrivedToLimit = true;
		phys.Disable();
	}
	
	private void Ungrow(float time)
	{
		// Negative, so the collider shrinks. At 30 and 0.02 s per frame, that is 0.6 per frame.
		float extraHeight = -heightUngrowSpeed * time;
		
		switch (growingDir)
		{
			case Direction.Roof:
				phys.ChangeColliderHeight(phys.GetHeight() + extraHeight, Direction.Roof, false);	
				if(phys.GetHeight() <= 0)
				{
					UngrowIsComplete();
				}
				break;
				
			case Direction.Floor:
				phys.ChangeColliderHeight(phys.GetHeight() + extraHeight, Direction.Floor, false);
				if(phys.GetHeight() <= 0)
				{
					UngrowIsComplete();
				}
				break;
				
			case Direction.Right:
				phys.ChangeColliderWidth(phys.GetWidth() + extraHeight, Direction.Right, false);
				if(phys.GetWidth() <= 0)
				{
					UngrowIsComplete();
				}
				break;
				
			case Direction.Left:
				phys.ChangeColliderWidth(phys.GetWidth() + extraHeight, Direction.Left, false);
				if(phys.GetWidth() <= 0)
				{
					UngrowIsComplete();
				}
				break;
		}
		
		// Update the graphics of the door
		UpdateGraphics();
	}
	
	// Used by update method when the door is opening
	// Door graphically grow to its initial size
	// Receive an external activator signal to open the door
	private void GrowIfPossible(float time)
	{
		// At the default 5 and 0.02 s per frame, the door grows 0.1 per frame, six times slower
		// than it ungrows. An overshoot past maxGrowth is set back to maxGrowth.
		float extraHeight = heightGrowSpeed * time;
		
		switch (growingDir)
		{
			case Direction.Roof:
				// Try to extend the collider
				phys.ChangeColliderHeight(phys.GetHeight() + extraHeight, Direction.Roof,false);
				if (phys.GetHeight() >= maxGrowth) // Stop it
				{
					phys.ChangeColliderHeight(maxGrowth, Direction.Roof, false);
					hasArrivedToLimit = true;
				}
				break;
				 
			case Direction.Floor:
				// Try to extend the collider
				phys.ChangeColliderHeight(phys.GetHeight() + extraHeight, Direction.Floor,false);
				if (phys.GetHeight() >= maxGrowth) // Stop it
				{
					phys.ChangeColliderHeight(maxGrowth, Direction.Floor, false);
					hasArrivedToLimit = true;
				}
				break;
			 
			case Direction.Right:
				phys.ChangeColliderWidth(phys.GetWidth() + extraHeight, Direction.Right,false);
				if (phys.GetWidth() >= maxGrowth)
				{
					phys.ChangeColliderWidth(maxGrowth, Direction.Right, false);
					hasArrivedToLimit = true;
				}
				break;
				
			case Direction.Left:
				phys.ChangeColliderWidth(phys.GetWidth() + extraHeight, Direction.Left,false);
				if (phys.GetWidth() >= maxGrowth)
				{
					phys.ChangeColliderWidth(maxGrowth, Direction.Left, false);
					hasArrivedToLimit = true;
				}
				break;
		}	
		
		
		// Update the graphics of the door
		UpdateGraphics();
	}
	
	/// <summary>
	/// Roof is the drawn orientation and is only shifted; the other directions rotate about z and
	/// then shift. Each call rotates and shifts again, and Left and Right swap the tapa collider's
	/// width and height, so this must run only once per door (Initialize calls it).
	/// </summary>
	public void RotateByOrientation()
	{
		switch (growingDir)
		{
			case Direction.Roof:
				dBase.transform.position = new Vector3(dBase.transform.position.x, dBase.transform.position.y - 10, dBase.transform.position.z);
				dLight.transform.position = new Vector3(dLight.transform.position.x, dLight.transform.position.y - 10, dLight.transform.position.z);
				dTapaDoor.transform.position = new Vector3(dTapaDoor.transform.position.x, dTapaDoor.transform.position.y, dTapaDoor.transform.position.z);
				
				dMetallicCanal.transform.position = new Vector3(dMetallicCanal.transform.position.x, dMetallicCanal.transform.position.y - 10, dMetallicCanal.transform.position.z);
				
			break;
				
			case Direction.Floor:
				dBase.transform.Rotate(new Vector3(0,0,180));
				dLight.transform.Rotate(new Vector3(0,0,180));
				dTapaDoor.transform.Rotate(new Vector3(0,0,180));
				
				dMetallicCanal.transform.Rotate(new Vector3(0,0,180));
				
				dBase.transform.position = new Vector3(dBase.transform.position.x, dBase.transform.position.y + 10, dBase.transform.position.z);
				dLight.transform.position = new Vector3(dLight.transform.position.x, dLight.transform.position.y + 9, dLight.transform.position.z);
				dTapaDoor.transform.position = new Vector3(dTapaDoor.transform.position.x, dTapaDoor.transform.position.y, dTapaDoor.transform.position.z);
				dMetallicCanal.transform.position = new Vector3(dMetallicCanal.transform.position.x,dMetallicCanal.transform.position.y + 10,dMetallicCanal.transform.position.z);
				break;
				
			case Direction.Left:
				dBase.transform.Rotate(new Vector3(0,0,-90));
				dLight.transform.Rotate(new Vector3(0,0,90));
				dTapaDoor.transform.Rotate(new Vector3(0,0,-90));
				dMetallicCanal.transform.Rotate(new Vector3(0,0,-90));

				dBase.transform.position = new Vector3(dBase.transform.position.x + 10, dBase.transform.position.y, dBase.transform.position.z);
				dLight.transform.position = new Vector3(dLight.transform.position.x + 10, dLight.transform.position.y - 3, dLight.transform.position.z);
				dTapaDoor.transform.position = new Vector3(dTapaDoor.transform.position.x, dTapaDoor.transform.position.y, dTapaDoor.transform.position.z);
				dMetallicCanal.transform.position = new Vector3(dMetallicCanal.transform.position.x + 10, dMetallicCanal.transform.position.y, dMetallicCanal.transform.position.z);
				
				// The tapa is turned 90 degrees, so its collider box swaps width and height to
				// match.
				float temporaryValue = tapaPhys.physicsWidth;
				
				tapaPhys.physicsWidth = tapaPhys.physicsHeight;
				tapaPhys.physicsHeight = temporaryValue;
				
				break;
				
			case Direction.Right:
				dBase.transform.Rotate(new Vector3(0,0,90));
				dLight.transform.Rotate(new Vector3(0,0,90));
				dTapaDoor.transform.Rotate(new Vector3(0,0,90));
				dMetallicCanal.transform.Rotate(new Vector3(0,0,90));
				
				dBase.transform.position = new Vector3(dBase.transform.position.x - 10, dBase.transform.position.y, dBase.transform.position.z);
				dLight.transform.position = new Vector3(dLight.transform.position.x - 10, dLight.transform.position.y - 3, dLight.transform.position.z);
				dTapaDoor.transform.position = new Vector3(dTapaDoor.transform.position.x, dTapaDoor.transform.position.y, dTapaDoor.transform.position.z);
				dMetallicCanal.transform.position = new Vector3(dMetallicCanal.transform.position.x - 10, dMetallicCanal.transform.position.y, dMetallicCanal.transform.position.z);
				
				float temp = tapaPhys.physicsWidth;
				
				tapaPhys.physicsWidth = tapaPhys.physicsHeight;
				tapaPhys.physicsHeight = temp;
				break;
		}
		
	}
	
	
	// Return to initial growth. Door has to be closed to work well
	private void ReturnToInitialGrowth()
	{
		switch (growingDir)
		{
			case Direction.Roof:
				// phys.Reset runs before the size is set, so the size applies to the reset
				// collider.
				phys.Reset();
				phys.ChangeColliderHeight(initialGrowth, Direction.Roof, false);
				break;
				
			case Direction.Right:
				phys.Reset();
				phys.ChangeColliderWidth(initialGrowth, Direction.Right, false);
				break;
				
			case Direction.Left:
				phys.Reset();
				phys.ChangeColliderWidth(initialGrowth, Direction.Left, false);
				break;
				
			case Direction.Floor:
				phys.Reset();
				phys.ChangeColliderHeight(initialGrowth, Direction.Floor, false);
				break;
		}
	}
	
	/// <summary>
	/// Sends KillIt only to objects touching the growing face that are connected to something
	/// static in that direction. Roof also checks the tapa collider and uses Smashed; Left and
	/// Right use Normal; Floor kills nothing. SendMessageUpwards also reaches the object's parents,
	/// and with its default options Unity logs an error when no receiver exists.
	/// </summary>
	private void KillCollidingStuckObjects ()
	{
		switch (growingDir)
		{
			case Direction.Roof:
				for (int i = 0; i < tapaPhys.collisionInfo.Roof.collisionsWithObjects.Count; i++)
				{
					TerrainColor otherColor;
					
					if(tapaPhys.collisionInfo.Roof.collisionsWithObjects[i].otherObject.IsConnectedToStatic(Direction.Roof, out otherColor))
					{
						tapaPhys.collisionInfo.Roof.collisionsWithObjects[i].otherObject.SendMessageUpwards("KillIt", Dying.Smashed);
					}
				}
				
				
				for (int i = 0; i < phys.collisionInfo.Roof.collisionsWithObjects.Count; i++)
				{
					TerrainColor otherColor;
					
					if(phys.collisionInfo.Roof.collisionsWithObjects[i].otherObject.IsConnectedToStatic(Direction.Roof, out otherColor))
					{
						phys.collisionInfo.Roof.collisionsWithObjects[i].otherObject.SendMessageUpwards("KillIt", Dying.Smashed);
					}
				}
				break;
				
			case Direction.Right:
				for (int i = 0; i < phys.collisionInfo.Right.collisionsWithObjects.Count; i++)
				{
					TerrainColor otherColor;
					if(phys.collisionInfo.Right.collisionsWithObjects[i].otherObject.IsConnectedToStatic(Direction.Right, out otherColor))
					{
						phys.collisionInfo.Right.collisionsWithObjects[i].otherObject.SendMessageUpwards("KillIt", Dying.Normal);
					}
				}
				break;
				
			case Direction.Left:
				for (int i = 0; i < phys.collisionInfo.Left.collisionsWithObjects.Count; i++)
				{
					TerrainColor otherColor;
					
					if(phys.collisionInfo.Left.collisionsWithObjects[i].otherObject.IsConnectedToStatic(Direction.Left, out otherColor))
					{
						phys.collisionInfo.Left.collisionsWithObjects[i].otherObject.SendMessageUpwards("KillIt", Dying.Normal);
					}
				}
				break;
				
			case Direction.Floor:
				break;
		}

	}
}

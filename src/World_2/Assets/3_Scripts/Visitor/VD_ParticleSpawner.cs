/*
 * Sends five particles from this object through the nodes list in order, releasing and retiring
 * them one at a time. Particles are created inactive at this object's position, and UpdateState
 * activates one every timeToFadeParticles seconds and moves the active ones toward their current
 * node. Once any particle passes the last node, movement stops and the particles are deactivated
 * one per interval. When all are off, each is put back at the start with node 0 and the release
 * cycle begins again.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_ParticleSpawner : VD_Logic 
{
	public List<VD_Node> nodes;

	private List<int> currentNode;

	private int particlesFaded;

	private int particlesEnabled;

	private bool disabling;

	private bool enabling;

	public List<Vector3> currentDirection;

	public GameObject prefabParticles;

	public List<GameObject> particles;

	/// <summary>
	/// One timer serves both the release and the retire sequence; Initialize sets it so the first
	/// particle appears after 0.5 seconds.
	/// </summary>
	private float timeToFadeParticles = 0.5f;

	private float currentTimeToFadeParticles;
	
	public override void Reset()
	{
		SetFirstNode();
		
		base.Reset();
	}

	public override void Initialize()
	{
		base.Initialize();

		int i = 0;
		particles = new List<GameObject>();
		currentDirection = new List<Vector3>();
		currentNode = new List<int>();

		while( i < 5 )
		{
			GameObject go = gameWorldManager.CreateGameObject(prefabParticles, transform.position, Quaternion.Euler(new Vector3(0, 180.0f, 0)));
			i++;
			particles.Add(go);
			go.active = false;
			currentNode.Add(0);
			// nodes needs at least one entry here, since every particle starts aimed at node 0.
			currentDirection.Add(CalculateNewDir(go.transform.position, nodes[currentNode[0]].transform.position));
		}

		currentTimeToFadeParticles = timeToFadeParticles;
		
		enabling = true;
	}
	
	protected override LogicState UpdateState()
	{
		if (enabling)
		{
			EnableParticles();
		}
		
		if(particles[0] != null && !disabling)
		{
			MoveAllParticles();
		}
		
		if(disabling)
		{
			FadeParticles();
		}

		return currentState;
	}
	
	private void EnableParticles()
	{
		if (currentTimeToFadeParticles <= 0.0f)
		{
			currentTimeToFadeParticles = timeToFadeParticles;
			EnableNextParticle();
		}

		currentTimeToFadeParticles -= Time.deltaTime;
	}

	private void EnableNextParticle()
	{
		particles[particlesEnabled].active = true;
		particlesEnabled++;

		if (particlesEnabled >= particles.Count)
		{
			enabling = false;
			
			particlesFaded = 0;
		}
	}

	private void FadeParticles()
	{
		if (currentTimeToFadeParticles <= 0.0f)
		{
			currentTimeToFadeParticles = timeToFadeParticles;
			FadeNextParticle();
		}

		currentTimeToFadeParticles -= Time.deltaTime;
	}
	
	private void FadeNextParticle()
	{
		particles[particlesFaded].active = false;
		particlesFaded++;

		if(particlesFaded >= particles.Count)
		{
			disabling = false;
			enabling = true;

			for( int i = 0; i < currentNode.Count; i++ )
			{
				currentNode[i] = 0;
			}

			particlesEnabled = 0;
			for (int i = 0; i < particles.Count; i++)
			{
				particles[i].transform.position = transform.position;
				currentDirection[i] = CalculateNewDir(transform.position, nodes[currentNode[i]].transform.position);
			}
		}
	}

	private void MoveAllParticles()
	{
		for(int i = 0; i < particles.Count; i++)
		{
			if(particles[i].active)
			{
				Vector3 currentPos = particles[i].transform.position;
				
				// Directions have unit length, so active particles travel 50 units per second
				// toward their node.
				currentPos += currentDirection[i] * Time.deltaTime * 50;
				
				particles[i].transform.position = currentPos;
			}
		}

		for(int i = 0; i < particles.Count; i++)
		{
			if(particles[i].active)
			{
				if(ReachedNode(particles[i].transform.position, nodes[currentNode[i]].transform.position, currentDirection[i]))
				{
					currentNode[i]+=1;
					
					// Passing the last node starts the retire sequence for the whole group, not
					// just for this particle.
					if(currentNode[i] < nodes.Count)
					{
						currentDirection[i] = CalculateNewDir(particles[i].transform.position, nodes[currentNode[i]].transform.position);
					}
					else
					{
						StartMakingDisappearParticles();
					}
				}
			}
		}
	}
	
	private void SetFirstNode()
	{
		for(int i = 0; i < currentNode.Count; i++)
		{
			currentNode[i] = 0;
		}
	}
	
	private Vector3 CalculateNewDir(Vector3 partPos, Vector3 node)
	{
		Debug.Log("CALCULATING NEW DIR");
		Vector3 newDir;

		// Unit vector in the xy plane: a particle at (0,0) and a node at (3,4) give (0.6, 0.8). If
		// both share x and y the length is zero and the division yields NaN.
		newDir.x = (node.x - partPos.x)/Mathf.Sqrt((node.x - partPos.x)*(node.x - partPos.x) + (node.y - partPos.y)*(node.y - partPos.y));
		newDir.y = (node.y - partPos.y)/Mathf.Sqrt((node.x - partPos.x)*(node.x - partPos.x) + (node.y - partPos.y)*(node.y - partPos.y));
		newDir.z = 0;

		return newDir;
	}
	
	private void StartMakingDisappearParticles()
	{
		disabling = true;
	}

	private bool ReachedNode(Vector3 part, Vector3 node, Vector3 dir)
	{
		// Only x is compared, so a node counts as reached once the particle crosses its x in the
		// travel direction; a direction whose x is zero never reaches it.
		if(dir.x>0 && part.x > node.x)
		{
			Debug.Log("returning true");
			return true;
		}
		if(dir.x < 0 && part.x < node.x)
		{
			Debug.Log("returning true");
			return true;
		}
		
		return false;
	}
}

/*
 * Scatters a set number of dust particles at random inside a rectangle anchored at this object,
 * drifts each one along its own fixed direction, and pulses their transparency. Initialize builds
 * the rectangle, five cloned materials and the particle, direction and material-number lists,
 * which stay aligned by index. Each UpdateState calls MoveAllParticles, which moves the particles,
 * refreshes lastBornX and then runs the alpha cycle. When a material fades out,
 * ResetAllParticlesOfMaterial moves the particles that use it to new points.
 */
using UnityEngine;
using System.Collections.Generic;

// this script should only be set to particle backgrounds
public class VD_ParticleAmbient : VD_Logic 
{
	// the quad we have in our world, for calculations and positions
	public VD_Quad quad;

	private bool disabling;

	private bool enabling;

	/// <summary>
	/// Drift of each particle, before MoveAllParticles doubles it; entry i belongs to particles[i].
	/// </summary>
	public List<Vector3> currentDirection;

	// prefab for our particles
	public GameObject prefabParticles;

	// a list with pieces of dust
	public List<GameObject> particles;

	// this is how many particles do we want have in total
	public int numOfParticles = 20;

	// this is the maximum alpha of the particles
	public float maxAlpha = 1.0f;

	// the light born, to keep track of its position
	public VD_LogicBorn born;

	/// <summary>
	/// Size of the spawn rectangle; Initialize adds half of each to the centre, so
	/// transform.position is its lower-left corner.
	/// </summary>
	public float width;
	public float height;

	public float lastBornX;

	public Transform particleParent;

	/// <summary>
	/// Five copies of this object's material, so five groups of particles can fade on their own
	/// schedules; each particle shares one of them.
	/// </summary>
	private Material m1;
	private Material m2;
	private Material m3;
	private Material m4;
	private Material m5;
	
	/// <summary>
	/// True while the matching material's alpha is rising back to maxAlpha, false while it fades.
	/// </summary>
	private bool m1grow;
	private bool m2grow;
	private bool m3grow;
	private bool m4grow;
	private bool m5grow;

	public List<float> rotX;
	public List<float> rotY;

	/// <summary>
	/// Material number 1 to 5 for each particle, at the same index as particles, read by
	/// ResetAllParticlesOfMaterial.
	/// </summary>
	public List<int> whatMaterial;

	public override void Reset()
	{
		base.Reset();
	}

	public override void Initialize()
	{
		base.Initialize();

		// we should calculate the quad at first.
		quad = new VD_Quad(new Vector3(transform.position.x + width * 0.5f, transform.position.y + height * 0.5f, transform.position.z), width, height);


		int i = 0;
		particles = new List<GameObject>();
		currentDirection = new List<Vector3>();
		
		// Every material starts at the world asset color with full alpha maxAlpha.
		Color newColor = new Color(gameWorldManager.GetWorldAssetColor().r, gameWorldManager.GetWorldAssetColor().g, gameWorldManager.GetWorldAssetColor().b, maxAlpha);


		m1 = new Material(renderer.material);
		m1.SetColor("_Color", newColor);

		m2 = new Material(renderer.material);
		m2.SetColor("_Color", newColor);

		m3 = new Material(renderer.material);
		m3.SetColor("_Color", newColor);

		m4 = new Material(renderer.material);
		m4.SetColor("_Color", newColor);

		m5 = new Material(renderer.material);
		m5.SetColor("_Color", newColor);


		born = FindObjectOfType(typeof(VD_LogicBorn)) as VD_LogicBorn;

		if (born != null)
		{
			lastBornX = born.GetBornPhysics().GetPosition().x;
		}
		else
		{
			lastBornX = 0.0f;
		}

		while (i < numOfParticles)
		{
			Vector2 v = quad.GetRandomPointInsideQuad(); 
			
			Vector3 pos;
			pos.x = v.x;
			pos.y = v.y;

			// Points below the rectangle's centre go to a front band, z from -9.5 to -7; points
			// above go from -6 to 9.5.
			if(v.y < quad.GetCenterPosition().y)
			{
				pos.z = Random.Range(-9.5f,-7.0f);
			}
			else 
			{
				pos.z = Random.Range(-6.0f,9.5f);
			}

			GameObject go = gameWorldManager.CreateGameObject(prefabParticles, pos, Quaternion.Euler(new Vector3(0, 180.0f, 0)));

			if (particleParent != null)
			{
				go.transform.parent = particleParent;
			}
			
			// In the front band scale is multiplied by -0.05 * z, so z = -9 gives 0.45 and z =
			// -7.5 gives 0.375; all others get a random factor from 0.1 to 0.5.
			if(pos.z < -7.0f)
			{
				go.transform.localScale = new Vector3( go.transform.localScale.x * pos.z * -0.05f, go.transform.localScale.y * pos.z * -0.05f, go.transform.localScale.z);
			}
			else
			{
				float size = Random.Range(0.1f,0.5f);
				
				go.transform.localScale = new Vector3(go.transform.localScale.x * size, go.transform.localScale.y * size, go.transform.localScale.z);
			}
			
			AssignMaterial(go);

			rotX.Add(Random.Range(-1.0f,1.0f));
			rotY.Add(Random.Range(-1.0f,1.0f));
			
			i++;
			particles.Add(go);
			// The direction is computed once, from the particle's z, and stays fixed while it
			// lives.
			currentDirection.Add(CalculateNewDir(go.transform.position, pos.z));
		}

		enabling = true;
	}

	protected override LogicState UpdateState()
	{
		// Only the first particle is null-checked; MoveAllParticles indexes every entry up to
		// numOfParticles, which matches the lists only as Initialize built them.
		if(particles[0] != null && !disabling)
		{
			MoveAllParticles();
		}

		return currentState;
	}
	
	private void AssignMaterial(GameObject go)
	{
		// Integer Random.Range excludes its maximum, so num is 1 to 5 and one case always runs;
		// the number is appended in the same order as particles.
		int num = Random.Range(1,6);
		switch(num)
		{
		case 1:
			go.renderer.material = m1;
			whatMaterial.Add(1);
			break;
		case 2:
			go.renderer.material = m2;
			whatMaterial.Add(2);
			break;
		case 3:
			go.renderer.material = m3;
			whatMaterial.Add(3);
			break;
		case 4:
			go.renderer.material = m4;
			whatMaterial.Add(4);
			break;
		case 5:
			go.renderer.material = m5;
			whatMaterial.Add(5);
			break;
		}
	}    

	
	private void ChangeMaterialsAlpha()
	{
		float rand;
		
		Color newColor;
		
		// Each material fades by a random step redrawn every frame, 0.001 to 0.1 times deltaTime
		// times a factor that rises from 2 for m1 to 6 for m5, so later materials fade faster on
		// average. Once alpha drops below zero it regains 0.5 per second, reaching a maxAlpha of 1
		// after about two seconds, where it is clamped and starts fading again.
		if(!m1grow)
		{
			rand = Random.Range(0.001f,0.1f);
			newColor = m1.GetColor("_Color");
			newColor.a = newColor.a - rand*Time.deltaTime*2;
			
			if(newColor.a <0)
			{
				// The particles move while their material is fully transparent, so the jump is not
				// seen.
				ResetAllParticlesOfMaterial(1);
				
				m1grow = true;
			}
		}
		else
		{
			newColor = m1.GetColor("_Color");
			newColor.a = newColor.a + 0.5f*Time.deltaTime;
			
			if(newColor.a > maxAlpha)
			{
				newColor.a = maxAlpha;
				m1grow = false;
			}
		}
		m1.SetColor("_Color", newColor);
		
		
		if(!m2grow)
		{
			rand = Random.Range(0.001f,0.1f);
			newColor = m2.GetColor("_Color");
			newColor.a = newColor.a - rand*Time.deltaTime * 3;
			
			if(newColor.a <0)
			{
				ResetAllParticlesOfMaterial(2);
				
				m2grow = true;
			}
		}
		else
		{
			newColor = m2.GetColor("_Color");
			newColor.a = newColor.a + 0.5f*Time.deltaTime;
			
			if(newColor.a > maxAlpha)
			{
				newColor.a = maxAlpha;
				m2grow = false;
			}
		}
		m2.SetColor("_Color", newColor);
		
		if(!m3grow)
		{
			rand = Random.Range(0.001f,0.1f);
			newColor = m3.GetColor("_Color");
			newColor.a = newColor.a - rand*Time.deltaTime * 4;
			
			if(newColor.a <0)
			{
				ResetAllParticlesOfMaterial(3);
				
				m3grow = true;
			}
		}
		else
		{
			newColor = m3.GetColor("_Color");
			newColor.a = newColor.a + 0.5f*Time.deltaTime;
			
			if(newColor.a > maxAlpha)
			{
				newColor.a = maxAlpha;
				m3grow = false;
			}
		}
		m3.SetColor("_Color", newColor);
		
		if(!m4grow)
		{
			rand = Random.Range(0.001f,0.1f);
			newColor = m4.GetColor("_Color");
			newColor.a = newColor.a - rand*Time.deltaTime * 5;
			
			if(newColor.a <0)
			{
				ResetAllParticlesOfMaterial(4);
				
				m4grow = true;
			}
		}
		else
		{
			newColor = m4.GetColor("_Color");
			newColor.a = newColor.a + 0.5f*Time.deltaTime;
			
			if(newColor.a > maxAlpha)
			{
				newColor.a = maxAlpha;
				m4grow = false;
			}
		}
		m4.SetColor("_Color", newColor);
		
		if(!m5grow)
		{
			rand = Random.Range(0.001f,0.1f);
			newColor = m5.GetColor("_Color");
			newColor.a = newColor.a - rand*Time.deltaTime * 6;
			
			if(newColor.a <0)
			{
				ResetAllParticlesOfMaterial(5);
				
				m5grow = true;
			}
		}
		else
		{
			newColor = m5.GetColor("_Color");
			newColor.a = newColor.a + 0.5f*Time.deltaTime;
			
			if(newColor.a > maxAlpha)
			{
				newColor.a = maxAlpha;
				m5grow = false;
			}
		}
		m5.SetColor("_Color", newColor);
	}
	
	private void ResetAllParticlesOfMaterial(int mat)
	{
		for(int i = 0; i < particles.Count; i++)
		{
			if(whatMaterial[i] == mat)
			{
				// Only x and y are redrawn; z is kept, so a particle stays in its depth band and
				// keeps its scale.
				Vector2 v = quad.GetRandomPointInsideQuad(); 
				
				particles[i].transform.position = new Vector3(v.x, v.y, particles[i].transform.position.z);
			}
		}
	}

	private void MoveAllParticles()
	{
		for(int i = 0; i < numOfParticles; i++)
		{
			Vector3 currentPos = particles[i].transform.position;
			
			currentPos += currentDirection[i] * Time.deltaTime * 2.0f;
			
			particles[i].transform.position = currentPos;
		}

		// get the last born position
		if (born != null)
		{
			lastBornX = born.GetBornPhysics().GetPosition().x;
		}
		else
		{
			lastBornX = 0.0f;
		}
		
		ChangeMaterialsAlpha();
	}

	/// <summary>
	/// z shifts the drift: for z = -8, x lies in -5.2 to -2.2 and y in -4.5 to -3.5, so front
	/// particles head left and down, while those with large positive z head right and up. partPos
	/// is not read.
	/// </summary>
	private Vector3 CalculateNewDir(Vector3 partPos, float floatZ)
	{
		Vector3 newDir = new Vector3();

		newDir.x = Random.Range(-2.0f, 1);
		newDir.x += floatZ * 0.4f;

		newDir.y = Random.Range(-0.5f, 0.5f);
		newDir.y += floatZ * 0.5f;

		newDir.z = 0;

		return newDir;
	}
	
	private void RespawnParticle(int f)
	{
		particles[f].transform.position = quad.GetRandomPointInsideQuad3();
		CalculateNewDir(particles[f].transform.position, particles[f].transform.position.z); 
	}
	
	private void StartMakingDisappearParticles()
	{
		disabling = true;
	}
}

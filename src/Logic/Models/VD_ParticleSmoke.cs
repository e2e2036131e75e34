/*
 * Creates numberOfParticles copies of a prefab that rise from the spawner along random, mostly
 * upward directions. Particles move only through UpdateByParent or Reset; UpdateState leaves them
 * untouched. When the parent object moves, each particle is shifted by the same x amount. A
 * particle that climbs more than heightKill above the spawner is put back at the spawner's x and
 * y.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_ParticleSmoke : VD_Logic 
{

    /// <summary>
    /// Parallel to particles: particles[i] moves along currentDirection[i].
    /// </summary>
    public List<Vector3> currentDirection;

    public GameObject prefabParticles;
    public List<GameObject> particles;

    public int numberOfParticles = 0;

    public GameObject parent;
    private Vector3 antParentPos;

    public Transform particleParent;

    /////////////////////////////////////////////////////////////////
    public override void Reset()
    {
        base.Reset();
        for (int i = 0; i < numberOfParticles; ++i)
        {
            MoveAllParticles(0.1f);
            CalculateRandomInitPos();
        }
    }

    /////////////////////////////////////////////////////////////////
    public override void Initialize()
    {
        base.Initialize();
        antParentPos = parent.transform.position;

        for (int i = 0; i < numberOfParticles; ++i)
        {
            GameObject obj = gameWorldManager.CreateGameObject(prefabParticles, transform.position, Quaternion.Euler(new Vector3(0, 180, 0)));

            if (particleParent != null)
            {
                obj.transform.parent = particleParent;
            }
            particles.Add(obj);
            currentDirection.Add(CalculateDir());

            // Multiplies the prefab's own x and y scale by the spawner's, with z fixed at 1.
            obj.transform.localScale = new Vector3(transform.localScale.x * obj.transform.localScale.x, transform.localScale.y * obj.transform.localScale.y, 1);
        }
    }

    /////////////////////////////////////////////////////////////////
    public void MoveAllParticles(float time)
    {
        float diffPosOffsetX = 0;
        if (antParentPos != parent.transform.position)
        {
            // Example: if the parent moves from x=10 to x=12, the difference is -2, so every
            // particle gains +2 in x and follows it.
            diffPosOffsetX = antParentPos.x - parent.transform.position.x;
        }
        antParentPos = parent.transform.position;
        // The given time is doubled before it scales each direction.
        float TIME = time * 2.0f;
        for (int i = 0; i < numberOfParticles; ++i)
        {
            GameObject PARTICLE = particles[i];

            Vector3 pos = PARTICLE.transform.position;

            pos += currentDirection[i] * TIME;	

            pos.x -= diffPosOffsetX;

            PARTICLE.transform.position = pos;

            // The check uses the moved position, and a recycled particle keeps its z.
            if (PARTICLE.transform.position.y > transform.position.y + heightKill)
            {
                pos.y = transform.position.y;
                pos.x = transform.position.x;
                PARTICLE.transform.position = pos;
            }
        }
    }


    /////////////////////////////////////////////////////////////////
	protected override LogicState UpdateState()
	{        
		return currentState;
	}

    /////////////////////////////////////////////////////////////////
    public void UpdateByParent()
    {
        MoveAllParticles(Time.deltaTime);
    }

    /////////////////////////////////////////////////////////////////
    protected Vector3 CalculateDir()
    {
        Vector3 v;
        // The y component lies between 5 and 10 and the x drift within ±dev, so particles mostly
        // rise.
        v.x = Random.Range(-dev, dev);
        v.y = Random.Range(5.0f, 10.0f);
        v.z = 0f;
        
        return v;
    }

    /////////////////////////////////////////////////////////////////
    protected void CalculateRandomInitPos()
    {
        for (int i = 0; i < numberOfParticles; ++i)
        {
            Vector3 v = particles[i].transform.position;
            // With integer bounds Unity uses the int overload of Random.Range, which excludes the
            // maximum, so y offsets are whole numbers from 0 to heightKill-1.
            v.y = transform.position.y + Random.Range(0, heightKill);
            v.x = transform.position.x + Random.Range(-dev, dev);

            particles[i].transform.position = v;
        }
    }

    public int heightKill = 50;

    public float dev = 1.5f;
}

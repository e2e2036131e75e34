/*
 * Adds yellow spark particles to an energy generator on a randomised timer, then runs the
 * generator's own update.
 */
using UnityEngine;

public class VD_EnergyGeneratorSparks : VD_EnergyGenerator
{
    private float timeSinceLastParticleSpawned;

    public Vector3 particlesCenterDisplacement;

    public float sizeVariationPerc = 0.4f;
    public float sparkParticlesSize = 30.0f;
    public float positionVariation = 20.0f;
    public float timeBetweenParticleSpawn = 0.4f;
    public float timeVariationPerc = 0.2f;

    public override void Reset()
    {
        base.Reset();
        timeSinceLastParticleSpawned = GetNextParticleTime();
    }

    private float GetNextParticleTime()
    {
        // The interval varies by up to half of timeVariationPerc either way. With 0.4 and 0.2 it
        // falls between 0.36 and 0.44.
        return timeBetweenParticleSpawn + timeBetweenParticleSpawn * (0.5f - Random.value) * timeVariationPerc;
    }

    protected override LogicState UpdateState()
    {
        timeSinceLastParticleSpawned -= Time.deltaTime;

        if (timeSinceLastParticleSpawned <= 0.0f)
        {
			// Sparks are spawned only within physicsUpdateRadium of GetBornPosition, but the timer
			// restarts either way.
			if (Vector3.Distance(transform.position, gameWorldManager.GetBornPosition()) < physicsManager.physicsUpdateRadium)
			{
				// Shrinks the size by up to sizeVariationPerc, so 30 and 0.4 give a size from 18
				// to 30.
				float size = sparkParticlesSize - Random.value * sizeVariationPerc * sparkParticlesSize;
				Quaternion rotation = Quaternion.Euler (new Vector3 (0, 0, Random.value * 360));
                gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter, new Vector3(transform.position.x + (0.5f - Random.value) * positionVariation + particlesCenterDisplacement.x, transform.position.y + (0.5f - Random.value) * positionVariation + particlesCenterDisplacement.y, transform.position.z - 0.02f), rotation, size, "Yellow");
			}
            this.timeSinceLastParticleSpawned = GetNextParticleTime();
        }

        return base.UpdateState();
    }
}

/*
 * Plays a pooled particle effect at the first contact point and a positional sound each time this
 * object collides, ignoring collisions in its first half second. Particles are rate-limited by
 * timeLimitBetweenEffects and are skipped while pooledEffectIndex is -1. Sound plays on every
 * collision once a category is set, with volume scaled by impact speed.
 */
using UnityEngine;

//Controls Game Effects (Particles, Sounds, etc.) for Collisions
public class CollisionResponse : MonoBehaviour
{
	#region Variables
		//Effects Settings
		public int pooledEffectIndex = -1;
		public float pooledEffectLifetime = 3.0f;
		public float timeLimitBetweenEffects = 0.5f;
		public string audioEffectCategory = string.Empty;
		public float  audioEffectVolume = 1.0f;
		
		private float lastEffectTime = 0.0f;
		private float spawnTime;
	#endregion
	
	#region Unity
	// Called when the scene first starts
	void Start ()
	{
		spawnTime = Time.time;
	}

	void OnCollisionEnter(Collision data)
	{
		// Suppresses effects for contacts in the first 0.5 s after Start, such as landing at
		// spawn.
		if(Time.time < spawnTime + 0.5f)
			return;
		//Render Particle Effect
		if(Time.time > lastEffectTime + timeLimitBetweenEffects && pooledEffectIndex > -1)
		{
			lastEffectTime = Time.time;
			
			// The single-argument Get treats the index as a category and returns an object from a
			// random pool in it.
			var g = gardador.Pooling.PoolingManager.Get(pooledEffectIndex);
			g.transform.position = data.contacts[0].point;
			g.gameObject.SetActive(true);
			// Setting the delay after SetActive replaces any timer the object's own lifetime armed
			// in OnEnable.
			g.ReturnToPool(pooledEffectLifetime);
		}
		if(audioEffectCategory.Length > 0)
		{
			// Example: a volume of 1 and a 4 m/s impact pass 4 to AudioManager.Play.
			AudioManager.Play(audioEffectCategory, transform.position, audioEffectVolume * data.relativeVelocity.magnitude);
		}
	}
	#endregion
}

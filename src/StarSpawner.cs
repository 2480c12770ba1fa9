/*
 * Abstract base for star spawn patterns. Subclasses spawn, cancel and react to collected stars.
 * The base supplies a probability that depends on the star count, plus a helper that places a
 * pooled star around the player.
 */
using UnityEngine;

public abstract class StarSpawner : MonoBehaviour 
{
	public IntRange activeAtStars = new IntRange (0, -1);

	public float probability = 1;

	internal abstract void Spawn(int numStars, StarsManager manager, Transform playerTransform);

	internal abstract void Cancel();

	internal abstract void StarCollected();

	internal virtual float GetProbability(int numStars)
	{
		// A negative max means no upper bound, with an inclusive min. Otherwise both bounds are
		// exclusive, so a range of (5, 10) gives probability only for 6 to 9 stars.
		if (activeAtStars.max < 0)
		{
			return numStars >= activeAtStars.min ? probability : 0;
		}
		else
		{
			return numStars > activeAtStars.min && numStars < activeAtStars.max ? probability : 0;
		}
	}

	protected virtual GameObject SpawnStar(StarsManager manager, Transform playerTransform)
	{
		GameObject instance = manager.starsPool.Obtain ();
		SpawnUtils.RandomizePosition (instance.transform, playerTransform.position, manager.distanceRange, manager.angleRanges);
		instance.SetActive (true);
		manager.StarSpawned (instance);
		return instance;
	}
}

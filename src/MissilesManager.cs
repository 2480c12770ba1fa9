using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns missiles around the player, aimed at it, and releases them when they are destroyed or
/// run out of fuel.
/// </summary>
public class MissilesManager : MonoBehaviour {

	public static MissilesManager instance;

	public ObjectPool missilePool;
	public float firstSpawnDelay = 3;
	public Function.Parameters spawnFunction = new Function.Parameters();
	public FloatRange distanceRange = new FloatRange(70, 80);
	public FloatRange[] angleRanges = { new FloatRange(0, 360) };

	private List<Missile> missiles = new List<Missile>();
	private Function spawnDelay;
	private int numSpawnedMissiles;
	private int destroyedFrame = -1;
	private int numDestroyedInFrame;

	private void Awake () {
		if(instance == null) {
			instance = this;
		}
		else if(instance != this) {
			Destroy(gameObject);
		}
		spawnDelay = Function.GetFunction(spawnFunction);
	}

	public void StartSpawning () {
		Invoke("SpawnMissile", firstSpawnDelay * GameParamsProvider.instance.Params.delayMultiplier);
	}

	public void StopSpawning () {
		CancelInvoke("SpawnMissile");
	}

	private void SpawnMissile () {
		float distanceMultiplier = GameParamsProvider.instance.Params.missilesDistanceMultiplier;
		Transform player = GameController.instance.player.transform;
		Missile missile = missilePool.Obtain().GetComponent<Missile>();
		SpawnUtils.RandomizePosition(missile.transform, player.position,
			new FloatRange(distanceRange.min * distanceMultiplier, distanceRange.max * distanceMultiplier), angleRanges);
		missile.target = player;
		missile.gameObject.SetActive(true);
		missiles.Add(missile);
		numSpawnedMissiles++;
		Invoke("SpawnMissile", spawnDelay.Value(numSpawnedMissiles));
	}

	public void Reset () {
		StopSpawning();
		numSpawnedMissiles = 0;
		foreach (Missile missile in missiles) {
			missile.gameObject.SetActive(false);
		}
		missiles.Clear();
	}

	/// <summary>
	/// Once the game is over, each missile in flight homes on a random one of them instead.
	/// </summary>
	public void SetRandomTarget () {
		foreach (Missile missile in missiles) {
			missile.target = missiles[Random.Range(0, missiles.Count)].transform;
		}
	}

	/// <summary>
	/// Releases a missile without a bonus, e.g. when its fuel runs out.
	/// </summary>
	public void Release (Missile missile) {
		missiles.Remove(missile);
		missile.gameObject.SetActive(false);
	}

	/// <summary>
	/// Each missile past the second destroyed in one frame counts as one additional missile.
	/// </summary>
	public void MissileDestroyed (Missile missile) {
		if(!missiles.Contains(missile)) return;

		Release(missile);
		if(destroyedFrame != Time.frameCount) {
			destroyedFrame = Time.frameCount;
			numDestroyedInFrame = 0;
		}
		numDestroyedInFrame++;
		if(numDestroyedInFrame > 2) {
			GameController.instance.AdditionalMissilesDestroyed(1);
		}
	}
}

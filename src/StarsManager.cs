/*
 * While spawning, CheckStars releases stars that are farther than releaseDistance from the player,
 * once every checkDelay seconds. Spawners add their stars through StarSpawned. Each release,
 * whether the star was collected or left behind, is reported to the current spawner through
 * StarCollected. Reset deactivates every tracked star and zeroes the collected count that the
 * choice of wave depends on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns stars in waves around the player, each wave from a StarSpawner picked at random by its
/// probability for the stars collected so far; stars left far away are released.
/// </summary>
public class StarsManager : MonoBehaviour {

	public static StarsManager instance;

	public ObjectPool starsPool;
	public FloatRange distanceRange = new FloatRange(30, 60);
	public FloatRange[] angleRanges = { new FloatRange(0, 360) };
	public StarSpawner[] spawners;
	public float releaseDistance = 150;
	public float checkDelay = 1;

	private List<GameObject> stars = new List<GameObject>();
	private StarSpawner currentSpawner;
	private int numStarsCollected;

	private void Awake () {
		if(instance == null) {
			instance = this;
		}
		else if(instance != this) {
			Destroy(gameObject);
		}
	}

	public void StartSpawning () {
		// The coroutine is started by name so that StopSpawning can stop it by name.
		StartCoroutine("CheckStars");
		NextWave();
	}

	public void StopSpawning () {
		StopCoroutine("CheckStars");
		if(currentSpawner != null) {
			currentSpawner.Cancel();
		}
	}

	public void Reset () {
		StopSpawning();
		currentSpawner = null;
		numStarsCollected = 0;
		foreach (GameObject star in stars) {
			star.SetActive(false);
		}
		stars.Clear();
	}

	/// <summary>
	/// Called by the current spawner when its wave is done.
	/// </summary>
	public void NextWave () {
		float total = 0;
		foreach (StarSpawner spawner in spawners) {
			total += spawner.GetProbability(numStarsCollected);
		}
		// Each spawner's probability is a slice of the range from 0 to total. For example, with
		// probabilities 1, 0 and 3 the total is 4; a pick of 2.5 passes the first (2.5 > 1,
		// leaving 1.5), skips the second because it is 0, and the third takes it because 1.5 <= 3.
		float pick = Random.Range(0f, total);
		foreach (StarSpawner spawner in spawners) {
			float probability = spawner.GetProbability(numStarsCollected);
			if(probability > 0 && pick <= probability) {
				currentSpawner = spawner;
				spawner.Spawn(numStarsCollected, this, GameController.instance.player.transform);
				return;
			}
			pick -= probability;
		}
	}

	public void StarSpawned (GameObject star) {
		stars.Add(star);
	}

	public void StarCollected (GameObject star) {
		numStarsCollected++;
		Release(star);
	}

	private void Release (GameObject star) {
		stars.Remove(star);
		star.SetActive(false);
		// This runs for every released star, including ones released in CheckStars for being too
		// far away.
		currentSpawner.StarCollected();
	}

	private IEnumerator CheckStars () {
		while(true) {
			Vector3 playerPosition = GameController.instance.player.transform.position;
			// The loop goes backwards because Release removes the star from the list during it.
			for (int i = stars.Count - 1; i >= 0; i--) {
				if(Vector3.Distance(stars[i].transform.position, playerPosition) > releaseDistance) {
					Release(stars[i]);
				}
			}
			yield return new WaitForSeconds(checkDelay);
		}
	}
}

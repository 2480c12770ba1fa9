/*
 * Spawns pooled power-ups at a random distance and angle from the player in a chain: after the
 * first spawn, each new spawn is scheduled with Invoke only when a tracked power-up is collected
 * or left behind. StartSpawning schedules the first spawn and starts a coroutine that, every
 * checkDelay seconds, deactivates any power-up more than visibleDistance above the player and
 * schedules a replacement. Each later delay comes from a function of how many have spawned so far.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpManager : MonoBehaviour {

	public float firstSpawnDelay;
	public Function.Parameters spawnFunction;
	public ObjectPool powerUpPool;
	public FloatRange distanceRange = new FloatRange (80, 90);
	public FloatRange[] angleRanges;
	public float checkDelay = 1;
	public float visibleDistance = 50;
	
	private GameParamsProvider paramsProvider;
	private List<GameObject> powerUps;
	private GameController gameController;
	private Function spawnDelay;
	private int numSpawnedPowerUps;
	
	private void Awake () {
		powerUps = new List<GameObject>();
		spawnDelay = Function.GetFunction(spawnFunction);
	}
	
	private void Start () {
		paramsProvider = GameParamsProvider.instance;
		gameController = GameController.instance;
	}
	
	private IEnumerator CheckPowerUps () {
		while(true) {
			if(numSpawnedPowerUps > 0 && powerUps.Count > 0) {
				Vector3 playerPosition = gameController.player.transform.position;
				// Walks backward so removing the current item doesn't skip the ones not yet
				// visited.
				for (int i = powerUps.Count - 1; i >= 0; i--) {
					GameObject powerUp = powerUps[i];
					if(powerUp.transform.position.y > playerPosition.y + visibleDistance) {
						// remove
						powerUp.SetActive(false);
						powerUps.Remove(powerUp);
						Invoke("SpawnPowerUp", spawnDelay.Value(numSpawnedPowerUps));
					}
				}
			}
			yield return new WaitForSeconds(checkDelay);
		}
	}
	
	public void StartSpawning () {
		// The first delay is scaled by the game parameters; later delays come from spawnDelay.
		Invoke("SpawnPowerUp", firstSpawnDelay * paramsProvider.Params.delayMultiplier);
		StartCoroutine("CheckPowerUps");
	}
	
	public void StopSpawning () {
		CancelInvoke("SpawnPowerUp");
		StopCoroutine("CheckPowerUps");
	}
	
	public void SpawnPowerUp () {
		GameObject powerUp = powerUpPool.Obtain();
		SpawnUtils.RandomizePosition(powerUp.transform, gameController.player.transform.position, distanceRange, angleRanges);
		powerUp.SetActive(true);
		powerUps.Add(powerUp);
		numSpawnedPowerUps++;
	}
	
	/// <summary>
	/// Cancels pending spawns and deactivates the tracked power-ups, but leaves the check coroutine
	/// running. Unity also calls a method named Reset in the editor.
	/// </summary>
	public void Reset () {
		CancelInvoke("SpawnPowerUp");
		numSpawnedPowerUps = 0;
		foreach (var powerUp in powerUps) {
			powerUp.SetActive(false);
		}
		powerUps.Clear();
	}
	
	public void PowerUpCollected (GameObject powerUp) {
		// Untracked objects are ignored, so a power-up already removed can't schedule a second
		// replacement.
		if(!powerUps.Contains(powerUp)) return;
		
		// remove
		powerUps.Remove(powerUp);
		SoundController.instance.PlayPowerUpCollected(powerUp.tag);
		Invoke("SpawnPowerUp", spawnDelay.Value(numSpawnedPowerUps));
	}
	
	public List<GameObject> PowerUps {
	  	get {
			return powerUps;
		}
	}
}

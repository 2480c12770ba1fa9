using UnityEngine;

/// <summary>
/// Spawns a wave of count stars at once and asks the manager for the next wave when all of them
/// are collected or released.
/// </summary>
public class GroupStarSpawner : StarSpawner {

	public int count = 5;

	private StarsManager manager;
	private int numLeft;

	internal override void Spawn (int numStars, StarsManager manager, Transform playerTransform) {
		this.manager = manager;
		numLeft = count;
		for (int i = 0; i < count; i++) {
			SpawnStar(manager, playerTransform);
		}
	}

	internal override void Cancel () {
		numLeft = 0;
	}

	internal override void StarCollected () {
		numLeft--;
		if(numLeft == 0) {
			manager.NextWave();
		}
	}
}

using UnityEngine;

/*	keeps spawned objects for reuse */
public static class GameObjectPool {

	// Deactivating calls the object's OnDisable handlers, which reset it for its next use.
	public static void Recycle (GameObject obj) {
		obj.SetActive (false);
	}
}

/*
 * Logs each game event with its value, or each enemy death by name. It then passes the event to
 * the subscribers of the matching static event; with no subscribers, only the log happens.
 */
using UnityEngine;
using System;

/*	hands game events on to whoever listens */
public static class RelayEvents {

	public enum CurrentEvent {
		EnemyEscaped,
		PlayerDied
	}

	public static event Action<CurrentEvent, int> OnEvent;
	public static event Action<Transform> OnEnemyDeath;

	public static void RelayThisEvent (CurrentEvent currentEvent, int value) {
		Debug.Log ("Event " + currentEvent + " " + value);
		if (OnEvent != null)
			OnEvent (currentEvent, value);
	}

	public static void RelayEnemyDeath (Transform enemy) {
		Debug.Log ("Enemy died: " + enemy.name);
		if (OnEnemyDeath != null)
			OnEnemyDeath (enemy);
	}
}

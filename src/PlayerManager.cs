/*
 * Subtracts each hit from the player's health and tells GameManager once, the first time health
 * reaches zero or below.
 */
using UnityEngine;

/*	the player's health */
public class PlayerManager : MonoBehaviour {

	public int health = 20;

	private bool dead;

	public void InjectDamage (int damage) {
		health -= damage;
		Debug.Log ("Player health " + health);

		if (health <= 0 && !dead) {
			dead = true;
			GameManager.Instance.PlayerDied ();
		}
	}
}

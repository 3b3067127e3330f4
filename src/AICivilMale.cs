using UnityEngine;

/*	a civilian that zombies hunt */
public class AICivilMale : MonoBehaviour {

	public int health = 10;

	public void Damage (int damage) {
		health -= damage;
		if (health > 0)
			return;

		Debug.Log (name + " died");
		Destroy (gameObject);

		// The game is lost when no listed civilian is left alive.
		foreach (GameObject target in CivilianMngr.Instance._targets) {
			if (target != null && target != gameObject && target.GetComponent<AICivilMale> () != null && target.GetComponent<AICivilMale> ().health > 0)
				return;
		}
		GameManager.Instance.CiviliansDied ();
	}
}

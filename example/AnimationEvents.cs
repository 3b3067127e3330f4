using UnityEngine;

/*	the host's part: the events that a zombie's animation clips send while they play */
public class AnimationEvents : MonoBehaviour {

	private Animator anim;
	private bool crawlStarted;

	void Start () {
		anim = GetComponent<Animator> ();
	}

	void Update () {
		if (!anim.enabled)
			return;
		// The attack clips send the damage; ForwardDamage lets one hit a second through.
		if (anim.GetBool ("Hit") || anim.GetBool ("hitHand"))
			gameObject.SendMessage ("SendDamage", 1);
		if (anim.GetBool ("Crawl") && !crawlStarted) {
			crawlStarted = true;
			gameObject.SendMessage ("SetCrawling");
		}
	}
}

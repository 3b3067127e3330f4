/*
 * Deals melee damage from an AI to its current target at most once per second. A target not named
 * Player takes it through AICivilMale at any range, while the Player is only hurt within 2.3 units
 * and also gets a hit sound and a blood screen.
 */
using UnityEngine;

public class ForwardDamage : MonoBehaviour {

	public AudioClip hit;
	public float hitDistance;

	private AudioSource aSource;
	private GameObject target;
	private Transform _transform;
	private float hitTime;
	// Use this for initialization
	void Start () {
		aSource = GetComponent<AudioSource>();
		_transform = transform;
	}

	public void SendDamage (int damage)
	{
		if(Time.time > hitTime)
		{
			// A call that arrives early is dropped, not queued.
			hitTime = Time.time + 1f;
			target = GetComponent<AIScript>()._target;
			if(target != null && target.name != "Player")
			{
				target.GetComponent<AICivilMale>().Damage(damage);
			}else if(target != null && target.name == "Player" && Vector3.Distance(target.transform.position, _transform.position) < 2.3f)
			{
				target.GetComponent<PlayerManager>().InjectDamage(damage);
				aSource.PlayOneShot(hit);
				GameManager.Instance.SetBloodScreen();
			}
		}
	}
}

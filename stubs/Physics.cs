// Stand-in for Unity's physics (UnityEngine.Physics, colliders, Rigidbody), written for this project.
// It is not the real engine: a collider is an axis-aligned box of its size around its transform,
// forces only change a body's velocity, and a character controller moves without collisions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse }

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public struct RaycastHit
	{
		public float distance;
		public Vector3 normal;
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		static IEnumerable<Collider> Colliders(int layerMask)
		{
			return Host.objects.Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0)
				.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled);
		}

		/// <summary>The nearest box the ray enters within maxDistance; a box it starts inside is ignored.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
		{
			hitInfo = new RaycastHit { distance = maxDistance };
			Vector3 d = direction.normalized;
			foreach (Collider c in Colliders(layerMask))
			{
				Vector3 min = c.transform.position - c.size / 2f, max = c.transform.position + c.size / 2f;
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				int axis = 0;
				for (int i = 0; i < 3; i++)
				{
					if (Math.Abs(d[i]) < 1e-7f)
					{
						if (origin[i] < min[i] || origin[i] > max[i]) exit = float.NegativeInfinity;
						continue;
					}
					float t1 = (min[i] - origin[i]) / d[i], t2 = (max[i] - origin[i]) / d[i];
					if (Math.Min(t1, t2) > enter)
					{
						enter = Math.Min(t1, t2);
						axis = i;
					}
					exit = Math.Min(exit, Math.Max(t1, t2));
				}
				if (enter < 0f || enter > exit || enter > hitInfo.distance) continue;
				Vector3 normal = Vector3.zero;
				if (axis == 0) normal.x = -Math.Sign(d.x);
				else if (axis == 1) normal.y = -Math.Sign(d.y);
				else normal.z = -Math.Sign(d.z);
				hitInfo = new RaycastHit { distance = enter, normal = normal, collider = c };
			}
			return hitInfo.collider != null;
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			RaycastHit hit;
			return Raycast(start, end - start, out hit, (end - start).magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return Colliders(-1).Where(c =>
			{
				Vector3 p = c.transform.position, h = c.size / 2f;
				Vector3 nearest = new Vector3(Math.Clamp(position.x, p.x - h.x, p.x + h.x), Math.Clamp(position.y, p.y - h.y, p.y + h.y), Math.Clamp(position.z, p.z - h.z, p.z + h.z));
				return (nearest - position).sqrMagnitude <= radius * radius;
			}).ToArray();
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public Vector3 size = new Vector3(1f, 1f, 1f);

		/// <summary>The Rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>() != null) return t.GetComponent<Rigidbody>();
				return null;
			}
		}
	}

	public class BoxCollider : Collider { }

	public class CharacterController : Collider
	{
		/// <summary>Moves by speed x deltaTime along the ground (y is ignored), with no gravity or collisions.</summary>
		public bool SimpleMove(Vector3 speed)
		{
			speed.y = 0f;
			transform.position += speed * Time.deltaTime;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public float drag;
		public float angularDrag;
		public float mass = 1f;
		public Vector3 velocity;

		/// <summary>Changes the velocity of a body that is not kinematic; a force acts for one step.</summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			if (mode != ForceMode.Acceleration) force = force / mass;
			velocity += mode == ForceMode.Impulse ? force : force * Host.FrameTime;
		}

		/// <summary>Pushes away from a point below the explosion by upwardsModifier, weaker with distance.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 away = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
			AddForce(away.normalized * explosionForce * Math.Max(0f, 1f - away.magnitude / explosionRadius));
		}
	}

	public class CharacterJoint : Component
	{
		public bool enableProjection;
	}
}

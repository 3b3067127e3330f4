// Stand-in for the Lean Pool plug-in (Lean.LeanPool), written for this project: a spawn is a new
// copy of the prefab, and nothing is pooled. It is not the real plug-in.
using UnityEngine;

namespace Lean
{
	public static class LeanPool
	{
		public static GameObject Spawn(GameObject prefab)
		{
			return (GameObject)Object.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
		}
	}
}

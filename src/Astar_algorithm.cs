using UnityEngine;
using System.Collections.Generic;

/*	A* path finding over the objects tagged node, from the zombie to a target */
public class Astar_algorithm : MonoBehaviour {

	public LayerMask obstacles; //what blocks the line between two points

	/// <summary>
	/// Returns the nodes to walk in order, ending with the target itself (only the target when the
	/// line to it is clear), or null when the target cannot be reached. Two points are linked when
	/// the line between them is clear, at the cost of their distance.
	/// </summary>
	public List<Transform> ExecuteAstar (Transform target) {

		List<Vector3> points = new List<Vector3> ();
		List<Transform> nodes = new List<Transform> ();
		points.Add (transform.position);
		nodes.Add (transform);
		foreach (GameObject node in GameObject.FindGameObjectsWithTag ("node")) {
			if (node.transform != target) {
				points.Add (node.transform.position);
				nodes.Add (node.transform);
			}
		}
		points.Add (target.position);
		nodes.Add (target);

		int goal = points.Count - 1;
		float[] cost = new float[points.Count];
		int[] from = new int[points.Count];
		bool[] open = new bool[points.Count];
		bool[] closed = new bool[points.Count];
		for (int i = 1; i < points.Count; i++)
			cost [i] = Mathf.Infinity;
		open [0] = true;

		while (true) {
			// The open point with the least cost so far plus the straight distance to the goal.
			int current = -1;
			for (int i = 0; i < points.Count; i++) {
				if (open [i] && (current < 0 || cost [i] + Vector3.Distance (points [i], points [goal]) < cost [current] + Vector3.Distance (points [current], points [goal])))
					current = i;
			}
			if (current < 0)
				return null;
			if (current == goal)
				break;

			open [current] = false;
			closed [current] = true;
			for (int i = 1; i < points.Count; i++) {
				float newCost = cost [current] + Vector3.Distance (points [current], points [i]);
				if (!closed [i] && newCost < cost [i] && !Physics.Linecast (points [current], points [i], obstacles)) {
					cost [i] = newCost;
					from [i] = current;
					open [i] = true;
				}
			}
		}

		List<Transform> path = new List<Transform> ();
		for (int i = goal; i != 0; i = from [i])
			path.Insert (0, nodes [i]);
		return path;
	}
}

// Stand-in for the Final IK plug-in's BipedIK (RootMotion.FinalIK), written for this project: a
// script that does nothing; the game only turns it off. It is not the real plug-in.
using UnityEngine;

namespace RootMotion.FinalIK
{
	public class BipedIK : MonoBehaviour { }
}

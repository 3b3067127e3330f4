// Stand-in for Unity's UI (UnityEngine.UI), written for this project: a slider keeps its value and
// nothing is drawn. It is not the real UI.
namespace UnityEngine.UI
{
	public class Slider : MonoBehaviour
	{
		public float value;
	}

	public class Text : MonoBehaviour { }
}

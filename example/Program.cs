using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;

/*	the host's part: loads the scenes, runs the frames and passes on what the player does with the UI */
public static class Program {

	public static void Main () {
		Scenes.Register ();
		Application.LoadLevel ("MainMenu");
		Host.Frame ();

		string line;
		while ((line = Console.ReadLine ()) != null) {
			Console.WriteLine ("> " + line);
			string[] words = line.Split (new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length != 3 && !(words.Length == 2 && words [0] == "wait"))
				continue;
			GameObject target = GameObject.Find (words [1]);
			if (words [0] == "wait") {
				Host.Run (float.Parse (words [1], CultureInfo.InvariantCulture));
			} else if (target == null) {
				Console.WriteLine ("no active object " + words [1]);
			} else if (words [0] == "click") {
				target.SendMessage (words [2]);
			} else if (words [0] == "slide" && Scenes.sliderHandlers.ContainsKey (words [1])) {
				target.GetComponent<Slider> ().value = float.Parse (words [2], CultureInfo.InvariantCulture);
				GameObject.Find ("Zoom").SendMessage (Scenes.sliderHandlers [words [1]]);
			}
		}
	}
}

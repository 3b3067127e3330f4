/*
 * Registers the scenes, loads MainMenu and runs one frame. It then reads commands from standard
 * input until input ends, echoing each one. "wait S" runs S seconds of frames (1.5 gives 75
 * frames). "click OBJECT METHOD" sends that message to the object. "slide SLIDER VALUE" sets a
 * listed slider and sends Zoom the slider's handler.
 */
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
		float value;
		while ((line = Console.ReadLine ()) != null) {
			Console.WriteLine ("> " + line);
			string[] words = line.Split (new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 2 && words [0] == "wait" && float.TryParse (words [1], NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
				Host.Run (value);
			} else if (words.Length == 3 && GameObject.Find (words [1]) == null) {
				Console.WriteLine ("no active object " + words [1]);
			} else if (words.Length == 3 && words [0] == "click") {
				GameObject.Find (words [1]).SendMessage (words [2]);
			} else if (words.Length == 3 && words [0] == "slide" && Scenes.sliderHandlers.ContainsKey (words [1])
					&& float.TryParse (words [2], NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
				GameObject.Find (words [1]).GetComponent<Slider> ().value = value;
				GameObject.Find ("Zoom").SendMessage (Scenes.sliderHandlers [words [1]]);
			}
		}
	}
}

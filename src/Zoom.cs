/*
 * Runs the sniper scope: a zoom slider sets the camera field of view and look speed, and a
 * sensitivity slider scales the base look speed and saves it. Start takes the touch controller's
 * original rotateSpeed before applying the saved sensitivity, and every later speed is derived
 * from that value. Entering the scope and leaving it must alternate, because each one moves the
 * weapon by one unit and toggles the crosshairs.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (AudioSource))]
public class Zoom : MonoBehaviour {


	public GameObject scopeModel;
	public Slider _slider;
	public Slider _sensSlider;

	private touchCntrl touchControl;	
	private float rotSpeed;
	private float origrotSpeed;	
	private GameObject fps_sniper;
	
	private bool isZooming;

	private GameObject crosshair;
	private GameObject[] scopeCross;

	private Text ztext;
	private string[] zoomValues;


	// Use this for initialization
	void Start () {

		// Taken before GetSensitivity runs, so origrotSpeed is the unscaled speed from the touch
		// controller.
		touchControl = GameObject.Find ("TPAD").GetComponent<touchCntrl> ();
		rotSpeed = touchControl.rotateSpeed;
		origrotSpeed = rotSpeed;

		fps_sniper = GameObject.Find ("fps_sniper");

		crosshair = GameObject.Find ("Cross");
		scopeCross = GameObject.FindGameObjectsWithTag ("scopeCross");
		ActivateScopeCross (false);

		ztext = GameObject.Find ("Ztext").GetComponent<Text> ();

		GetSensitivity ();
	}

	void ActivateScopeCross (bool activate){
		// Only the first two objects tagged scopeCross are used, and at least two must exist.
		scopeCross [0].SetActive (activate);
		scopeCross [1].SetActive (activate);
	}

	/// <summary>
	/// Slider value 1 means no magnification. Moving above 1 enters the scope and returning to
	/// exactly 1 leaves it. Above 1 the field of view is 60/value, so value 4 gives 15 degrees,
	/// and each move after entering also sets a quarter of the look speed.
	/// </summary>
	public void zoomaa () {
			if (isZooming && _slider.value == 1) {
					ActivateZoom (false);
			} else if (!isZooming && _slider.value > 1) {
					ActivateZoom (true);
					Camera.main.fieldOfView = 60 / _slider.value;
			} else {
					// Also reached when not zooming with the value at 1, which resets the field of
					// view to 60 and the look speed to rotSpeed.
					Camera.main.fieldOfView = 60 / _slider.value;
					touchControl.rotateSpeed = rotSpeed / _slider.value;
			}
	}

	public void SensChanged () {
		// The base speed is scaled by one plus the slider value: origin 10 at value 0.5 gives 15,
		// and at zoom 3 that gives 5.
		rotSpeed = origrotSpeed + _sensSlider.value * origrotSpeed;

		if (_slider.value > 1)
			touchControl.rotateSpeed = rotSpeed/_slider.value;
		else
			touchControl.rotateSpeed = rotSpeed;
	}

	public void SaveNewChange () {
		PlayerPrefs.SetFloat ("sensitivity", _sensSlider.value);
	}

	void GetSensitivity () {
		if (PlayerPrefs.HasKey ("sensitivity"))
			_sensSlider.value = PlayerPrefs.GetFloat ("sensitivity");
	}

	public void SetSlider () {
		if (_slider.value > 1)
			_slider.value = 1;
	}

	public void ActivateZoom (bool activate) {
			if (activate) {
					scopeModel.SetActive (true);
					isZooming = true;

					// Each call moves the weapon one unit down, and the exit branch moves it back
					// up, so two entries in a row would leave it offset.
					fps_sniper.transform.Translate (-Vector3.up);				

					// This speed holds only until the next zoom slider move recomputes it as
					// rotSpeed divided by the zoom value.
					touchControl.rotateSpeed = rotSpeed - 5;
			
					crosshair.SetActive (false);
					ActivateScopeCross (true);

			} else {

					isZooming = false;
					scopeModel.SetActive (false);

					fps_sniper.transform.Translate (Vector3.up);

					Camera.main.fieldOfView = 60;
					
					touchControl.rotateSpeed = rotSpeed;
						
					crosshair.SetActive (true);
					ActivateScopeCross (false);	
			}
	}


}

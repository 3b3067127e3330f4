/*
 * Runs the game's scene flow, pause and end states, and the ad hook through a scene-wide
 * GameManager. UI buttons and gameplay scripts call its public methods, which toggle menu objects
 * and set Time.timeScale. PlayerDied and ShowInterstitial only raise a flag, and Update keeps
 * asking the GoogleMobileAdsDemoScript on the same object to show the ad until one is ready. The
 * ad is only requested in the "bigTerrain" scene.
 */
using UnityEngine;
using System.Collections;

/*	controls game states and ui buttons */
public class GameManager : MonoBehaviour {

	private static GameManager instance;

	public GameObject pausemenu; //the pause menu
	public GameObject loading; //loading screen
	public GameObject gameOver;
	public GameObject bloodScreen;
	public GameObject resumebutton; //resume button in the pause menu

	private bool showInterstitial;

	private GoogleMobileAdsDemoScript adScript;

	/// <summary>
	/// Looked up lazily with FindObjectOfType and cached, so it stays null while no GameManager
	/// exists in the scene.
	/// </summary>
	public static GameManager Instance{
		get{
			if(instance == null){
				instance = (GameManager) FindObjectOfType(typeof(GameManager));
			}
			return instance;
		}
	}

	// Use this for initialization
	void Awake () {
	
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void Start () {

		adScript = GetComponent <GoogleMobileAdsDemoScript>();

		//just request interstitial in the actual game scenes
		if (Application.loadedLevelName == "bigTerrain")
			adScript.RequestInterstitial ();
	}


	void Update () {
		
		// Retried every frame and cleared only once the ad was actually shown, so a not-yet-loaded
		// ad is shown as soon as it finishes loading.
		if (showInterstitial && adScript.ShowInterstitial())
			showInterstitial = false;
	}

	public void StartGame () {
		// Invoke runs on scaled time, so this half-second delay assumes timeScale is not near
		// zero.
		Invoke ("DelayStart", 0.5f);
	}

	void DelayStart () {
		Application.LoadLevel ("bigTerrain");
		loading.SetActive (true);
	}

	//buttons onclick events
	//rate button
	public void RateGame () {
		Application.OpenURL("market://details?id=com.zentavel.zombiehunt");
	}

	//exit button
	public void Exit () {
		Application.Quit();
	}

	//pausegame
	public void PauseGame () {
		pausemenu.SetActive (true);
		// Near zero rather than zero: scaled timers run 1000 times slower, so 1 second of scaled
		// time takes about 1000 real seconds.
		Time.timeScale = 0.001f;
	}

	//resume game
	public void ResumeGame () {
		pausemenu.SetActive (false);
		Time.timeScale = 1f;
	}

	//main menu
	public void MainMenu () {
		// Restored before leaving, since timeScale is global and would otherwise carry the pause
		// into the next scene.
		Time.timeScale = 1;
		Application.LoadLevel ("MainMenu");
	}

	public void CiviliansDied () {
		StartCoroutine ("die");
	}

	IEnumerator die () {
		// WaitForSeconds uses scaled time, so this wait is one second only while the game is
		// unpaused.
		yield return new WaitForSeconds (1);
		pausemenu.SetActive (true);
		// Hiding resume leaves the pause menu without a way back into the finished stage.
		resumebutton.SetActive (false);
		Time.timeScale = 0.001f;
	}

	public void PlayerDied () {
		RelayEvents.RelayThisEvent (RelayEvents.CurrentEvent.PlayerDied, 0);

		showInterstitial = true;
		
		gameOver.SetActive (true);
		Time.timeScale = 0.001f;
	}

	public void ShowInterstitial () {
		showInterstitial = true;
		Debug.Log ("MAINOS");
	}

	public void StageWon (){
		
		pausemenu.SetActive (true);
		resumebutton.SetActive (false);
		Time.timeScale = 0;
	}

	public void SetBloodScreen () {
		bloodScreen.SetActive (true);
	}

}

/*
 * Drives the menus and ads through SendMessage and direct calls on GameManager and the ads script.
 * It reads the loaded level, active panels, Time.timeScale and the console lines that Play.Log
 * captures.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void MainMenuStartsTheLevelRatesAndExits()
	{
		Play.Load("MainMenu");
		GameObject manager = GameObject.Find("GameManager");
		GameObject loading = GameManager.Instance.loading;
		manager.SendMessage("StartGame");
		// StartGame loads bigTerrain between 0.46 and 0.52 s after the call, and LoadLevel only
		// queues the name, so the switch lands at the end of a frame.
		Host.Run(0.46f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Host.Run(0.06f);
		Assert.Equal("bigTerrain", Application.loadedLevelName);
		Assert.True(loading.activeSelf);
		Assert.NotNull(GameObject.Find("Zombie1"));

		manager.SendMessage("RateGame");
		manager.SendMessage("Exit");
		Assert.Contains("Application.OpenURL market://details?id=", Play.Log.ToString());
		Assert.Contains("Application.Quit", Play.Log.ToString());
	}

	[Fact]
	public void PauseResumeAndBackToTheMenu()
	{
		Play.Load("bigTerrain");
		GameObject manager = GameObject.Find("GameManager");
		GameObject pauseMenu = GameManager.Instance.pausemenu;
		// Pausing slows time to 0.001 instead of stopping it, and going to the main menu puts it
		// back to 1 before the level changes on the next frame.
		manager.SendMessage("PauseGame");
		Assert.True(pauseMenu.activeSelf);
		Assert.Equal(0.001f, Time.timeScale);
		manager.SendMessage("ResumeGame");
		Assert.False(pauseMenu.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		manager.SendMessage("PauseGame");
		manager.SendMessage("MainMenu");
		Assert.Equal(1f, Time.timeScale);
		Host.Frame();
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void PlayerDeathShowsGameOverAndTheInterstitialOnceLoaded()
	{
		Play.Load("bigTerrain");
		GameObject.Find("Player").GetComponent<PlayerManager>().InjectDamage(20);
		Assert.Equal(new[] { RelayEvents.CurrentEvent.PlayerDied }, Play.Events);
		Assert.True(GameManager.Instance.gameOver.activeSelf);
		Assert.Equal(0.001f, Time.timeScale);

		Host.Frame();
		Assert.DoesNotContain("HandleInterstitialOpened", Play.Log.ToString());
		Host.Run(0.1f);
		// Split gives two pieces for exactly one match, so the interstitial opens once, within 0.1
		// s but not on the first frame.
		Assert.Equal(2, Play.Log.ToString().Split("HandleInterstitialOpened").Length);
	}

	[Fact]
	public void LostCiviliansAndAWonStageShowTheMenuWithoutResume()
	{
		Play.Load("bigTerrain", "Zombie1", "Zombie2");
		GameManager manager = GameManager.Instance;
		foreach (string name in new[] { "Civilian1", "Civilian2", "Civilian3" })
			GameObject.Find(name).GetComponent<AICivilMale>().Damage(3);
		// With all three civilians hit for 3, the menu opens without its resume button between 0.9
		// and 1.1 s later. A won stage opens it at once and sets time to 0, not 0.001.
		Host.Run(0.9f);
		Assert.False(manager.pausemenu.activeSelf);
		Host.Run(0.2f);
		Assert.True(manager.pausemenu.activeSelf);
		Assert.False(manager.resumebutton.activeSelf);
		Assert.Equal(0.001f, Time.timeScale);

		Play.Load("bigTerrain");
		manager = GameManager.Instance;
		manager.StageWon();
		Assert.True(manager.pausemenu.activeSelf);
		Assert.False(manager.resumebutton.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		manager.SetBloodScreen();
		Assert.True(manager.bloodScreen.activeSelf);
	}

	[Fact]
	public void AdsLoadShowAndAreDestroyed()
	{
		Play.Load("MainMenu");
		Host.Run(0.1f);
		Assert.DoesNotContain("HandleInterstitialLoaded", Play.Log.ToString());

		Play.Load("bigTerrain");
		GoogleMobileAdsDemoScript ads = Play.Find<GoogleMobileAdsDemoScript>("GameManager");
		Host.Frame();
		Assert.False(ads.ShowInterstitial());
		Host.Frame();
		Assert.True(ads.ShowInterstitial());
		Assert.Contains("HandleInterstitialOpened", Play.Log.ToString());

		ads.RequestBanner();
		Host.Frame();
		Assert.Contains("HandleAdLoaded event received.", Play.Log.ToString());

		// The second banner and interstitial requests are followed by disabling the script before
		// the frame. Only one banner load is then logged, and no interstitial can show.
		ads.RequestBanner();
		ads.RequestInterstitial();
		ads.enabled = false;
		Host.Frame();
		Assert.Equal(2, Play.Log.ToString().Split("HandleAdLoaded").Length);
		Assert.False(ads.ShowInterstitial());
	}
}

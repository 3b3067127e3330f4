/*
 * Drives the scope zoom and look sensitivity. Moving the slider and calling zoomaa sets the field
 * of view to 60 divided by the zoom and the pad's rotateSpeed to 10 divided by it. SaveNewChange
 * keeps the sensitivity across a reload.
 */
using UnityEngine;
using Xunit;

public class ZoomTests
{
	Zoom zoom;
	touchCntrl pad;

	void Load()
	{
		Play.Load("bigTerrain", "Zombie1", "Zombie2");
		zoom = Play.Find<Zoom>("Zoom");
		pad = Play.Find<touchCntrl>("TPAD");
	}

	void Slide(float value)
	{
		zoom._slider.value = value;
		zoom.zoomaa();
	}

	[Fact]
	public void TheScopeOpensZoomsAndCloses()
	{
		Load();
		GameObject cross = GameObject.Find("Cross"), sniper = GameObject.Find("fps_sniper");
		GameObject[] scopeCross = GameObject.FindGameObjectsWithTag("scopeCross");
		float height = sniper.transform.position.y;
		Host.Frame();
		Assert.False(scopeCross[0].activeSelf);

		// At 2 the scope and its crosses show, the plain cross hides and the sniper model drops by
		// 1, and back at 1 all of it returns.
		Slide(2f);
		Assert.True(zoom.scopeModel.activeSelf && scopeCross[0].activeSelf && scopeCross[1].activeSelf);
		Assert.False(cross.activeSelf);
		Assert.Equal(height - 1f, sniper.transform.position.y, 4);
		Assert.Equal(30f, Camera.main.fieldOfView);
		Assert.Equal(5f, pad.rotateSpeed);

		Slide(4f);
		Assert.Equal(15f, Camera.main.fieldOfView);
		Assert.Equal(2.5f, pad.rotateSpeed);

		Slide(1f);
		Assert.False(zoom.scopeModel.activeSelf || scopeCross[0].activeSelf);
		Assert.True(cross.activeSelf);
		Assert.Equal(60f, Camera.main.fieldOfView);
		Assert.Equal(height, sniper.transform.position.y, 4);
		Assert.Equal(10f, pad.rotateSpeed);

		// SetSlider puts a slider left at 3 back to 1.
		zoom._slider.value = 3f;
		zoom.SetSlider();
		Assert.Equal(1f, zoom._slider.value);
	}

	[Fact]
	public void SensitivityScalesTheLookSpeedAndIsReadBack()
	{
		Load();
		Host.Frame();
		zoom._sensSlider.value = 0.5f;
		zoom.SensChanged();
		// Sensitivity 0.5 gives 15 at zoom 1, and 15 / 3 = 5 at zoom 3.
		Assert.Equal(15f, pad.rotateSpeed);
		Slide(3f);
		zoom.SensChanged();
		Assert.Equal(5f, pad.rotateSpeed);

		zoom.SaveNewChange();
		Application.LoadLevel("bigTerrain");
		Host.Run(0.04f);
		Assert.Equal(0.5f, Play.Find<Zoom>("Zoom")._sensSlider.value);
	}
}

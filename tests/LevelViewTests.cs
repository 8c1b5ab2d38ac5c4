/*
 * Drives level scenes through the shared GameTest helpers (OpenLevel, PlayLevel, Press) and the
 * Host clock, pointer and key fakes, then checks scene objects and saved prefs. One test walks the
 * in-level settings panel through its close paths, a hidden cheat, replay and exit. The other two
 * move the pointer and check the camera pivot's turn-and-snap, then the orbit, auto-rotate,
 * drag-threshold and tall-tower camera behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Settings in a level and the camera (jobs 8 and 21).</summary>
public class LevelViewTests : GameTest {
	[Fact]
	public void LevelSettingsCloseReplayExitAndHideACheatGift() {
		MonolithController mc = OpenLevel(1);
		Settings settings = mc.settings_go.GetComponent<Settings>();
		GameObject open = GameObject.Find("DefaultCanvas/settings_btn"), sound = settings.soundOn_btn.gameObject;
		Press(open);
		// Six presses before the game starts leave sound on, since an even count of toggles ends
		// where it began, and the cheat stays off.
		for (int i = 0; i < 6; i++) Press(sound);
		Assert.True(PlayerPrefsX.GetBool("SoundsOn"));
		Assert.False(PlayerPrefsX.GetBool("cheatOn"));
		Press(mc.puc.startGame_btn);
		// Four seconds lets the start popup close before the panel is opened again.
		Host.Run(4);
		Press(open);
		settings.GoCredits();
		// Each Escape goes down and up in separate frames, with 0.3 s for a close animation; the
		// first pass closes the credits and the second closes the settings panel.
		for (int i = 0; i < 2; i++) {
			Host.Key(KeyCode.Escape, true);
			Host.Frame();
			Host.Key(KeyCode.Escape, false);
			Host.Run(0.3f);
		}
		Assert.False(settings.credits.activeSelf);
		Assert.False(mc.settings_go.activeSelf);
		Press(open);
		Press(settings.gameObject, "closeSettings_btn");
		Host.Run(0.3f);
		Assert.False(mc.settings_go.activeSelf);
		Press(open);
		// After the game has started, one press turns sound off and five more, six in one visit to
		// the panel, switch the cheat on: the panel closes, the gift sprite is swapped and freeze
		// and rewind are set to three each.
		Press(sound);
		Assert.False(PlayerPrefsX.GetBool("SoundsOn"));
		for (int i = 0; i < 5; i++) Press(sound);
		Host.Run(0.3f);
		Assert.False(mc.settings_go.activeSelf);
		Assert.True(PlayerPrefsX.GetBool("cheatOn"));
		Assert.Same(mc.puc.imgur, mc.puc.gift_bg.sprite);
		Assert.Equal(new[] { 3 }, Ints("freeze"));
		Assert.Equal(new[] { 3 }, Ints("rewind"));
		Press(open);
		Press(settings.gameObject, "replay_btn");
		Host.Run(0.1f);
		// Replay reloads the scene, so the old controller reference is stale and a fresh one is
		// fetched.
		Assert.NotSame(mc, GameObject.Find("monolith").GetComponent<MonolithController>());
		mc = GameObject.Find("monolith").GetComponent<MonolithController>();
		Press(GameObject.Find("DefaultCanvas/settings_btn"));
		// Time is paused before exit so the asserts show that exit both loads scene 1 and sets the
		// time scale back to 1.
		Time.timeScale = 0;
		Press(mc.settings_go, "exit_btn");
		Host.Frame();
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void DraggingOffTheTowerTurnsTheCameraAndSnapsToAQuarter() {
		PlayLevel(1);
		Rotator rotator = GameObject.Find("camPivot").GetComponent<Rotator>();
		Image hint = rotator._rotateImage;
		void Move(float x, bool held) {
			Host.Pointer(new Vector3(x, 200, 0), held);
			Host.Frame();
		}
		// Eleven held steps of 20 px, from 100 to 300, should turn the pivot to between 46 and 60
		// degrees and show the hint at alpha 0.2.
		for (int x = 100; x <= 300; x += 20) Move(x, true);
		Assert.InRange(rotator.transform.eulerAngles.y, 46, 60);
		Assert.Equal(0.2f, hint.color.a, 3);
		Move(300, false);
		Host.Run(1);
		// After release the snap to the nearest quarter, 90 here, takes more than one second and
		// is done by two, and the hint is hidden again.
		Assert.NotEqual(90, rotator.transform.eulerAngles.y, 1);
		Host.Run(1);
		Assert.Equal(90, rotator.transform.eulerAngles.y, 1);
		Assert.Equal(0, hint.color.a);
		Move(300, true);
		Move(360, true);
		// A further 60 px drag from 90 turns past 100 but not to 120, and release snaps back to 90
		// within a quarter second.
		Assert.InRange(rotator.transform.eulerAngles.y, 100, 120);
		Move(360, false);
		Host.Run(0.25f);
		Assert.Equal(90, rotator.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void OrbitAutoRotateDragThresholdAndTallTowersView() {
		MonolithController mc = PlayLevel(1);
		Transform focus = Scenes.Obj("focus", null).transform;
		focus.position = new Vector3(0, 8, 0);
		MouseOrbitImproved orbit = Scenes.Obj("orbit", null, typeof(MouseOrbitImproved)).GetComponent<MouseOrbitImproved>();
		orbit.target = focus;
		orbit.transform.position = new Vector3(0, 8, -5);
		MC_AutoRotate spin = Scenes.Obj("spin", null, typeof(MC_AutoRotate)).GetComponent<MC_AutoRotate>();
		spin.rotation = new Vector3(0, 90, 0);
		Host.SetScreen(640, 1136, 420);
		EventSystem events = Scenes.Obj("events", null, typeof(EventSystem), typeof(DragCorrector)).GetComponent<EventSystem>();
		// On a 640 by 1136 screen at 420 dpi, Mouse X 1 and scroll 0.2 for one frame are expected
		// to turn the orbit 12 degrees about the focus and pull its distance from 5 to 4.
		Host.Pointer(new Vector3(20, 1100, 0), true);
		Host.Axis("Mouse X", 1);
		Host.Axis("Mouse ScrollWheel", 0.2f);
		Host.Frame();
		Quaternion turn = Quaternion.Euler(0, 12, 0);
		Assert.Equal(turn * new Vector3(0, 0, -4) + focus.position, orbit.transform.position);
		Host.Axis("Mouse X", 0);
		Host.Axis("Mouse ScrollWheel", 0);
		// A box collider one unit from the focus along the view line is expected to cut the orbit
		// distance to 0.5.
		Transform wall = Scenes.Obj("wall", null, typeof(BoxCollider)).transform;
		wall.position = focus.position + turn * new Vector3(0, 0, -1);
		wall.rotation = turn;
		Host.Frame();
		Assert.Equal(0.5f, orbit.distance, 3);
		Host.Pointer(new Vector3(20, 1100, 0), false);
		float before = spin.transform.eulerAngles.y;
		Host.Run(1);
		// The spinner set to 90 degrees per second turns about that much in one second, with slack
		// for frame steps.
		Assert.InRange(spin.transform.eulerAngles.y - before, 89.9f, 91.6f);
		// With DragCorrector on the event system, 12 px is the drag threshold expected at 420 dpi.
		Assert.Equal(12, events.pixelDragThreshold);
		// Seven rings on the controller and a fresh pivot are expected to set the main camera's
		// field of view to 28.
		mc.nivoji = new Transform[7];
		Scenes.Obj("pivot", null, typeof(Rotator)).GetComponent<Rotator>()._rotateImage = GameObject.Find("rotateImage").GetComponent<Image>();
		Host.Frame();
		Assert.Equal(28, Camera.main.fieldOfView);
		// With ten target rotations, a 200 px downward drag that starts on the tower is expected
		// to raise the camera to height 13.
		mc.targetRotations = new float[10];
		Vector3 tower = Finger.ScreenOf(new Vector3(0, 2, -2));
		Host.Pointer(tower, true);
		Host.Frame();
		Host.Pointer(tower - new Vector3(0, 200, 0), true);
		Host.Frame();
		Assert.Equal(13, Camera.main.transform.position.y, 3);
	}
}

/*
 * Opens or plays levels through GameTest and checks a level's start and its ring controls: the
 * tower OpenLevel builds, the start button's spin and ball drop, the start popup, and turning
 * rings by drag and swipe. Front gives the screen point of the lowest ring's position plus (0,
 * 0.5, −2), where the drags start, and Steps counts the rewind steps, which grow by one for each
 * spent move.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Level start, turning and swiping rings (jobs 9 to 11).</summary>
public class LevelTests : GameTest {
	static Vector3 Front(MonolithController mc) => Finger.ScreenOf(mc.nivoji[0].position + new Vector3(0, 0.5f, -2));
	static int Steps() => GameObject.Find("TimeController").GetComponent<TimeRewind>().rewindSteps.Count;

	[Fact]
	public void LevelStartSetsUpTheTowerAndStartButtonSpinsItAndDropsTheBall() {
		MonolithController mc = OpenLevel(6);
		// The four rings alternate 0 and 180 degrees, and they are back at those angles after the
		// start spin.
		Assert.Equal(new[] { 0f, 180, 0, 180 }, mc.nivoji.Select(t => Mathf.Round(t.localEulerAngles.y)));
		Assert.Equal(new[] { Color.red, Color.blue, Color.green, Color.red }, mc.nivoji.Select(t => t.GetComponent<Nivo>().baseColor));
		Assert.Equal(6, mc.nivoji[0].GetChild(0).renderer.sharedMaterial.floats["_max"]);
		Transform stars = GameObject.Find("DefaultCanvas/header/Stars").transform;
		Assert.Equal(10, stars.childCount);
		Assert.Equal(1, stars.GetChild(2).GetComponent<Image>().color.a);
		Assert.Equal(0.35f, stars.GetChild(3).GetComponent<Image>().color.a);
		// Ten stars fit in one row, so star 9 sits at x 9 × 34 = 306, y −10.
		Assert.Equal(new Vector3(306, -10, 0), stars.GetChild(9).localPosition);
		Host.Run(0.2f);
		Assert.True(mc.puc.videoAds_btn.activeSelf);
		// Passes when any of the three loops_ clones exists.
		Assert.Contains(new[] { "0_20", "20_40", "40_60" }, n => GameObject.Find("loops_" + n + "(Clone)"));
		Press(mc.puc.startGame_btn);
		Host.Run(1);
		Assert.False(mc.popupPannel.activeSelf);
		// One second after start the second ring is turned away from 180; by four seconds all
		// rings are back, and levels_started index 5 counts level 6.
		Assert.NotEqual(180, Mathf.Round(mc.nivoji[1].localEulerAngles.y));
		Host.Run(3);
		Assert.Equal(new[] { 0f, 180, 0, 180 }, mc.nivoji.Select(t => Mathf.Round(t.localEulerAngles.y)));
		Assert.Equal(1, Ints("levels_started")[5]);
		Assert.True(mc.ball.activeSelf);
		Assert.Equal(Vector3.one * 0.72f, mc.ball.transform.localScale);
		Assert.False(mc.ball.GetComponent<Rigidbody>().isKinematic);
		Assert.True(mc.transsitionFinnished);
	}

	[Fact]
	public void FirstRunOfALevelSkipsThePopupSetsFiveLivesAndShuffles() {
		StartGame();
		PlayerPrefsX.SetIntArray("lives", new[] { 2 });
		Application.LoadLevel(2);
		Host.Run(0.5f);
		MonolithController mc = GameObject.Find("monolith").GetComponent<MonolithController>();
		Assert.False(mc.popupPannel.activeSelf);
		// Lives are set to 2 beforehand yet read 5 after the first run, the popup is skipped, and
		// the start is counted at index 0.
		Assert.Equal(new[] { 5 }, Ints("lives"));
		Assert.True(PlayerPrefsX.GetBool("firstRuned"));
		Assert.Equal(1, Ints("levels_started")[0]);
	}

	[Theory]
	[InlineData(5, true)]
	[InlineData(6, false)]
	public void StartPopupShowsInstructionsOnTheFirstFiveLevels(int level, bool instructions) {
		PopupController puc = OpenLevel(level).puc;
		Assert.Equal(instructions, puc._instructionsField.gameObject.activeSelf);
		Assert.Equal(!instructions, puc.totalMoves.activeSelf);
	}

	[Fact]
	public void DraggingARingTurnsItAQuarterAndSpendsAMove() {
		MonolithController mc = PlayLevel(1);
		Vector3 front = Front(mc);
		mc.ball.transform.localPosition += new Vector3(0.2f, 0, -0.15f);
		Finger.Drag(front + new Vector3(160, 0, 0), front - new Vector3(180, 0, 0), 17);
		Host.Run(2);
		Assert.Equal(90, mc.nivoji[0].localEulerAngles.y, 3);
		// The ball was nudged off its cell, and after the quarter turn it sits at (0.5, −0.5)
		// locally, so the turn re-centres it; moves, the moves text and the star count all read 4.
		Assert.Equal(0.5f, mc.ball.transform.localPosition.x, 3);
		Assert.Equal(-0.5f, mc.ball.transform.localPosition.z, 3);
		Assert.Equal(4, mc.movesLeft);
		Assert.Equal("4", mc.movesLeftText.text);
		Assert.Equal(4, GameObject.Find("DefaultCanvas/header/Stars").transform.childCount);
		Assert.Equal(1, Steps());
		Assert.False(mc.ball.GetComponent<Rigidbody>().isKinematic);
		// A 60-pixel drag is too short: the ring stays at 90, and no move or step is added.
		Finger.Drag(front, front - new Vector3(60, 0, 0), 10);
		Host.Run(2);
		Assert.Equal(90, mc.nivoji[0].localEulerAngles.y, 3);
		Assert.Equal(4, mc.movesLeft);
		Assert.Equal(1, Steps());
	}

	[Fact]
	public void DragTurnsByTheScreenRuleAndSnapsWithTheRightTiming() {
		MonolithController mc = PlayLevel(1);
		Transform ring = mc.nivoji[0];
		Vector3 front = Front(mc);
		float At(float dx) {
			Host.Pointer(front + new Vector3(dx, 0, 0), true);
			Host.Frame();
			return ring.localEulerAngles.y;
		}
		At(100);
		// Going from +100 to −100 turns 200 px at 180° per 540 px, 66.667°; the next 100 px turn
		// at 360° per 440 px, adding 81.818° for 148.485°; one more pixel adds nothing, and one
		// sound has played.
		Assert.Equal(200 * 180 / 540f, At(-100), 3);
		Assert.Equal(200 * 180 / 540f + 100 * 360 / 440f, At(-200), 3);
		Assert.Equal(200 * 180 / 540f + 100 * 360 / 440f, At(-201), 3);
		Assert.Single(ring.GetComponent<AudioSource>().plays);
		Host.Pointer(front, false);
		Host.Run(0.6f);
		// After release the ring snaps to 180: still short of it at 0.6 s, exact by 0.9 s.
		Assert.NotEqual(180, ring.localEulerAngles.y, 1);
		Host.Run(0.3f);
		Assert.Equal(180, ring.localEulerAngles.y, 3);
	}

	[Fact]
	public void RingsTurnOnlyWhenTheBallIsStillAndTheRingIsNotFixed() {
		MonolithController mc = PlayLevel(1);
		Vector3 front = Front(mc);
		mc.ball.GetComponent<Rigidbody>().velocity = Vector3.down;
		Finger.Drag(front + new Vector3(160, 0, 0), front - new Vector3(180, 0, 0), 17);
		mc.ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
		// The first drag is made while the ball moves and the second with the ring's ignoreMouse
		// set; neither turns the ring or spends a move.
		mc.nivoji[0].GetComponent<Nivo>().ignoreMouse = true;
		Finger.Drag(front + new Vector3(160, 0, 0), front - new Vector3(180, 0, 0), 17);
		Host.Run(2);
		Assert.Equal(0, mc.nivoji[0].localEulerAngles.y, 3);
		Assert.Equal(5, mc.movesLeft);
	}

	[Fact]
	public void FastSwipeFinishesTheQuarterTurn() {
		MonolithController mc = PlayLevel(1);
		Host.SetScreen(640, 1136, 163);
		Vector3 front = Front(mc);
		Finger.Drag(front + new Vector3(60, 0, 0), front - new Vector3(60, 0, 0), 1);
		// On a 640 × 1136 screen at 163 dpi, a one-step 120-pixel swipe turns 30 to 45 degrees at
		// once and finishes the quarter within a second.
		Assert.InRange(mc.nivoji[0].localEulerAngles.y, 30, 45);
		Host.Run(1);
		Assert.Equal(90, mc.nivoji[0].localEulerAngles.y, 3);
		Assert.Equal(4, mc.movesLeft);
	}

	[Theory]
	[InlineData("Right", 0, 300, -30)]
	[InlineData("Right", 0, 200, 0)]
	[InlineData("Right", 180, 120, -30)]
	[InlineData("Left", 0, 40, 50)]
	[InlineData("Left", 90, 80, 0)]
	[InlineData("Left", 270, 300, 60)]
	public void SwipeTurnsToTheNextQuarterFromTheStart(string dir, float start, float angle, float degrees) {
		MonolithController mc = OpenLevel(1);
		// GetAngleDifference is private, so it is called by reflection, and it returns a fraction
		// of a turn. Right from 0 aims at 270, so at 300 it is 270 − 300 = −30°; Left from 270
		// aims at 360, so at 300 it is +60°. Right from 0 at 200 and Left from 90 at 80 give 0.
		object turn = typeof(MonolithController).GetMethod("GetAngleDifference", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mc, new object[] { dir, start, angle });
		Assert.Equal(degrees, (float)turn * 360, 3);
	}
}

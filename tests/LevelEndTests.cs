/*
 * Plays levels through GameTest and checks how they end: movable blocks that slide for a move,
 * winning with stars and saved progress, and losing through a hazard, a splat, running out of
 * moves, leaving or quitting, with the life each loss costs. Results are read from PlayerPrefsX
 * arrays such as completed_levels and lives. A scene change shows in Application.loadedLevel,
 * where 1 is the menu and 2 is the scene of level 1, loaded again after a loss.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Movable blocks, winning and losing a level (jobs 12 to 14).</summary>
public class LevelEndTests : GameTest {
	[Fact]
	public void TappingAMovableBlockSlidesItOneUnitForAMove() {
		MonolithController mc = PlayLevel(2);
		GameObject block = GameObject.Find("movable");
		Vector3 from = block.transform.position;
		Finger.Tap(Finger.ScreenOf(from));
		// GameOn goes false as soon as the tap starts the slide and is true again once the block
		// has settled.
		Assert.False(mc.GameOn);
		Host.Run(0.5f);
		Assert.Equal(from + Vector3.left, block.transform.position);
		// Level 2 starts with six moves, which the blocked cases below keep, so one slide leaves
		// five and adds a single rewind step; the block ends up parented to the second ring.
		Assert.Equal(5, mc.movesLeft);
		Assert.Single(GameObject.Find("TimeController").GetComponent<TimeRewind>().rewindSteps);
		Assert.True(mc.GameOn);
		Assert.False(mc.movable_moving);
		Assert.Equal(mc.nivoji[1], block.transform.parent);
	}

	[Theory]
	[InlineData(1.5f, 3.5f, 0.5f)]
	[InlineData(-0.5f, 2.5f, 2.5f)]
	[InlineData(-0.5f, 4.5f, 1.5f)]
	public void BlocksStayWhenBlockedFarFromTheCoreOrAboveTheTop(float x, float y, float z) {
		MonolithController mc = PlayLevel(2);
		GameObject block = GameObject.Find("movable");
		block.transform.position = new Vector3(x, y, z);
		Finger.Tap(Finger.ScreenOf(block.transform.position));
		Host.Run(0.5f);
		// Each of these positions is blocked, so after the tap the block is exactly where it was
		// placed and no move is spent.
		Assert.Equal(new Vector3(x, y, z), block.transform.position);
		Assert.Equal(6, mc.movesLeft);
	}

	[Fact]
	public void BallRisingIntoABlockSlidingUpExplodes() {
		MonolithController mc = PlayLevel(2);
		MovableBlock block = GameObject.Find("movable").GetComponent<MovableBlock>();
		block.moveDirection = Vector3.up;
		mc.ball.transform.position = block.transform.position + Vector3.down * 0.9f;
		mc.ball.GetComponent<Rigidbody>().velocity = Vector3.up;
		block.SendMessage("OnCollisionEnter", new Collision(mc.ball.GetComponent<Collider>()));
		// The ball is 0.9 below the block and both move up; the collision message alone, with no
		// frame run, hides the ball and sets the lost state.
		Assert.False(mc.ball.renderer.enabled);
		Assert.Equal("loose", mc.puc._cState);
	}

	[Theory]
	[InlineData(0, 0)]
	[InlineData(1, 1)]
	[InlineData(3, 2)]
	[InlineData(4, 3)]
	public void BallBelowTheTowerWinsWithStarsByMovesLeft(int movesLeft, int stars) {
		MonolithController mc = PlayLevel(1);
		mc.movesLeft = movesLeft;
		mc.ball.transform.position = new Vector3(0.5f, -1, 0.5f);
		Host.Run(2);
		// y −1 is below the tower, and two seconds later the level is won. The rows map moves left
		// to stars, 0→0, 1→1, 3→2 and 4→3, and the saved array holds that count.
		Assert.Equal("win", mc.puc._cState);
		Assert.True(mc.popupPannel.activeSelf);
		Assert.Equal(stars, mc.puc.stars.Count(s => s.activeSelf));
		Assert.Equal(new[] { stars }, Ints("completed_levels"));
		if (stars < 3) return;
		// Only three-star rows go on: the forward button loads the menu, where the second level
		// button has its first child shown.
		Press(mc.puc.fw_btn);
		Host.Run(0.5f);
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(MenuButtons()[1].transform.GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void WinsRaiseTheStarsRebuildThresholdsAndEndAFreeze() {
		PlayerPrefsX.SetIntArray("completed_levels", new[] { 3, 1 });
		MonolithController mc = PlayLevel(2);
		mc.ball.transform.position = new Vector3(0.5f, -1, 0.5f);
		Host.Run(1);
		// Level 2 had 1 star saved and is won with its moves untouched, so its entry rises to 3,
		// while index 0 keeps its 3.
		Assert.Equal(new[] { 3, 3 }, Ints("completed_levels"));
		PlayerPrefsX.SetIntArray("freeze", new[] { 2 });
		PlayerPrefsX.SetBool("FreezeInst", true);
		Application.LoadLevel(3);
		Host.Frame();
		mc = GameObject.Find("monolith").GetComponent<MonolithController>();
		mc.movesLeft = 3;
		Host.Frame();
		// After the frame that sees three moves left, the thresholds read 2 and 3.
		Assert.Equal(new[] { 2, 3 }, new[] { mc.oneStarTresshold, mc.twoStarTresshold });
		Press(mc.puc.startGame_btn);
		Host.Run(0.5f);
		Press(GameObject.Find("DefaultCanvas/PowerUp_freeze"));
		Host.Run(0.5f);
		// The freeze power-up drops the camera saturation to 0.4; the later win brings it back to
		// 1, so winning ends the freeze.
		Assert.Equal(0.4f, Camera.main.GetComponent<ColorCorrectionCurves>().saturation, 3);
		mc.movesLeft = 2;
		mc.currentLevel = 60;
		PlayerPrefsX.SetBool("SHOWED_CRED", true);
		mc.ball.transform.position = new Vector3(0.5f, -1, 0.5f);
		Host.Run(2);
		// Two moves left against thresholds 2 and 3 give one star; with currentLevel at 60 the
		// saved array stays [3, 3], and SHOWED_CRED is cleared.
		Assert.Equal(1, mc.puc.stars.Count(s => s.activeSelf));
		Assert.Equal(new[] { 3, 3 }, Ints("completed_levels"));
		Assert.False(PlayerPrefsX.GetBool("SHOWED_CRED"));
		Assert.Equal(1, Camera.main.GetComponent<ColorCorrectionCurves>().saturation, 3);
	}

	[Fact]
	public void BallOnAHazardExplodesAndLosesALife() {
		MonolithController mc = PlayLevel(Scenes.HazardLevel);
		Vector3 front = Finger.ScreenOf(mc.nivoji[1].position + new Vector3(0, 0.5f, -2));
		// The drag runs in 17 steps from 100 px right of the second ring's front point to 240 px
		// left of it.
		Finger.Drag(front + new Vector3(100, 0, 0), front - new Vector3(240, 0, 0), 17);
		Host.Run(0.5f);
		Assert.NotNull(GameObject.Find("BallParticle(Clone)"));
		Assert.False(mc.ball.renderer.enabled);
		Assert.Equal("loose", mc.puc._cState);
		Assert.Equal(new[] { 4 }, Ints("lives"));
		Assert.Equal(1, mc.livesFillImage.fillAmount, 3);
		Host.Run(1.5f);
		// The lives bar stays at 1 just after the loss and falls to 0.8, four lives of five, 1.5 s
		// later; the Quit that follows charges no second life.
		Assert.Equal(0.8f, mc.livesFillImage.fillAmount, 3);
		Application.Quit();
		Assert.Equal(new[] { 4 }, Ints("lives"));
	}

	[Theory]
	[InlineData(0.5f, 1.2f, 0.5f, false)]
	[InlineData(-1, 1.2f, 0.5f, true)]
	public void SplatOnTheHoleBlockAwayFromTheHoleLoses(float x, float y, float z, bool splat) {
		MonolithController mc = PlayLevel(1);
		mc.ball.transform.position = new Vector3(x, y, z);
		mc.ball.GetComponent<Rigidbody>().velocity = Vector3.down;
		mc.ball.SendMessage("OnCollisionEnter", new Collision(GameObject.Find("lukna").GetComponent<Collider>()));
		Host.Run(0.2f);
		// At (0.5, 1.2, 0.5) the ball causes no splat; at x −1, away from the hole, it splats and
		// the level is lost.
		Assert.Equal(splat, mc.puc._cState == "loose");
		Assert.Equal(!splat, mc.ball.renderer.enabled);
	}

	[Theory]
	[InlineData(6, false, 5, true, true)]
	[InlineData(3, true, 3, false, true)]
	[InlineData(1, false, 0, false, false)]
	public void LosingTakesALifeUnlessInfiniteAndTheLastSendsToTheMenu(int lives, bool infinite, int left, bool extraBall, bool restart) {
		PlayLevel(1).Replay();
		PlayerPrefsX.SetIntArray("lives", new[] { lives });
		PlayerPrefsX.SetIntArray("waitInfinite", new[] { 30 });
		PlayerPrefsX.SetIntArray("addSeconds", new[] { 60 });
		if (infinite) PlayerPrefsX.SetStringArray("timestampinfinite", new[] { DateTime.Now.ToString() });
		Host.Run(0.5f);
		// The prefs are written after Replay and before the 0.5 s wait, and the controller is then
		// fetched again from the scene.
		MonolithController mc = GameObject.Find("monolith").GetComponent<MonolithController>();
		Press(mc.puc.startGame_btn);
		Host.Run(0.5f);
		mc.livesController.ts = 60;
		mc.LooseGame();
		Assert.Equal("loose", mc.puc._cState);
		// Six lives drop to five; with a current timestamp in timestampinfinite, three stay three;
		// one drops to zero. Only the six-life row shows additional_ball, and restart stays
		// interactable unless the last life is gone.
		Assert.Equal(new[] { left }, Ints("lives"));
		Assert.Equal(extraBall, GameObject.Find("additional_ball") != null);
		Assert.Equal(restart, mc.puc.restart_btn.GetComponent<Button>().interactable);
		Host.Run(2);
		// With lives left scene 2 loads again; with none the menu loads, waiting is set, ts ends
		// between 60 and 62 and the saved timestamp lies about 19 minutes ahead.
		Assert.Equal(left == 0 ? 1 : 2, Application.loadedLevel);
		Assert.Equal(left == 0, PlayerPrefsX.GetBool("waiting"));
		if (left == 0) Assert.InRange(mc.livesController.ts, 60, 62);
		if (left == 0) Assert.InRange((DateTime.Parse(PlayerPrefsX.GetStringArray("timestamp")[0]) - DateTime.Now).TotalMinutes, 18.9, 19.001);
	}

	[Fact]
	public void OutOfMovesOffersMovesAndClosingItLoses() {
		MonolithController mc = PlayLevel(1);
		mc.movesLeft = 0;
		Host.Run(2);
		// Zero moves do not lose at once: the state becomes nomoremoves with the buy-moves panel
		// shown, and no life is taken until that panel is closed.
		Assert.Equal("nomoremoves", mc.puc._cState);
		Assert.True(mc.puc.buyMoves.activeSelf);
		Assert.Equal(new[] { 5 }, Ints("lives"));
		Press(mc.puc.closeItButton.gameObject);
		Host.Run(2);
		Assert.Equal("loose", mc.puc._cState);
		Assert.Equal(new[] { 4 }, Ints("lives"));
		Assert.Equal(2, Application.loadedLevel);
		Press(mc.puc.back_btn);
		Host.Frame();
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void LeavingTheLevelCostsALifeAndEndsInTheMenu() {
		MonolithController mc = PlayLevel(1);
		Press(GameObject.Find("DefaultCanvas/leave_btn"));
		// Leaving disables restart at once; the life is taken and the menu reached within the next
		// 2 s.
		Assert.False(mc.puc.restart_btn.GetComponent<Button>().interactable);
		Host.Run(2);
		Assert.Equal(new[] { 4 }, Ints("lives"));
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void QuittingAfterAMoveCostsALife() {
		MonolithController mc = PlayLevel(1);
		Application.Quit();
		// Quitting before any turn costs nothing; after a dragged turn has spent a move, Quit
		// takes a life.
		Assert.Equal(new[] { 5 }, Ints("lives"));
		Vector3 front = Finger.ScreenOf(mc.nivoji[0].position + new Vector3(0, 0.5f, -2));
		Finger.Drag(front + new Vector3(160, 0, 0), front - new Vector3(180, 0, 0), 17);
		Host.Run(2);
		Application.Quit();
		Assert.Equal(new[] { 4 }, Ints("lives"));
	}
}

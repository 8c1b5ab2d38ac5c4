/*
 * Plays level scenes with set freeze and rewind charges and checks the power-ups and the level
 * gift. Play seeds the charges and the firstRuned flag, loads the level's scene (level number plus
 * one), presses start and waits out the intro; Turn drags across the top ring's front so it turns
 * a quarter, then lets it settle. Checks read the camera effects, button colours and counts, moves
 * left and saved charges, and the FreezeInst and RewindInst flags are set where a test does not
 * press the first-use popup.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 15 to 17: freeze, rewind and the gift, from a level scene.</summary>
public class PowerUpTests : GameTest {
	/// <summary>
	/// Accent colour expected on a power-up's count text while charges remain and on the freeze
	/// button while it is active.
	/// </summary>
	static readonly Color lit = new Color32(236, 156, 126, 255);
	static GameObject FreezeBtn => GameObject.Find("DefaultCanvas/PowerUp_freeze");
	static GameObject RewindBtn => GameObject.Find("DefaultCanvas/PowerUp_repeat");
	static Color CountColor(GameObject button) => button.transform.GetChild(0).GetComponent<Text>().color;
	static float Overlay => Camera.main.GetComponent<ScreenOverlay>().intensity;
	static bool Glitch => Camera.main.GetComponent<Kino.AnalogGlitch>().enabled;

	/// <summary>Opens the level holding these charges and presses its start button.</summary>
	MonolithController Play(int level, int freeze, int rewind) {
		StartGame();
		PlayerPrefsX.SetIntArray("freeze", new[] { freeze });
		PlayerPrefsX.SetIntArray("rewind", new[] { rewind });
		PlayerPrefsX.SetBool("firstRuned", true);
		Application.LoadLevel(level + 1);
		Host.Run(0.5f);
		MonolithController mc = GameObject.Find("monolith").GetComponent<MonolithController>();
		Press(mc.puc.startGame_btn);
		Host.Run(4);
		return mc;
	}

	/// <summary>Turns the top ring a quarter as the player's finger does.</summary>
	static void Turn(MonolithController mc) {
		Vector3 front = Finger.ScreenOf(mc.nivoji[0].position + new Vector3(0, 0.5f, -2));
		// The drag runs from 160 px right to 180 px left of the ring front in 17 steps.
		Finger.Drag(front + new Vector3(160, 0, 0), front - new Vector3(180, 0, 0), 17);
		Host.Run(2);
	}

	[Fact]
	public void FreezeSpendsItsChargeInsteadOfAMove() {
		MonolithController mc = Play(1, 1, 0);
		// The first use shows a popup and pauses play until it is pressed.
		Press(FreezeBtn);
		Assert.True(mc.puc.first_freeze.activeInHierarchy);
		Assert.False(mc.GameOn);
		Press(mc.puc.first_freeze);
		Host.Run(0.5f);
		// Freezing sets the overlay to 0.2 and saturation to 0.4 and plays freeze_sound on the
		// button.
		Assert.Equal((0.2f, 0.4f), (Overlay, Camera.main.GetComponent<ColorCorrectionCurves>().saturation));
		Assert.Equal(lit, FreezeBtn.GetComponent<Image>().color);
		Assert.Equal("freeze_sound", FreezeBtn.GetComponent<AudioSource>().plays.Single().clip.name);
		// A turn while frozen costs no move, so level 1 stays at 5, but spends the charge, ends
		// the freeze and, with none left, opens the buy panel, whose close resumes play.
		Turn(mc);
		Assert.Equal(90, mc.nivoji[0].localEulerAngles.y, 1);
		Assert.Equal(5, mc.movesLeft);
		Assert.Equal(new[] { 0 }, Ints("freeze"));
		Assert.Equal((0f, 1f), (Overlay, Camera.main.GetComponent<ColorCorrectionCurves>().saturation));
		Assert.True(mc.puc.buyFreeze.activeInHierarchy && mc.puc.videoAdsFreeze_btn.activeSelf);
		Assert.NotEqual(lit, CountColor(FreezeBtn));
		Press(mc.puc.buyFreeze, "closeFreeze_btn");
		Assert.False(mc.puc.gameObject.activeSelf);
		Assert.True(mc.GameOn);
	}

	[Fact]
	public void SecondFreezePressUnfreezes() {
		PlayerPrefsX.SetBool("FreezeInst", true);
		MonolithController mc = Play(1, 2, 0);
		Assert.Equal(lit, CountColor(FreezeBtn));
		Press(FreezeBtn);
		// A second press ends the freeze before any turn, so the charge is kept and the turn costs
		// a move: 5 - 1 = 4.
		Press(FreezeBtn);
		Host.Run(0.5f);
		Assert.Equal(0f, Overlay);
		Turn(mc);
		Assert.Equal((4, 2), (mc.movesLeft, Ints("freeze")[0]));
	}

	[Fact]
	public void RewindTurnsTheRingBack() {
		MonolithController mc = Play(1, 0, 2);
		Vector3 ball = mc.ball.transform.position;
		Turn(mc);
		Assert.Equal(lit, CountColor(RewindBtn));
		// Pressing the popup starts the glitch effect; within a second the ring, ball and move
		// count are back and one charge is spent, 2 to 1.
		Press(RewindBtn);
		Assert.True(mc.puc.first_rewind.activeInHierarchy);
		Press(mc.puc.first_rewind);
		Assert.True(Glitch);
		Host.Run(1);
		Assert.Equal(0, mc.nivoji[0].localEulerAngles.y, 1);
		Assert.Equal(ball, mc.ball.transform.position);
		Assert.Equal(5, mc.movesLeft);
		Assert.Equal(new[] { 1 }, Ints("rewind"));
		Assert.False(Glitch);
		Assert.True(mc.GameOn);
		Assert.NotEqual(lit, CountColor(RewindBtn));
	}

	[Fact]
	public void RewindUndoesOneStepAChargeAndNotMidDrag() {
		PlayerPrefsX.SetBool("RewindInst", true);
		MonolithController mc = Play(1, 0, 1);
		Turn(mc);
		Turn(mc);
		Vector3 ring = Finger.ScreenOf(mc.nivoji[0].position + new Vector3(0, 0.5f, -2));
		Host.Pointer(ring, true);
		Host.Frame();
		// A rewind pressed while the finger still holds the ring is ignored.
		Press(RewindBtn);
		Assert.False(Glitch);
		Host.Pointer(ring, false);
		Host.Run(1);
		// Each rewind undoes one turn: after two turns, 5 to 3 moves, one rewind leaves the ring
		// at 90 with 4 moves and spends the last charge, so the next press opens the buy panel.
		Press(RewindBtn);
		Host.Run(1);
		Assert.Equal(90, mc.nivoji[0].localEulerAngles.y, 1);
		Assert.Equal((4, 0), (mc.movesLeft, Ints("rewind")[0]));
		Assert.True(mc.canRewind);
		Assert.NotEqual(lit, CountColor(RewindBtn));
		Press(RewindBtn);
		Assert.True(mc.puc.buyRewind.activeInHierarchy && mc.puc.videoAdsRewind_btn.activeSelf);
	}

	[Fact]
	public void RewindSlidesAMovableBlockBack() {
		PlayerPrefsX.SetBool("RewindInst", true);
		MonolithController mc = Play(Scenes.GiftLevel, 0, 1);
		Transform block = mc.replaceMoovable.transform;
		Vector3 start = block.position;
		// Tapping the movable block slides it; rewinding puts it back at its start under the
		// second ring and gives back the move, to 6.
		Finger.Tap(Finger.ScreenOf(start));
		Host.Run(1);
		Assert.NotEqual(start, block.position);
		Press(RewindBtn);
		Host.Run(1);
		Assert.Equal(start, block.position);
		Assert.Equal(mc.nivoji[1], block.parent);
		Assert.Equal((6, 0), (mc.movesLeft, Ints("rewind")[0]));
	}

	[Fact]
	public void TouchingTheGiftGivesAPerk() {
		// With the gifted flag the movable block is hidden and the gift sits at 180 degrees with
		// the ball's material.
		PlayerPrefsX.SetBool("gifted", true);
		MonolithController mc = Play(Scenes.GiftLevel, 0, 0);
		PlayerPrefsX.SetIntArray("gifts", new[] { 1 });
		GameObject gift = GameObject.Find("GIFT");
		Assert.False(mc.replaceMoovable.activeSelf);
		Assert.Equal(180, gift.transform.localEulerAngles.y, 1);
		Assert.Same(mc.ball.renderer.material, gift.transform.GetChild(0).renderer.material);
		// The collision is sent directly; the ball hides, and after 1.1 s the popup shows the
		// freeze gift and its count.
		gift.SendMessage("OnCollisionEnter", new Collision(mc.ball.GetComponent<Collider>()));
		Assert.False(mc.ball.activeSelf);
		Host.Run(1.1f);
		Assert.True(mc.puc.gameObject.activeSelf && mc.puc._freeze_gift.activeSelf && !mc.puc._rewind_gift.activeSelf);
		Assert.Equal("1", mc.puc.freezeCounterText.text);
		Assert.Contains(mc.puc.GetComponent<AudioSource>().plays, p => p.clip.name == "_giftSound");
		// The gift adds one freeze, raises the level's started count to 2, zeroes gifts and clears
		// the level's gift mark.
		Assert.Equal((1, 2, 0), (Ints("freeze")[0], Ints("levels_started")[1], Ints("gifts")[0]));
		Assert.False(PlayerPrefsX.GetBoolArray("levels_with_gift")[1]);
		Press(mc.puc.gameObject);
		Host.Frame();
		Assert.Equal(1, Application.loadedLevel);
	}

	/// <summary>
	/// Rows: 15 starts with no completions give the scarcer power-up; 16 starts with nothing
	/// completed, or one level at one star, count as stuck and give exactly ten freezes; 16 starts
	/// with a three-star completion, or eleven completions, give one or two of the scarcer one.
	/// </summary>
	[Theory]
	[InlineData(3, 0, new int[0], 15, "REWIND")]
	[InlineData(0, 3, new[] { 3 }, 16, "FREEZE")]
	[InlineData(3, 0, new int[0], 16, "STUCK")]
	[InlineData(3, 0, new[] { 1 }, 16, "STUCK")]
	[InlineData(3, 0, new[] { 1, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3 }, 16, "REWIND")]
	public void GiftGivesTheScarcerPowerUpOrTenFreezesWhenStuck(int freeze, int rewind, int[] completed, int started, string perk) {
		MonolithController mc = Play(Scenes.GiftLevel, freeze, rewind);
		int[] ls = Ints("levels_started");
		ls[0] = started;
		PlayerPrefsX.SetIntArray("levels_started", ls);
		PlayerPrefsX.SetIntArray("completed_levels", completed);
		mc.GiveGift();
		Host.Run(1.1f);
		// Freezes are counted for FREEZE and STUCK rows and rewinds for REWIND, and the popup
		// count must equal the gain.
		bool stuck = perk == "STUCK", frz = perk != "REWIND";
		int got = frz ? Ints("freeze")[0] - freeze : Ints("rewind")[0] - rewind;
		Assert.Equal(got.ToString(), (frz ? mc.puc.freezeCounterText : mc.puc.rewindCounterText).text);
		Assert.InRange(got, stuck ? 10 : 1, stuck ? 10 : 2);
	}

	[Fact]
	public void GiftGivesNoInfiniteWhileItRuns() {
		MonolithController mc = Play(1, 0, 0);
		PlayerPrefsX.SetIntArray("lives", new[] { 2 });
		PlayerPrefsX.SetIntArray("waitInfinite", new[] { 30 });
		PlayerPrefsX.SetStringArray("timestampinfinite", new[] { System.DateTime.Now.ToString() });
		// Eight gifts while an infinite-lives timer runs leave its 30 unchanged and add lives
		// instead.
		for (int i = 0; i < 8; i++) {
			mc.GiveGift();
			Host.Run(1.1f);
		}
		Assert.Equal(30, Ints("waitInfinite")[0]);
		Assert.True(Ints("lives")[0] > 2);
	}
}

/*
 * Exercises the in-game store against the Unity scenes: each test starts the game or a level,
 * presses store and video buttons, then checks PlayerPrefsX values, LivesController fields and UI
 * text. StoreInventory.PurchasesSucceed decides whether a purchase goes through and
 * Advertisement.result decides how a video ended, so each test sets them before the press it is
 * checking. Host.Run advances the game so that scene loads and timers settle before asserting.
 */
using System;
using Soomla.Store;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class StoreTests : GameTest {
	/// <summary>
	/// Reads the lives count as the header label shows it, so asserts compare strings such as "17".
	/// </summary>
	static string Lives() => GameObject.Find("Lives_Header/lives_txt").GetComponent<Text>().text;
	/// <summary>
	/// The store panel is taken as the parent of the buy button, and packs are found by child name
	/// under it.
	/// </summary>
	static GameObject Store(MainMenuController menu) => menu.wfla._buy_btn.transform.parent.gameObject;

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MenuStoreGrantsOnlyAPaidPurchase(bool paid) {
		MainMenuController menu = StartGame();
		StoreInventory.PurchasesSucceed = paid;
		// One press per pack buys lives, freeze, rewind and tip together, so a single run checks
		// every grant.
		foreach (string pack in new[] { "lives12_btn", "freeze15_btn", "rewind50_btn", "tip5_btn" }) Press(Store(menu), pack);
		Press(menu._buyLevels_btn);
		Host.Run(0.5f);
		// When paid, the starting 5 lives plus the 12-life pack gives 17. When unpaid, it stays at
		// 5.
		Assert.Equal(paid ? "17" : "5", Lives());
		// Powerups start at zero, so the unpaid case also proves that nothing was granted.
		Assert.Equal(paid ? 15 : 0, Ints("freeze")[0]);
		Assert.Equal(paid ? 50 : 0, Ints("rewind")[0]);
		Assert.Equal(paid, PlayerPrefsX.GetBool("SILVER"));
		// Buying levels raises UNLOCKED from 10 to 20.
		Assert.Equal(paid ? 20 : 10, Ints("UNLOCKED")[0]);
	}

	[Fact]
	public void InfiniteLivesAddHoursToWhatIsLeftAndEndTheWait() {
		MainMenuController menu = StartGame();
		PlayerPrefsX.SetIntArray("waitInfinite", new[] { 120 });
		// 30 of the 120 waiting minutes have passed, leaving 90. The expected 150 is that
		// remainder plus 60.
		PlayerPrefsX.SetStringArray("timestampinfinite", new[] { DateTime.Now.AddMinutes(-30).ToString() });
		PlayerPrefsX.SetIntArray("lives", new[] { 2 });
		PlayerPrefsX.SetBool("waiting", true);
		StoreInventory.PurchasesSucceed = true;
		Press(menu.wfla._infinite_btn);
		Assert.Equal(150, Ints("waitInfinite")[0]);
		Assert.True(menu.limitless_icon.activeSelf);
		Assert.False(menu.Lives_Header.activeSelf);
		Assert.False(PlayerPrefsX.GetBool("waiting"));
		Assert.Equal("00:02:29", menu.limitless_txt.text);
	}

	[Theory]
	[InlineData(1, "ball_bronze")]
	[InlineData(5, "ball_silver")]
	[InlineData(10, "ball_gold")]
	public void TipSetsTheSkinTheBallLoads(int tip, string skin) {
		MainMenuController menu = StartGame();
		StoreInventory.PurchasesSucceed = true;
		Press(Store(menu), "tip" + tip + "_btn");
		// The skin is only checked in level 2, after the ball has loaded it, which shows the tip
		// purchase persists across scenes.
		Application.LoadLevel(2);
		Host.Run(0.5f);
		MonolithController level = GameObject.Find("monolith").GetComponent<MonolithController>();
		Press(level.puc.startGame_btn);
		Host.Run(4);
		Assert.Equal(skin, level.ball.renderer.material.name);
	}

	[Fact]
	public void OneLifeComesAtOnceAndRestartsTheTimer() {
		MainMenuController menu = StartGame();
		LivesController lc = GameObject.Find("LivesController").GetComponent<LivesController>();
		lc.lives = 2;
		// A nonzero ts makes the reset to 0 visible.
		lc.ts = 100;
		PlayerPrefsX.SetBool("waiting", true);
		menu.BuyLives(1);
		Assert.Equal(3, lc.lives);
		Assert.Equal(0, lc.ts);
		Assert.Equal("3", Lives());
		Assert.False(PlayerPrefsX.GetBool("waiting"));
	}

	[Fact]
	public void PricesFillTheirLabels() {
		StartGame();
		Application.LoadLevel(2);
		Host.Run(0.5f);
		MonolithController level = GameObject.Find("monolith").GetComponent<MonolithController>();
		PopupController puc = level.puc;
		Assert.Equal("$0.99", puc.buyRewind4_txt.text);
		Assert.Equal("$11.99", puc.buyRewind50_txt.text);
		Assert.Equal("$1.99", puc.buyFreeze50_txt.text);
		// Losing opens the extra-moves popup, whose price labels are only checked after that.
		level.LooseGame(1);
		Assert.Equal("$0.99", puc.additionalMovesText3.text);
		Assert.Equal("$1.99", puc.additionalMovesText5.text);
	}

	[Fact]
	public void InLevelStoreBuysMovesAndPowerups() {
		MonolithController level = PlayLevel(1);
		level.movesLeft = 0;
		level.LooseGame(1);
		Host.Run(3);
		// Purchases do not succeed yet, so the first press must leave movesLeft at 0.
		Press(level.puc.buy5Moves_btn);
		Assert.Equal(0, level.movesLeft);
		StoreInventory.PurchasesSucceed = true;
		Press(level.puc.buy5Moves_btn);
		Assert.Equal(5, level.movesLeft);
		// A paid 5-move purchase closes the popup and resumes play.
		Assert.False(level.popupPannel.activeSelf);
		Assert.True(level.GameOn);
		Press(level.puc.buyFreezeButtonsContainer.gameObject, "freeze15_btn");
		Press(level.puc.buyRewindButtonsContainer.gameObject, "rewind12_btn");
		Assert.Equal(new[] { 15, 12 }, new[] { Ints("freeze")[0], Ints("rewind")[0] });
	}

	[Fact]
	public void LevelStartVideoGivesTheScarcerPowerup() {
		MonolithController level = OpenLevel(1);
		Host.Run(1);
		Assert.True(level.puc.videoAds_btn.activeSelf);
		Press(level.puc.videoAds_btn);
		Assert.Equal(1, level.freezeMoves);
		Assert.False(level.puc.videoAds_btn.activeSelf);
		Press(level.puc.videoAds_btn);
		Assert.Equal(1, level.rewindMoves);
	}

	[Fact]
	public void VideoRewardsFollowThePopupState() {
		MonolithController level = PlayLevel(1);
		level.movesLeft = 0;
		level.LooseGame(1);
		Host.Run(1);
		// A skipped video grants nothing. Only Finished gives the 3 moves.
		Advertisement.result = ShowResult.Skipped;
		Press(level.puc.videoAdsMoves_btn);
		Assert.Equal(0, level.movesLeft);
		Advertisement.result = ShowResult.Finished;
		Press(level.puc.videoAdsMoves_btn);
		Assert.Equal(3, level.movesLeft);
		// With RewindInst set, Rewind opens the popup whose video grants one rewind.
		PlayerPrefsX.SetBool("RewindInst", true);
		level.Rewind();
		Press(level.puc.videoAdsRewind_btn);
		Assert.Equal(1, Ints("rewind")[0]);
		Assert.False(level.popupPannel.activeSelf);
		// Losing with 0 remaining moves goes to the lives popup, where the video refills lives to
		// 5 and the bar to full.
		level.LooseGame(0);
		Host.Run(1);
		Press(level.puc.videoAds_btn);
		Host.Run(2);
		Assert.Equal(5, Ints("lives")[0]);
		Assert.Equal(1f, level.livesFillImage.fillAmount, 3);
	}

	[Fact]
	public void LostLifeComesBackAfterTheWait() {
		MonolithController level = PlayLevel(1);
		LivesController lc = level.livesController;
		// With timeToWait at 1, one life returns after 60 seconds. At 59 seconds lives stay at 4
		// with 59 seconds stored, and 2 seconds later the life returns and ts resets.
		lc.timeToWait = 1;
		level.LooseGame(0);
		Assert.Equal(4, lc.lives);
		Host.Run(59, 1);
		Assert.Equal(4, lc.lives);
		Assert.Equal(59, Ints("addSeconds")[0]);
		Host.Run(2, 1);
		Assert.Equal(5, lc.lives);
		Assert.Equal(0, lc.ts);
	}
}

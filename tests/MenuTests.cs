/*
 * Menu tests seed PlayerPrefsX keys, reload the menu scene and read MainMenuController,
 * MarchMenuButton and WaitForLifeAnimator state. The static helpers build saved states: SaveTime
 * stores a time as text in a one-element string array, WaitWithoutLives sets a running life wait
 * with no lives, and Reload loads scene 1 and waits half a second so the menu can build before its
 * Canvas is looked up. Tests cover level progress and unlocking by stars, how a level pick is
 * routed by gift, wait and infinite-lives state, the lives wait overlay with its ad reward,
 * working-minute counting and the settings panel.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest {
	static void SaveTime(string key, DateTime t) => PlayerPrefsX.SetStringArray(key, new[] { t.ToString() });

	static MainMenuController Reload() {
		Application.LoadLevel(1);
		Host.Run(0.5f);
		return GameObject.Find("Canvas").GetComponent<MainMenuController>();
	}

	static MainMenuController WaitWithoutLives(int seconds) {
		PlayerPrefsX.SetBool("waiting", true);
		SaveTime("timestamp", DateTime.Now.AddSeconds(seconds));
		SaveTime("lastLost", DateTime.Now);
		PlayerPrefsX.SetIntArray("lives", new[] { 0 });
		return Reload();
	}

	/// <summary>
	/// Key down and key up fall in separate frames so each Escape is seen exactly once; the tests
	/// use it to close one layer at a time.
	/// </summary>
	static void Escape() {
		Host.Key(KeyCode.Escape, true);
		Host.Frame();
		Host.Key(KeyCode.Escape, false);
		Host.Frame();
	}

	/// <summary>
	/// For completed levels [3, 2] this is shown on the first three buttons: the two completed
	/// levels and the next one.
	/// </summary>
	static bool Ball(MarchMenuButton b) => b.transform.GetChild(0).gameObject.activeSelf;

	[Fact]
	public void LevelListShowsProgress() {
		// Two completed levels, with three and two stars.
		PlayerPrefsX.SetIntArray("completed_levels", new[] { 3, 2 });
		MainMenuController mc = StartGame();
		MarchMenuButton[] b = MenuButtons();
		Assert.Equal(70, b.Length);
		// Star counts come straight from the saved list, and the first unplayed level shows none.
		Assert.Equal(new[] { 3, 2, 0 }, b.Take(3).Select(x => x.stars.Count(s => s.activeSelf)));
		Assert.Equal(new[] { true, true, true, false }, b.Take(4).Select(Ball));
		// The third button, the next level, gets the "right" ball trigger, and "tried" records
		// index 2.
		Assert.Equal(new[] { "right" }, b[2].ball_animation.GetComponent<Animator>().triggers);
		Assert.Equal(new[] { 2 }, Ints("tried"));
		// Only the first buttons show the movable block, and the 70th button is hidden.
		Assert.Equal(new[] { true, false }, new[] { b[0], b[6] }.Select(x => x.movableBlock.activeSelf));
		Assert.Equal(new[] { true, false }, new[] { b[0], b[69] }.Select(x => x.gameObject.activeSelf));
		MultiGradient g = mc.pannels[0].GetComponent<MultiGradient>();
		Assert.Equal((Color)Color32.Lerp(Color.blue, Color.red, 0.1f), b[0].stars[0].GetComponent<Image>().color);
		Assert.Equal((Color)g.getColorAt(0.55f), b[5].movableBlock.GetComponent<Image>().color);
		// The second panel sits 1220 below the first panel's -120 offset; its first child, shown
		// only on it here, and its lockedColor top mark it as locked.
		Assert.Equal(-120 - 1220, mc.pannels[1].transform.localPosition.y);
		Assert.False(mc.pannels[0].transform.GetChild(0).gameObject.activeSelf);
		Assert.True(mc.pannels[1].transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal(g.lockedColor, mc.pannels[1].GetComponent<MultiGradient>().topColor);
		// With no level just completed, the scroll starts at the top.
		Assert.Equal(1, mc.GetComponent<ScrollRect>().verticalNormalizedPosition);
	}

	[Fact]
	public void BallFallsAndCreditsShowOnlyTheFirstTime() {
		PlayerPrefsX.SetIntArray("completed_levels", new[] { 3 });
		MainMenuController mc = StartGame();
		Assert.NotEmpty(MenuButtons()[1].ball_animation.GetComponent<Animator>().triggers);
		// lastCompleted 69 stands for the last level just completed; after the reload the ball
		// trigger is not replayed and the end credits appear.
		GuiControll.Instance.lastCompleted = 69;
		mc = Reload();
		Assert.Empty(MenuButtons()[1].ball_animation.GetComponent<Animator>().triggers);
		Assert.True(mc.end_credits.activeSelf);
		Press(mc.fb_btn);
		Press(mc.end_credits, "site_btn");
		Press(mc.end_credits, "closeCredits_btn");
		Assert.False(mc.end_credits.activeSelf);
		Assert.Equal(new[] { "https://social.example/pages/sample-game", "http://game-site.example" }, Host.OpenedUrls);
		// The scroll is placed at level 69 of 70: 1 - 69/70, about 0.014.
		Assert.Equal(1 - 69 / 70f, mc.GetComponent<ScrollRect>().verticalNormalizedPosition);
		// Credits show only once; a second reload keeps them hidden.
		Assert.False(Reload().end_credits.activeSelf);
	}

	[Fact]
	public void StarsUnlockTheNextTen() {
		// Ten levels at three stars give 30 stars, which unlock 20 levels and open the unlock
		// overlay with the scroll disabled until it closes.
		PlayerPrefsX.SetIntArray("completed_levels", Enumerable.Repeat(3, 10).ToArray());
		MainMenuController mc = StartGame();
		Assert.Equal(new[] { 20 }, Ints("UNLOCKED"));
		Assert.True(mc.buyLevelsOverlay.activeSelf);
		Assert.False(mc._buyLevels_btn.activeSelf);
		Assert.False(mc.GetComponent<ScrollRect>().enabled);
		Press(mc.closeLevelsImg);
		Assert.False(mc.buyLevelsOverlay.activeSelf);
		Assert.True(mc.GetComponent<ScrollRect>().enabled);
		// Pressing the locked level 26 reopens the overlay, now with the buy button and the number
		// of stars still needed.
		Press(MenuButtons()[25].gameObject);
		Assert.True(mc.buyLevelsOverlay.activeSelf);
		Assert.True(mc._buyLevels_btn.activeSelf);
		Assert.Equal("<size=70>26</size>\nmore stars needed", mc._unlockLevels.text);
		// The buy press leaves the unlocked count at 20.
		Press(mc._buyLevels_btn);
		Assert.Equal(new[] { 20 }, Ints("UNLOCKED"));
		// Button index 10, level 11, loads scene 12: a level's scene index is its button index
		// plus 2.
		Press(MenuButtons()[10].gameObject);
		Host.Frame();
		Assert.Equal(12, Application.loadedLevel);
	}

	/// <summary>
	/// Rows trace the tiers: 25 stars over ten levels is one star short of the next tier; 27 stars
	/// over only nine levels still asks for level 10; 55 stars at twenty levels is one short of 30,
	/// while 56 unlocks 30 and then shows 30 more needed; 176 stars over sixty levels unlock all
	/// 70, so no button is pressed.
	/// </summary>
	[Theory]
	[InlineData(10, 25, 10, 10, "<size=70>1</size>\nmore star needed")]
	[InlineData(9, 27, 10, 10, "<size=70>10</size>\ncomplete level 10")]
	[InlineData(20, 55, 20, 20, "<size=70>1</size>\nmore star needed")]
	[InlineData(20, 56, 30, 30, "<size=70>30</size>\nmore stars needed")]
	[InlineData(60, 176, 70, 0, null)]
	public void StarTiersAndWhatIsMissing(int levels, int stars, int unlocked, int press, string text) {
		// Spreads the stars evenly, the first stars % levels entries getting one extra; for 10
		// levels and 25 stars that is five 3s then five 2s.
		PlayerPrefsX.SetIntArray("completed_levels", Enumerable.Range(0, levels).Select(i => stars / levels + (i < stars % levels ? 1 : 0)).ToArray());
		MainMenuController mc = StartGame();
		Assert.Equal(new[] { unlocked }, Ints("UNLOCKED"));
		if (text == null) return;
		Press(MenuButtons()[press].gameObject);
		Assert.Equal(text, mc._unlockLevels.text);
	}

	[Fact]
	public void LivesHeaderInfiniteTimerAndLivesBack() {
		StartGame();
		// A running infinite-lives timer hides the lives header and shows its countdown instead.
		PlayerPrefsX.SetIntArray("lives", new[] { 3 });
		PlayerPrefsX.SetIntArray("waitInfinite", new[] { 90 });
		SaveTime("timestampinfinite", DateTime.Now.AddSeconds(-30));
		MainMenuController mc = Reload();
		Assert.True(mc.limitless_icon.activeSelf);
		Assert.False(mc.Lives_Header.activeSelf);
		Assert.Equal("00:01:29", mc.limitless_txt.text);
		// Clearing waitInfinite takes effect on the next frame, bringing back the header with the
		// saved three lives.
		PlayerPrefsX.SetIntArray("waitInfinite", new[] { 0 });
		Host.Frame();
		Assert.False(mc.limitless_icon.activeSelf);
		Assert.Equal("3", mc.Lives_Header.transform.GetChild(0).GetComponent<Text>().text);
		// A wait that ended long ago is cleared on load and refills lives to five.
		PlayerPrefsX.SetBool("waiting", true);
		SaveTime("timestamp", DateTime.Now.AddDays(-30));
		PlayerPrefsX.SetIntArray("lives", new[] { 0 });
		mc = Reload();
		Assert.False(PlayerPrefsX.GetBool("waiting"));
		Assert.Equal(new[] { 5 }, Ints("lives"));
		Assert.Equal("5", mc.Lives_Header.transform.GetChild(0).GetComponent<Text>().text);
	}

	/// <summary>
	/// The first two rows show the count does not depend on argument order; the rest count only the
	/// part of the span the method treats as work time, down to zero for a span that has none.
	/// </summary>
	[Theory]
	[InlineData("2024-01-01 08:00", "2024-01-01 10:30", 150)]
	[InlineData("2024-01-01 10:30", "2024-01-01 08:00", 150)]
	[InlineData("2024-01-05 18:00", "2024-01-08 08:00", 120)]
	[InlineData("2024-01-01 20:00", "2024-01-02 06:00", 0)]
	[InlineData("2024-01-01 19:30", "2024-01-02 07:30", 30)]
	[InlineData("2024-01-06 10:00", "2024-01-08 08:00", 60)]
	[InlineData("2024-01-01 08:00", "2024-01-08 08:00", 3600)]
	public void WorkingMinutesBetween(string start, string end, int minutes) {
		Assert.Equal(minutes, MainMenuController.WorkPeriodMinuteDifference(DateTime.Parse(start), DateTime.Parse(end)));
	}

	[Fact]
	public void PickingALevelLoadsItWithItsGift() {
		PlayerPrefsX.SetIntArray("completed_levels", new[] { 3 });
		StartGame();
		MarchMenuButton[] b = MenuButtons();
		// Level 2 is marked as holding a gift, so picking it sets the gifted flag as it loads
		// scene 3.
		Assert.True(b[1].giftBgImage.gameObject.activeSelf);
		Press(b[1].gameObject);
		Host.Frame();
		Assert.Equal(3, Application.loadedLevel);
		Assert.True(PlayerPrefsX.GetBool("gifted"));
	}

	[Fact]
	public void PickingRoutesByState() {
		PlayerPrefsX.SetIntArray("completed_levels", new[] { 3 });
		StartGame();
		// Clears level 1's gift mark before the reload so its pick loads without the gifted flag.
		bool[] gifts = PlayerPrefsX.GetBoolArray("levels_with_gift");
		gifts[0] = false;
		PlayerPrefsX.SetBoolArray("levels_with_gift", gifts);
		Reload();
		Assert.False(MenuButtons()[0].giftBgImage.gameObject.activeSelf);
		Press(MenuButtons()[0].gameObject);
		Host.Frame();
		Assert.Equal(2, Application.loadedLevel);
		Assert.False(PlayerPrefsX.GetBool("gifted"));
		Reload();
		// Button index 5 lies beyond the first uncompleted level, and picking it loads scene 3,
		// that level.
		Press(MenuButtons()[5].gameObject);
		Host.Frame();
		Assert.Equal(3, Application.loadedLevel);
		// A running life wait together with a running infinite-lives timer still lets a pick load
		// its level.
		PlayerPrefsX.SetBool("waiting", true);
		SaveTime("timestamp", DateTime.Now.AddMinutes(10));
		SaveTime("lastLost", DateTime.Now);
		SaveTime("timestampinfinite", DateTime.Now);
		PlayerPrefsX.SetIntArray("waitInfinite", new[] { 60 });
		Reload();
		Press(MenuButtons()[1].gameObject);
		Host.Frame();
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void OlderMenuBlockSetsItselfUp() {
		StartGame();
		// Builds a MenuBlock by hand on the menu canvas with its button, title, three image slots
		// and ball animator, and lets Scenes.Fill set the rest before it runs for a frame.
		GameObject block = Scenes.Ui("block", GameObject.Find("Canvas").transform, typeof(Image), typeof(Button));
		MenuBlock mb = block.AddComponent<MenuBlock>();
		mb.goToLevel_btn = Scenes.Ui("goToLevel_btn", block.transform, typeof(Image), typeof(Button), typeof(eventButton)).GetComponent<Button>();
		mb._levelTitle = Scenes.Ui("title", mb.goToLevel_btn.transform, typeof(Text)).GetComponent<Text>();
		mb._images = Enumerable.Range(0, 3).Select(i => Scenes.Ui("slot" + i, block.transform, typeof(Image))).ToArray();
		mb.ball_animation = Scenes.Ui("ball_animation", block.transform, typeof(Animator));
		Scenes.Fill(mb);
		Host.Frame();
		mb.SetUpBlock(0, 0, false, true, 2, 1, false, 1);
		Assert.Equal(new[] { "right" }, mb.ball_animation.GetComponent<Animator>().triggers);
		// Setup moves the level button under the first image slot and titles it "1"; SetUpGift
		// then puts the gift sprite on exactly one of the other two slots.
		Assert.Equal(mb._images[0].transform, mb.goToLevel_btn.transform.parent);
		Assert.Equal("1", mb._levelTitle.text);
		mb.SetUpGift();
		Assert.Equal(1, mb._images.Skip(1).Count(i => i.GetComponent<Image>().sprite == mb._giftImage));
		Press(block);
		Host.Frame();
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void WaitOverlayOpensWhenPickingWhileWaiting() {
		StartGame();
		// A 630-second wait with no lives opens the wait overlay at once.
		MainMenuController mc = WaitWithoutLives(630);
		WaitForLifeAnimator w = mc.wfla;
		Assert.True(mc.buyLivesOverlay.activeSelf);
		Assert.StartsWith("10:2", w.timer.text);
		// A pick while waiting first shrinks the buy button to zero scale; after 1.1 s the overlay
		// shows and the menu scene stays loaded.
		Press(MenuButtons()[0].gameObject);
		Assert.Equal(Vector3.zero, w._buy_btn.transform.localScale);
		Host.Run(1.1f);
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(w.showOverlay);
		Assert.True(w.videoAd_btn.activeSelf);
		Assert.Equal(new[] { "$0.99", "$1.99", "$2.99" }, w.price_tags.Select(t => t.text));
		// With 629 s left the timer reads 10:29 and the filler is (1200 - 629) / 1200.
		Assert.Equal("10:29", w.timer.text);
		Assert.Equal(571 / 1200f, w._filler.fillAmount);
		Assert.Equal(Screen.width / 2, w.transform.position.x);
		// A failed ad gives nothing; a finished one gives a life, ends the wait and closes the
		// overlay.
		Advertisement.result = ShowResult.Failed;
		Press(w.videoAd_btn);
		Assert.Equal(new[] { 0 }, Ints("lives"));
		Advertisement.result = ShowResult.Finished;
		Press(w.videoAd_btn);
		Assert.Equal(new[] { 1 }, Ints("lives"));
		Assert.Equal("1", mc.Lives_Header.transform.GetChild(0).GetComponent<Text>().text);
		Assert.False(PlayerPrefsX.GetBool("waiting"));
		Assert.False(mc.buyLivesOverlay.activeSelf);
	}

	[Fact]
	public void LifeComesBackAtTheDueTimeWithTheMenuOpen() {
		StartGame();
		// With 899 s left the filler is 301 / 1200, about 0.25; running out the rest in one-second
		// steps brings the life back with the menu open, and a pick then loads scene 2.
		MainMenuController mc = WaitWithoutLives(900);
		Press(MenuButtons()[0].gameObject);
		Host.Run(1.1f);
		Assert.Equal("14:59", mc.wfla.timer.text);
		Assert.Equal(0.25f, mc.wfla._filler.fillAmount, 2);
		Host.Run(899, 1);
		Assert.Equal(new[] { 1 }, Ints("lives"));
		Assert.False(PlayerPrefsX.GetBool("waiting"));
		Assert.Equal("1", mc.Lives_Header.transform.GetChild(0).GetComponent<Text>().text);
		Press(MenuButtons()[0].gameObject);
		Host.Frame();
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void WaitOverlayClosesOnEscapeAndAtTheEndOfTheWait() {
		StartGame();
		PlayerPrefsX.SetBool("waiting", true);
		SaveTime("timestamp", DateTime.Now.AddMinutes(10));
		SaveTime("lastLost", DateTime.Now);
		MainMenuController mc = Reload();
		// The overlay closes by Escape, by its own background button, and by itself once the saved
		// due time has passed, which also clears the waiting flag.
		Press(MenuButtons()[0].gameObject);
		Host.Frame();
		Escape();
		Assert.False(mc.buyLivesOverlay.activeSelf);
		Press(MenuButtons()[0].gameObject);
		Press(mc.wfla.overlay_btn);
		Assert.False(mc.buyLivesOverlay.activeSelf);
		Press(MenuButtons()[0].gameObject);
		SaveTime("timestamp", DateTime.Now.AddSeconds(-1));
		Host.Frame();
		Assert.False(mc.buyLivesOverlay.activeSelf);
		Assert.False(PlayerPrefsX.GetBool("waiting"));
	}

	[Fact]
	public void SettingsPanelTogglesAndClosesOnEscape() {
		MainMenuController mc = StartGame();
		SoundControll sc = GameObject.Find("MusicController").GetComponent<SoundControll>();
		// Opening settings pauses time and moves the panel to x 0 within about 0.6 s.
		Press(mc.gameObject, "settings_btn");
		Host.Run(0.6f);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(0, mc.settings_go.transform.localPosition.x);
		Settings s = mc.settings_go.GetComponent<Settings>();
		// The music toggle also disables the music controller's audio source and shows offImage;
		// notifications start off, so one press turns them on.
		Press(s.musicOn_btn.gameObject);
		Assert.False(PlayerPrefsX.GetBool("MusicOn"));
		Assert.False(sc._as.enabled);
		Assert.Equal(s.offImage, s.musicOn_btn.sprite);
		Press(s.musicOn_btn.gameObject);
		Assert.True(sc._as.enabled);
		Press(s.soundOn_btn.gameObject);
		Assert.False(PlayerPrefsX.GetBool("SoundsOn"));
		Assert.Equal(s.offImage, s.soundOn_btn.sprite);
		Press(s.notifOn_btn.gameObject);
		Assert.True(PlayerPrefsX.GetBool("NotificationsOnNew"));
		Assert.Equal(s.onImage, s.notifOn_btn.sprite);
		// The email button opens a mailto link with a fixed subject, and the site and studio
		// buttons open the same site.
		Press(s.gameObject, "email_btn");
		Press(s.gameObject, "site_btn");
		Press(s.gameObject, "credits_btn");
		Press(s.credits, "studio_btn");
		Assert.StartsWith("mailto:info@puzzle-studio.example?subject=FEEDBACK%2FSUGGESTION&body=", Host.OpenedUrls[0]);
		Assert.Equal(new[] { "http://puzzle-studio.example", "http://puzzle-studio.example" }, Host.OpenedUrls.Skip(1));
		Press(s.credits, "closeCredits_btn");
		Assert.False(s.credits.activeSelf);
		Press(s.gameObject, "closeSettings_btn");
		Host.Run(0.3f);
		Assert.False(mc.settings_go.activeSelf);
		// Escape closes credits first, then the panel, restoring time scale 1; only a third
		// Escape, with nothing open, asks the app to quit.
		Press(mc.gameObject, "settings_btn");
		Host.Run(0.6f);
		Press(s.gameObject, "credits_btn");
		Escape();
		Assert.False(s.credits.activeSelf);
		Assert.True(mc.settings_go.activeSelf);
		Escape();
		Host.Run(0.3f);
		Assert.False(mc.settings_go.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Assert.False(Host.QuitRequested);
		Escape();
		Assert.True(Host.QuitRequested);
	}
}

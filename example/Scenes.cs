/*
 * Builds the objects of every scene the game loads, and registers those builders with Host
 * together with the resources that scripts load by path. Register must run before Host.Load, and
 * again after each Host.Reset, because Reset clears the scene table, execution order and resources
 * that Register fills. Each builder makes object trees with Obj and Ui and sets the fields that
 * Fill cannot guess. Fill then gives every other unset field a placeholder child. Only after that
 * does Click wire buttons, often to fields that Fill created. Level shapes its tower from
 * Application.loadedLevel, so one builder serves every level index.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scenes that the game's code implies, built the way the engine loads them: 0 holds the
/// controllers kept across scenes, 1 the menu, 2 and on the levels (level = scene - 1). Each
/// object carries what the scripts look up; art and prefabs are blank placeholders. Each button's
/// onClick calls the game's public handler, as the editor wires it.
/// </summary>
public static class Scenes {
	// One level scene for each of the menu's numOfLevels.
	public const int Levels = 70, GiftLevel = 2, HazardLevel = 3, Block = 8;

	public static void Register() {
		// The popup and the wait overlay set themselves up before the scripts that hide them.
		Host.ExecutionOrder[typeof(PopupController)] = -1;
		Host.ExecutionOrder[typeof(WaitForLifeAnimator)] = -1;
		Host.Scenes[0] = First;
		Host.Scenes[1] = Menu;
		// Every level index uses the same builder. With Levels at 70 these are indices 2 to 71,
		// and scene 5, for instance, builds level 4.
		for (int i = 2; i < 2 + Levels; i++) Host.Scenes[i] = Level;
		// Resources.Load returns these by key and gives null for any other path; the prefabs stay
		// out of the scene until Instantiate copies them.
		Host.Resources["BallParticle"] = Prefab("BallParticle", typeof(MeshRenderer), typeof(Rigidbody));
		Host.Resources["eggFeathers"] = Prefab("eggFeathers");
		Host.Resources["freeze_screen_20opacity"] = new Texture2D();
		foreach (string skin in new[] { "ball", "ball_bronze", "ball_silver", "ball_gold" }) Host.Resources[skin] = new Material { name = skin };
	}

	/// <summary>
	/// Makes a named child, or a root when parent is null, and keeps the local pose as given
	/// because SetParent is passed false. Host.Load destroys a root on the next load unless the
	/// root's own script keeps it.
	/// </summary>
	public static GameObject Obj(string name, Transform parent, params Type[] components) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		foreach (Type t in components) go.AddComponent(t);
		// Each renderer gets a material of its own, named after the object, so changing its colour
		// (as the AlphaController in Level does) affects no other renderer.
		if (go.renderer) go.renderer.material = new Material { name = name };
		return go;
	}

	public static GameObject Ui(string name, Transform parent, params Type[] components) =>
		Obj(name, parent, components.Prepend(typeof(RectTransform)).ToArray());

	/// <summary>Gives the object a Button, unless it has one, whose onClick calls the handler.</summary>
	public static GameObject Click(GameObject go, UnityAction call) {
		(go.GetComponent<Button>() ?? go.AddComponent<Button>()).onClick.AddListener(call);
		// Returning the object lets a call sit inside an assignment, as with overlay_btn. A second
		// call on the same object adds a second listener to the same Button.
		return go;
	}

	public static GameObject Prefab(string name, params Type[] components) {
		GameObject go = Host.Prefab(name);
		foreach (Type t in components) go.AddComponent(t);
		if (go.renderer) go.renderer.material = new Material { name = name };
		return go;
	}

	/// <summary>
	/// Gives a script's unset public and serialized object fields new children named after the
	/// field (arrays of three), and blank assets.
	/// </summary>
	public static void Fill(Component c, params string[] skip) {
		// Non-public instance fields are read too, so private fields marked SerializeField get
		// filled; static fields never do.
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
			// A field set before the call is non-null and is kept, which is how explicit
			// assignments win over Fill. A non-nullable value-type field boxes to a non-null
			// value, so it is always skipped.
			if (skip.Contains(f.Name) || !f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.GetValue(c) != null) continue;
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			// Children take the field's name, plus an index for arrays: a Transform[] field named
			// rows gets children rows0, rows1 and rows2.
			Func<int, object> make = i => Make(t, f.Name + (f.FieldType.IsArray ? i.ToString() : ""), c.transform);
			// A type that Make does not handle gives null, and the field, array or not, is left
			// unset.
			if (make(0) is object first && !f.FieldType.IsArray) f.SetValue(c, first);
			else if (f.FieldType.IsArray && make(0) != null) {
				Array a = Array.CreateInstance(t, 3);
				for (int i = 0; i < 3; i++) a.SetValue(make(i), i);
				f.SetValue(c, a);
			}
		}
	}

	/// <summary>
	/// GameObject and Transform fields get a bare UI child. Other component types get a child
	/// carrying that component, and the component is returned. Audio clips are 30 seconds long and
	/// named after the field, and sprites are blank; anything else gives null.
	/// </summary>
	static object Make(Type t, string name, Transform parent) {
		if (t == typeof(GameObject)) return Ui(name, parent);
		if (t == typeof(Transform) || t == typeof(RectTransform)) return Ui(name, parent).transform;
		if (typeof(Component).IsAssignableFrom(t)) return Ui(name, parent, t).GetComponent(t);
		if (t == typeof(AudioClip)) return new AudioClip(name, 30);
		if (t == typeof(Sprite)) return new Sprite();
		return null;
	}

	/// <summary>
	/// Scene 0 holds only root objects, and they survive later loads only if their scripts keep
	/// them, since Host.Load destroys roots that are not kept.
	/// </summary>
	static void First() {
		Obj("GUI_CONTROLLER", null, typeof(GuiControll));
		GameObject music = Obj("MusicController", null, typeof(AudioSource), typeof(SoundControll));
		SoundControll sc = music.GetComponent<SoundControll>();
		sc._as = music.GetComponent<AudioSource>();
		// The three loop sets are prefabs, each with its own AudioSource and MusicQueue. They are
		// assigned before Fill so that Fill leaves these fields alone.
		sc._loops_0_20 = Loops("loops_0_20");
		sc._loops_20_40 = Loops("loops_20_40");
		sc._loops_40_60 = Loops("loops_40_60");
		Fill(sc);
		Obj("LivesController", null, typeof(LivesController));
		Obj("GAv4", null, typeof(GoogleAnalyticsV4));
	}

	static GameObject Loops(string name) {
		GameObject loops = Prefab(name, typeof(AudioSource), typeof(MusicQueue));
		Fill(loops.GetComponent<MusicQueue>());
		return loops;
	}

	static void Menu() {
		GameObject canvas = Ui("Canvas", null, typeof(ScrollRect), typeof(MainMenuController));
		// Centres the canvas using integer halves of the screen size: with the default 640 by 1136
		// screen this is (320, 568, 0).
		canvas.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		MainMenuController mc = canvas.GetComponent<MainMenuController>();
		mc.blockLevelParent = Ui("content", canvas.transform);
		mc.blockLevelParent.transform.localPosition = new Vector3(0, Screen.height / 2, 0);
		// Makes seven panels, each 640 by 1240, with a lock child and a blue, red and yellow
		// gradient.
		mc.pannels = new GameObject[7];
		for (int i = 0; i < mc.pannels.Length; i++) {
			mc.pannels[i] = Ui("pannel" + i, mc.blockLevelParent.transform, typeof(MultiGradient));
			((RectTransform)mc.pannels[i].transform).sizeDelta = new Vector2(640, 1240);
			Ui("lock", mc.pannels[i].transform);
			mc.pannels[i].GetComponent<MultiGradient>()._colorPoints = new Color32[] { Color.blue, Color.red, Color.yellow };
		}
		// One entry per level, as many as the controller's numOfLevels, cycling with different
		// periods: for index 5 the layout is 1, the movable layout 5 and the direction 2.
		mc.blockLayouts = Enumerable.Range(0, mc.numOfLevels).Select(i => i % 4).ToArray();
		mc.movableBlockLayouts = Enumerable.Range(0, mc.numOfLevels).Select(i => i % 7).ToArray();
		mc.directions = Enumerable.Range(0, mc.numOfLevels).Select(i => i % 3).ToArray();
		// Matches the 122-unit height of the level button template.
		mc.blockYSpaceing = 122;
		mc._newButton = LevelButton();
		mc.stayTuned_go = Prefab("stayTuned", typeof(RectTransform));
		Ui("text", Ui("button", mc.stayTuned_go.transform, typeof(Button)).transform, typeof(Text));
		mc.etc_go = Prefab("etc", typeof(RectTransform));
		mc.Lives_Header = Ui("Lives_Header", canvas.transform);
		Ui("lives_txt", mc.Lives_Header.transform, typeof(Text));
		mc.settings_go = Ui("settings", canvas.transform, typeof(Settings));
		Settings settings = mc.settings_go.GetComponent<Settings>();
		// Fill must run before the Click calls below, because they read the buttons and the
		// credits object that Fill creates; Click on a null field would throw.
		Fill(settings);
		Click(Ui("settings_btn", canvas.transform), mc.GoSettings);
		Click(settings.soundOn_btn.gameObject, settings.ToggleSoundsMenu);
		Click(settings.musicOn_btn.gameObject, settings.ToggleMusic);
		Click(settings.notifOn_btn.gameObject, settings.ToggleNotifications);
		Click(Ui("closeSettings_btn", settings.transform), mc.CloseSettings);
		Click(Ui("credits_btn", settings.transform), settings.GoCredits);
		Click(Ui("closeCredits_btn", settings.credits.transform), settings.CloseCredits);
		Click(Ui("email_btn", settings.transform), settings.EmailUs);
		Click(Ui("site_btn", settings.transform), settings.OpenPlockit);
		Click(Ui("studio_btn", settings.credits.transform), settings.OpenPlockIt);
		mc.buyLivesOverlay = Ui("buyLivesOverlay", canvas.transform, typeof(WaitForLifeAnimator));
		mc.wfla = mc.buyLivesOverlay.GetComponent<WaitForLifeAnimator>();
		// Each lambda below captures its own n from the foreach, so every button buys its own
		// size; 30 * 24 is 720.
		Transform store = Ui("buttons_container", mc.buyLivesOverlay.transform).transform;
		// One button for each pack that StoreAsset sells; any other hour count buys the month.
		foreach ((string pack, Action<int> buy, int[] sizes) in new (string, Action<int>, int[])[] {
			("lives", mc.BuyLives, new[] { 5, 12, 18 }), ("infinite", mc.BuyInfinite, new[] { 1, 24, 48, 30 * 24 }), ("tip", mc.TipJar, new[] { 1, 5, 10 }),
			("freeze", mc.BuyFreeze, new[] { 5, 15, 50 }), ("rewind", mc.BuyRewind, new[] { 4, 12, 50 }) })
			foreach (int n in sizes) Click(Ui(pack + n + "_btn", store), () => buy(n));
		// The children run lives 5, 12, 18, then infinite 1, 24, 48, 720, then tip 1, 5, 10. So
		// index 0 is lives5_btn, index 3 is infinite1_btn and index 7 is tip1_btn, and reordering
		// the packs moves these.
		mc.wfla._buy_btn = store.GetChild(0).gameObject;
		mc.wfla._infinite_btn = store.GetChild(3).gameObject;
		mc.wfla._donate_btn = store.GetChild(7).gameObject;
		mc.wfla.videoAd_btn = Ui("videoAd_btn", mc.buyLivesOverlay.transform, typeof(Button));
		mc.wfla.overlay_btn = Click(Ui("overlay_btn", mc.buyLivesOverlay.transform), () => mc.wfla.CloseOverlay());
		Fill(mc.wfla, "_scrollRect");
		// Runs after every explicit assignment above and supplies the buy-levels, close, credits
		// and Facebook objects that the Click calls below need. googleAnalytics is left unset.
		Fill(mc, "googleAnalytics");
		Click(mc._buyLevels_btn, mc.BuyLevels);
		Click(mc.closeLevelsImg, mc.CloseBuyLevels);
		Click(Ui("closeCredits_btn", mc.end_credits.transform), mc.CloseEndCredits);
		Click(mc.fb_btn, mc.OpenFacebook);
		Click(Ui("site_btn", mc.end_credits.transform), mc.OpenTeltador);
	}

	/// <summary>
	/// The template for one level entry, 400 by 122, stored as the menu's _newButton. Its ball_btn
	/// holds three Text titles.
	/// </summary>
	static GameObject LevelButton() {
		GameObject button = Prefab("level_btn", typeof(RectTransform), typeof(Button));
		((RectTransform)button.transform).sizeDelta = new Vector2(400, 122);
		GameObject ball = Ui("ball_btn", button.transform);
		for (int i = 0; i < 3; i++) Ui("title" + i, ball.transform, typeof(Text));
		MarchMenuButton mmb = button.AddComponent<MarchMenuButton>();
		mmb.movableBlock = Ui("movableBlock", button.transform, typeof(Image));
		mmb.ball_animation = Ui("ball_animation", button.transform, typeof(Animator));
		mmb.stars = Enumerable.Range(0, 3).Select(i => Ui("star" + i, button.transform, typeof(Image))).ToArray();
		Fill(mmb, "wfla");
		return button;
	}

	/// <summary>
	/// A tower of four rings; the gift level also holds a movable block and the gift, the hazard
	/// level a hazard tile on the second ring, a quarter turn away from the ball.
	/// </summary>
	public static void Level() {
		// The level number is the scene index minus one, so scene 3 builds the gift level and
		// scene 4 the hazard level. Every tower has four rings.
		int level = Application.loadedLevel - 1, n = 4;
		GameObject popup = Ui("PopUp", null, typeof(Image), typeof(Button), typeof(PopupController));
		PopupController puc = popup.GetComponent<PopupController>();
		GameObject window = Ui("pop_up", popup.transform);
		puc.videoAds_btn = Ui("videoAds_btn", window.transform, typeof(Button));
		puc.videoAds_btn.GetComponent<Button>().onClick.AddListener(puc.ShowVideoAdd);
		GameObject fill = Ui("FillHeader", window.transform);
		GameObject extra = Ui("additional_ball", window.transform);
		Ui("icon", extra.transform);
		Ui("count", extra.transform, typeof(Text));
		Ui("infiniteImage", window.transform);
		// Sets each gift window by reflection using its field name. A name that is not a public
		// field of PopupController makes GetField return null, and SetValue then throws.
		foreach (string name in new[] { "_freeze_gift", "_rewind_gift", "_instant_gift", "_lives_gift" }) {
			GameObject gift = Ui(name, window.transform);
			Ui("icon", gift.transform);
			typeof(PopupController).GetField(name).SetValue(puc, gift);
		}
		// Runs after the gift fields are set, so it keeps them. Every button and container used
		// below comes from this call.
		Fill(puc, "_fillHeader", "_infiniteImage");
		// The popup root already has a Button, so Click adds CloseGft to that one instead of
		// adding another; the other three objects come from Fill.
		foreach (GameObject toMenu in new[] { puc.fw_btn, puc.back_btn, puc.close_btn, popup }) Click(toMenu, puc.CloseGft);
		Click(puc.first_freeze, puc.CloseFirstFreeze);
		Click(puc.first_rewind, puc.CloseFirstRewind);
		Click(Ui("closeFreeze_btn", puc.buyFreeze.transform), puc.CloseBuyPowerup);
		Click(Ui("closeRewind_btn", puc.buyRewind.transform), puc.CloseBuyPowerup);
		foreach (GameObject video in new[] { puc.videoAdsFreeze_btn, puc.videoAdsRewind_btn, puc.videoAdsMoves_btn }) Click(video, puc.ShowVideoAdd);
		puc.closeItButton.onClick.AddListener(puc.CloseMovesPopup);
		Click(puc.buy3Moves_btn, () => puc.movesBought(3));
		Click(puc.buy5Moves_btn, () => puc.movesBought(5));
		// Each size is captured per iteration, so these buttons buy 5, 15 and 50 freezes. The
		// containers are Transforms made by Fill.
		foreach (int size in new[] { 5, 15, 50 }) Click(Ui("freeze" + size + "_btn", puc.buyFreezeButtonsContainer), () => puc.FreezeBought(size));
		foreach (int size in new[] { 4, 12, 50 }) Click(Ui("rewind" + size + "_btn", puc.buyRewindButtonsContainer), () => puc.RewindBought(size));

		GameObject mono = Obj("monolith", null, typeof(MonolithController));
		MonolithController mc = mono.GetComponent<MonolithController>();
		mc.pop_up = puc.bg;
		mc.popupPannel = popup;
		// Moves grow with the level: level 3 gets 7.
		mc.movesLeft = 4 + level;
		// Selects only layer 8 (Block): 1 << 8 is 256, the layer that every ring and the spikes
		// are put on.
		mc.checkLayer = 1 << Block;
		mc.colorz = new[] { Color.red, Color.blue, Color.green };
		mc.nivoji = new Transform[n];
		mc.targetRotations = new float[n];
		mc.colorIndexes = new int[n];
		for (int i = 0; i < n; i++) {
			GameObject ring = Obj("nivo" + i, mono.transform, typeof(Nivo), typeof(BoxCollider));
			ring.layer = Block;
			// Rings stack downwards: ring 0 sits at height 3 and ring 3 at height 0.
			ring.transform.localPosition = new Vector3(0, n - 1 - i, 0);
			ring.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
			// Each collider is 4 by 1 by 4 and raised half a unit, so each ring fills its own unit
			// of height.
			ring.GetComponent<BoxCollider>().size = new Vector3(4, 1, 4);
			Obj("tile", ring.transform, typeof(MeshRenderer)).transform.localPosition = new Vector3(-1.5f, 0.5f, -1.5f);
			mc.nivoji[i] = ring.transform;
			// Start angles are quarter turns of i times level, mod 4. For level 3 the rings get 0,
			// 270, 180 and 90 degrees; for level 4 they are all 0.
			mc.targetRotations[i] = 90 * (i * level % 4);
			mc.colorIndexes[i] = i % mc.colorz.Length;
		}
		Obj("lukna", mc.nivoji[n - 1], typeof(BoxCollider)).transform.localPosition = new Vector3(-0.5f, 0.5f, 0.5f);
		mc.ball = Obj("ball", mono.transform, typeof(MeshRenderer), typeof(Rigidbody), typeof(BoxCollider), typeof(Ball));
		// The ball starts inside ring 0's box at height 3.5, and tpy below is given that same
		// height.
		mc.ball.transform.localPosition = new Vector3(0.5f, n - 0.5f, 0.5f);
		mc.ball.GetComponent<BoxCollider>().size = Vector3.one * 0.72f;
		mc.ball.GetComponent<Ball>().tpy = n - 0.5f;
		mc.ball.GetComponent<Ball>().initSplat = true;
		// holetarget lies half a unit below the bottom ring, straight under the ball's start.
		Obj("holetarget", mono.transform).transform.localPosition = new Vector3(0.5f, -0.5f, 0.5f);
		mc.livesFillImage = Ui("livesFill", fill.transform, typeof(Image)).GetComponent<Image>();
		mc.currentLevelText = Ui("currentLevel_txt", window.transform, typeof(Text)).GetComponent<Text>();
		if (level == GiftLevel) {
			// On the gift level a movable block sits on ring 1 and moves along +x. Its checkLayer
			// of 1 selects only layer 0.
			mc.replaceMoovable = Obj("movable", mc.nivoji[1], typeof(MeshRenderer), typeof(BoxCollider), typeof(MovableBlock));
			mc.replaceMoovable.transform.localPosition = new Vector3(-0.5f, 0.5f, -1.5f);
			mc.replaceMoovable.GetComponent<MovableBlock>().moveDirection = Vector3.right;
			mc.replaceMoovable.GetComponent<MovableBlock>().checkLayer = 1;
			Obj("arrow", mc.replaceMoovable.transform);
			GameObject gift = Obj("GIFT", mc.nivoji[0], typeof(Animator), typeof(BoxCollider), typeof(Gift));
			gift.transform.localPosition = new Vector3(1.5f, 0.5f, -0.5f);
			Obj("giftball", gift.transform, typeof(MeshRenderer));
		}
		if (level == HazardLevel) {
			GameObject spikes = Obj("spikes", mc.nivoji[1], typeof(MeshRenderer), typeof(BoxCollider));
			// Puts the spikes on layer Block, the layer selected by the monolith's checkLayer of
			// 256, and tags them StrangerDanger.
			spikes.layer = Block;
			spikes.tag = "StrangerDanger";
			spikes.transform.localPosition = new Vector3(0.5f, 0.6f, 0.5f);
		}

		GameObject pivot = Obj("camPivot", null, typeof(Rotator));
		GameObject cam = Obj("Main Camera", pivot.transform, typeof(Camera), typeof(Kino.AnalogGlitch), typeof(ScreenOverlay),
			typeof(ColorCorrectionCurves), typeof(SwipeRecognizer), typeof(DragRecognizer), typeof(FingerGestures));
		cam.tag = "MainCamera";
		// With four rings the camera sits at (0, 10, -12) under the pivot, tilted 30 degrees down.
		// The MainCamera tag lets Camera.main find it.
		cam.transform.localPosition = new Vector3(0, n + 6, -12);
		cam.transform.localRotation = Quaternion.Euler(30, 0, 0);

		GameObject canvas = Ui("DefaultCanvas", null);
		GameObject stars = Ui("Stars", Ui("header", canvas.transform).transform, typeof(StarManager));
		stars.GetComponent<StarManager>().starPrefab = Prefab("star", typeof(Image));
		foreach (string name in new[] { "PowerUp_freeze", "PowerUp_repeat" })
			Ui("count", Ui(name, canvas.transform, typeof(Image), typeof(Button)).transform, typeof(Text));
		Ui("MovesLeft_text", canvas.transform, typeof(Text));
		pivot.GetComponent<Rotator>()._rotateImage = Ui("rotateImage", canvas.transform, typeof(Image), typeof(Animator)).GetComponent<Image>();
		Settings settings = Ui("SETTINGS", canvas.transform, typeof(Settings)).GetComponent<Settings>();
		// Same order as in the menu: Fill first, then Click on the buttons it made. Sound here
		// uses ToggleSounds, not the menu's ToggleSoundsMenu.
		Fill(settings);
		Click(settings.soundOn_btn.gameObject, settings.ToggleSounds);
		Click(settings.musicOn_btn.gameObject, settings.ToggleMusic);
		Click(Ui("replay_btn", settings.transform), settings.Replay);
		Click(Ui("exit_btn", settings.transform), settings.ExitToMainMenu);
		Click(Ui("closeSettings_btn", settings.transform), settings.CloseSettings);
		Click(Ui("settings_btn", canvas.transform), mc.GoSettings);
		Click(Ui("leave_btn", canvas.transform), () => mc.LooseGame(5));
		// Obj gave this renderer its own material, so the colour, white at zero alpha, applies to
		// this object only.
		Obj("AlphaController", null, typeof(MeshRenderer), typeof(Level1Tripping)).renderer.material.color = new Color(1, 1, 1, 0);
		// startGame_btn and restart_btn come from Fill as bare objects without a Button, so one is
		// added here.
		puc.startGame_btn.AddComponent<Button>().onClick.AddListener(mc.Shufle);
		puc.restart_btn.AddComponent<Button>().onClick.AddListener(mc.Replay);
	}
}

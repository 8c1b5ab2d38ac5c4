/*
 * Builds the level-select menu from values saved through PlayerPrefsX and keeps it in step with
 * purchases and timers. Start runs once: it reads lives, unlock and score data, raises the unlock
 * level when the summed scores pass each tier's threshold, lays out the tier panels and one button
 * per level, and then decides which overlay to show. Update then refreshes the unlimited-lives
 * countdown every frame, hides level buttons that are off screen, and handles the back key. The
 * purchase-completion methods write the new counts back to storage and, if needed, to GuiControll
 * and LivesController, so all three show the same lives.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour {

	public GoogleAnalyticsV4 googleAnalytics;
	public GameObject end_credits;
	public GameObject _newButton;
	/// <summary>
	/// Vertical offset for the first panel; the later panels are stacked below it.
	/// </summary>
	public int panelOffestY = 120;
	public GameObject[] pannels;
	public GameObject pannel_mask;
	public GameObject limitless_icon;
	public Text limitless_txt;
	public GameObject Lives_Header;
	public GameObject _buyLevels_btn;
	public GameObject closeLevelsImg;
	public GameObject _congrats;
	public GameObject stayTuned_go;
	public GameObject etc_go;
	public GameObject fb_btn;
	public int currLevel;
	public GameObject buyLivesOverlay;
	public GameObject buyLevelsOverlay;
	/// <summary>
	/// Replaced in Start by the value from LivesController.GetTimeToWait.
	/// </summary>
	public float minutsToLife = 1;
	public int numOfLevels = 70;
	public int completedlevels = 3;
	LivesController _lc;
	public Text _unlockLevels;
	GuiControll _gcontroll;
	public GameObject settings_go;
	public GameObject levelBlockPrefab;
	public GameObject blockLevelParent;
	public int blocksOffsetY;
	public int blockYSpaceing;
	/// <summary>
	/// Only its z survives: Start overwrites x and y for every block it places.
	/// </summary>
	Vector3 initBlockPos = new Vector3(320f, -120, 0); /// ONLY IF STARTING FROM TOP
	public bool					_____________________________________________________________________________________________________________________________________________________;
	public int[] blockLayouts;
	public int[] movableBlockLayouts;
	List<int[]> layouts;
	public int[] directions;
	/// <summary>
	/// Screen area in pixels, used by Update to decide which level blocks stay active.
	/// </summary>
	Rect screenRect;
	List<GameObject> buttonlist;
	public Color32 lockedColor;
	SoundControll _sc;
	int sharetime = 12;
	/// <summary>
	/// Length of the unlimited-lives window in minutes, counted from the stored "timestampinfinite"
	/// value.
	/// </summary>
	int waitInfinite = 3;
	public WaitForLifeAnimator wfla;

	public void CloseEndCredits() {
		end_credits.SetActive(false);
	}
	/// <summary>
	/// Each purchase entry point hands this controller to GuiControll together with the quantity.
	/// </summary>
	public void BuyInfinite(int num =1) {
		_gcontroll.BuyInfinite(this, num);
	}
	public void BuyFreeze(int num = 1) {
		_gcontroll.BuyFreeze(this, num);
	}
	public void BuyRewind(int num = 1) {
		_gcontroll.BuyRewind(this, num);
	}

	// Use this for initialization
	void Start () {
		end_credits.SetActive(false);
		googleAnalytics = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
		
		_sc = GameObject.Find("MusicController").GetComponent<SoundControll>();
		_sc.StartMenuLoop();
		limitless_icon.SetActive(false);
		Lives_Header.SetActive(true);
		
		sharetime = 720; // 12 HOURS
		// Read before the branch below, so the key must already hold at least one element.
		waitInfinite = PlayerPrefsX.GetIntArray("waitInfinite")[0];

		_lc = GameObject.Find("LivesController").GetComponent<LivesController>();

		// If a start time for unlimited lives is stored and the window is still open, the
		// countdown replaces the lives header at once, before Update runs.
		if(PlayerPrefsX.GetStringArray("timestampinfinite").Length > 0) {
			DateTime parsedTime = DateTime.Parse(PlayerPrefsX.GetStringArray("timestampinfinite")[0]);
			TimeSpan t = DateTime.Now - parsedTime;

			if(t.TotalMinutes <= waitInfinite) {
				TimeSpan lifeS = parsedTime.AddMinutes(waitInfinite) - DateTime.Now;
				limitless_icon.SetActive(true); 
				limitless_txt.text = String.Format("{0:00}:{1:00}:{2:00}", lifeS.Days, lifeS.Hours, lifeS.Minutes);
				Lives_Header.SetActive(false);
			}
		}else {
			// No start time is stored, so the duration is reset to a single zero.
			PlayerPrefsX.SetIntArray("waitInfinite", new int[1]);
		}

		screenRect =  new Rect(0f, 0f, Screen.width, Screen.height);
		
		int unlocked = PlayerPrefsX.GetIntArray("UNLOCKED")[0];

		_gcontroll = GameObject.Find("GUI_CONTROLLER").GetComponent<GuiControll>();
		int lives = PlayerPrefsX.GetIntArray("lives")[0];
		// The same stored lives count goes to LivesController and GuiControll so both display the
		// same value.
		_lc.lives = lives;
		_gcontroll.livesLeft = lives;
		_gcontroll.SetLivesLeft();

		minutsToLife = _lc.GetTimeToWait();
		
		settings_go.SetActive(false);

		int numCompleted = PlayerPrefsX.GetIntArray("completed_levels").Length;
		buttonlist = new List<GameObject>();

		int lastUnlocked = 0;


		if(PlayerPrefsX.GetIntArray("UNLOCKED").Length > 0) {
			lastUnlocked = PlayerPrefsX.GetIntArray("UNLOCKED")[0];
		}

		////// XP DATA
		int[] xpData = PlayerPrefsX.GetIntArray("completed_levels");
		int xpSum = 0;
		
		if(PlayerPrefsX.GetIntArray("UNLOCKED").Length > 0) {
			lastUnlocked = PlayerPrefsX.GetIntArray("UNLOCKED")[0];
		}

		if(numCompleted >= 10) {  /////// BLUE TO RED
			// Re-read in every tier, so a raise written by the tier above is taken into account
			// here.
			unlocked = PlayerPrefsX.GetIntArray("UNLOCKED")[0];
			for(int i = 0; i < 10; i++) {
				xpSum += xpData[i];
			}
			if(xpSum >= 26 && unlocked < 20) {
				PlayerPrefsX.SetIntArray("UNLOCKED", new int[]{20});
				_sc.PlayMenuUnlockSound(_congrats);
				
				// Scrolling is frozen while the unlock celebration plays; CloseBuyLevels turns it
				// back on.
				gameObject.GetComponent<ScrollRect>().enabled = false;
			}
		}

		if(numCompleted >= 20) {  /////// RED TO BRONZE
			unlocked = PlayerPrefsX.GetIntArray("UNLOCKED")[0];
			for(int i = 10; i < 20; i++) {
				xpSum += xpData[i];
			}
			if(xpSum >= 56 && unlocked < 30) {
				PlayerPrefsX.SetIntArray("UNLOCKED", new int[]{30});
				_sc.PlayMenuUnlockSound(_congrats);
				
				gameObject.GetComponent<ScrollRect>().enabled = false;

			}
		}

		if(numCompleted >= 30) { ///////// BRONZE TO SILVER
			unlocked = PlayerPrefsX.GetIntArray("UNLOCKED")[0];
			for(int i = 20; i < 30; i++) {
				xpSum += xpData[i];
			}
			if(xpSum >= 86 && unlocked < 40) {
				PlayerPrefsX.SetIntArray("UNLOCKED", new int[]{40});
				_sc.PlayMenuUnlockSound(_congrats);
				
				gameObject.GetComponent<ScrollRect>().enabled = false;
			}
		}

		if(numCompleted >= 40) {   ///////// SILVER TO GOLDEN
			unlocked = PlayerPrefsX.GetIntArray("UNLOCKED")[0];
			for(int i = 30; i < 40; i++) {
				xpSum += xpData[i];
			}
			if(xpSum >= 116 && unlocked < 50) {
				PlayerPrefsX.SetIntArray("UNLOCKED", new int[]{50});
				_sc.PlayMenuUnlockSound(_congrats);
				
				gameObject.GetComponent<ScrollRect>().enabled = false;
			}
		}

		if(numCompleted >= 50) {   ///////// SILVER TO GOLDEN
			unlocked = PlayerPrefsX.GetIntArray("UNLOCKED")[0];
			for(int i = 40; i < 50; i++) {
				xpSum += xpData[i];
			}
			if(xpSum >= 146 && unlocked < 60) {
				PlayerPrefsX.SetIntArray("UNLOCKED", new int[]{60});
				_sc.PlayMenuUnlockSound(_congrats);

				gameObject.GetComponent<ScrollRect>().enabled = false;
			}
		}

		if(numCompleted >= 60) {   /////////// GOLDEN UNLOCKED/FREE
			unlocked = PlayerPrefsX.GetIntArray("UNLOCKED")[0];
			for(int i = 50; i < 60; i++) {
				xpSum += xpData[i];
			}
			if(xpSum >= 176 && unlocked < 70) {
				Debug.LogWarning("SHOULD UNLOCK 1");
				PlayerPrefsX.SetIntArray("UNLOCKED", new int[]{70});
				_sc.PlayMenuUnlockSound(_congrats);

				gameObject.GetComponent<ScrollRect>().enabled = false;
			}
		}

		// Tier of the player's progress, capped at the last panel. Example: 23 completed gives
		// index 2 and a gradient position of (23 - 20) / 10 = 0.3.
		int index = (int)Mathf.Min(Mathf.Floor(numCompleted / 10), pannels.Length - 1);
		MultiGradient curr_grad = pannels[index].GetComponent<MultiGradient>();
		Color32 panel_c = curr_grad.getColorAt((float)(numCompleted - 10 * index)/10);
		Color32 blocker_c = curr_grad.bottomColor;

		screenRect =  new Rect(0f, 0f, Screen.width, Screen.height);

		// The notification prompt is shown only when exactly three levels are done.
		if(numCompleted == 3) {
			_gcontroll.AskForNotifications();
		}
		
		int pannelIndex = PlayerPrefsX.GetIntArray("UNLOCKED")[0]/10;
		// Panel 0 is placed at -panelOffestY. Each later panel sits below the one before it,
		// shifted down by that panel's height minus 20, so neighbouring panels overlap by 20
		// units.
		RectTransform _pr = pannels[0].GetComponent<RectTransform>();
		Vector3 pos = _pr.localPosition;
		pos.y = -panelOffestY;
		_pr.localPosition = pos;
		pannels[0].transform.GetChild(0).gameObject.SetActive(false);
		unlocked = PlayerPrefsX.GetIntArray("UNLOCKED")[0];
		pannelIndex = unlocked/10;
		for(int i =1; i < pannels.Length; i++) {
			pannels[i].transform.GetChild(0).gameObject.SetActive(false);
			_pr = pannels[i].GetComponent<RectTransform>();
			pos = _pr.localPosition;
			pos.y = pannels[i-1].GetComponent<RectTransform>().localPosition.y - (pannels[i-1].GetComponent<RectTransform>().sizeDelta.y - 20);
			_pr.localPosition = pos;
			// Every panel whose tier is at or above UNLOCKED / 10 shows its first child and is
			// locked. Example: UNLOCKED 30 locks panels 3 and up. Panel 0 is never locked by this
			// loop.
			if(i >= pannelIndex) {
				pannels[i].transform.GetChild(0).gameObject.SetActive(true);
				pannels[i].GetComponent<MultiGradient>().LockLevel();
			}
		}

		for(int i = 0; i < numOfLevels; i++) {
			GameObject levelsBlock = Instantiate(_newButton) as GameObject;
			levelsBlock.transform.SetParent(blockLevelParent.transform, false);
			
			levelsBlock.transform.localScale = Vector3.one;
			Vector3 posB = initBlockPos; /// ONLY IF STARTING FROM TOP
			// Buttons are spaced 122 units apart, measured down from panel 0.
			posB.y = pannels[0].GetComponent<RectTransform>().localPosition.y - i*122;  
			posB.x = 0f;
			levelsBlock.GetComponent<RectTransform>().localPosition = posB;
			buttonlist.Add(levelsBlock);
			MarchMenuButton _mmb = levelsBlock.GetComponent<MarchMenuButton>();
			// The gradient position uses the tier of the player's progress, not the tier of this
			// button, so for buttons in other tiers p falls below 0 or above 1.
			float p = ((float)(i - 10 * index))/10;
			Color32 c_col = curr_grad.getColorAt((p+.05f));
			// Completed levels show their saved score. The next level is the only one set up as
			// playable, except when it equals levelCount - 2, where it is set up the same way as a
			// locked level. All later levels are locked, and among them only those below UNLOCKED
			// keep the tier colour.
			if(i < numCompleted) {
				int score = PlayerPrefsX.GetIntArray("completed_levels")[i];
				_mmb.SetUpBlock(i, score, false, false, blockLayouts[i], i + 1, true, 0, false); 
				_mmb.SetMovable(c_col, movableBlockLayouts[i], i, false);
			}else if(i == numCompleted) { ////// first uncompleted
				if (i == Application.levelCount - 2){
					_mmb.SetUpBlock(i, 0, true, false,0, i+1, true, 0, false);
				}else {
					_mmb.SetUpBlock(i, 0, false, true, blockLayouts[i], i+1, false, directions[i], false); 
					_mmb.SetMovable(c_col, movableBlockLayouts[i], i, true);
				}

			}else {   ////// all locked
				_mmb.SetUpBlock(i, 0, true, false, 1, i+1, true, 0, false); //// FIRST IS locked, second is loadLevelManager or STAR SCORE, third is star or lock, fourth is level num.
				if(i >= unlocked) {
					_mmb.SetMovable(lockedColor, movableBlockLayouts[i], i, false);
				}else {
					_mmb.SetMovable(c_col, movableBlockLayouts[i], i, false);
				}
			}
			SetStars(i, _mmb);
			// The gift flag array is indexed by level, so it needs at least numOfLevels entries.
			if(PlayerPrefsX.GetBoolArray("levels_with_gift")[i])
				_mmb.SetUpGift(c_col);
		}

		GameObject stayTuned = Instantiate(stayTuned_go) as GameObject;
		stayTuned.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "Stay tuned for more ...";
		// Once every level is completed, the closing block reads "CREDITS" and its button opens
		// the end credits.
		if(PlayerPrefsX.GetIntArray("completed_levels").Length >= numOfLevels) {
			stayTuned.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "CREDITS";
			stayTuned.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => {
				ShowEndCredits();
			});

		}

		stayTuned.transform.SetParent(blockLevelParent.transform, false);
		stayTuned.transform.localScale = Vector3.one;
		Vector3 posC = initBlockPos; /// ONLY IF STARTING FROM TOP
		posC.x = 0f;
		// The closing blocks are placed from blocksOffsetY and blockYSpaceing, not from the
		// 122-unit spacing used for the level buttons.
		posC.y = blocksOffsetY*1.6f - (numOfLevels)*blockYSpaceing + 50;
		stayTuned.GetComponent<RectTransform>().localPosition = posC;
		
		GameObject etc = Instantiate(etc_go) as GameObject;	
		etc.transform.SetParent(blockLevelParent.transform, false);
		etc.transform.localScale = Vector3.one;
		Vector3 posD = initBlockPos; /// ONLY IF STARTING FROM TOP
		posD.x = 0f;
		posD.y = blocksOffsetY*1.6f - (numOfLevels+1.2f)*(blockYSpaceing) + 80;
		etc.GetComponent<RectTransform>().localPosition = posD;

		// A value of 1 is the top of the scroll view. Example: lastCompleted 35 of 70 gives 0.5,
		// the middle of the list.
		float sbh = 1f - ((float)_gcontroll.lastCompleted/(float)numOfLevels);
		gameObject.GetComponent<ScrollRect>().verticalNormalizedPosition = sbh;
		
		// While the player waits for lives, a stored timestamp that has already passed means lives
		// are due.
		if(PlayerPrefsX.GetBool("waiting")) {
			DateTime dt = DateTime.Parse(PlayerPrefsX.GetStringArray("timestamp")[0]);
			if(DateTime.Now > dt) {//// TIME TO GET LIVES BACK
				
				// Counts working minutes since the timestamp and caps the result at 5, which
				// becomes the new lives count. Scene 1 is then loaded again and Start returns, so
				// the overlay and credit checks below are skipped.
				int w = WorkPeriodMinuteDifference(dt, DateTime.Now);
				if(w >= 5) {
					w = 5;
				}

				PlayerPrefsX.SetBool("waiting", false);
				buyLivesOverlay.SetActive(false);
				PlayerPrefsX.SetIntArray("lives", new int[]{w});
				_gcontroll.livesLeft = w;
				_gcontroll.SetLivesLeft();
				_lc.lives = w;
				CloseBuyLevels();
				Application.LoadLevel(1);
				return;
			}else {
				if(PlayerPrefsX.GetStringArray("timestampinfinite").Length > 0) {
					DateTime firstDate = DateTime.Parse(PlayerPrefsX.GetStringArray("timestampinfinite")[0]);
					TimeSpan t3 = DateTime.Now - firstDate;
					// With unlimited lives still running, the wait overlay is not shown.
					if(t3.TotalMinutes <= waitInfinite) {
						CloseBuyLevels();
						return; /// YOURE HAPPY AND HAVE INFINTE LIVES
					}
				}

				CloseBuyLevels();
				buyLivesOverlay.SetActive(true);
				// The lives overlay stays open and scrolling stays off until one of the purchase
				// callbacks closes it.
				gameObject.GetComponent<ScrollRect>().enabled = false;
				wfla = buyLivesOverlay.GetComponent<WaitForLifeAnimator>();
				wfla.overlay_btn.SetActive(true);
				wfla.OffsetStoreButtons();
				buyLivesOverlay.SetActive(true);
			}
			
		}else {
			buyLivesOverlay.SetActive(false);
		}


		buyLevelsOverlay.SetActive(false);
		int newUnlocked = PlayerPrefsX.GetIntArray("UNLOCKED")[0];
		// A rise in UNLOCKED during this Start, from the tier checks above, opens the levels
		// overlay with its buy button hidden and scrolls to the player's progress.
		if(newUnlocked > lastUnlocked && newUnlocked <= 70) {
			float sbh2 = 1f - ((float)numCompleted/(float)numOfLevels);
			gameObject.GetComponent<ScrollRect>().verticalNormalizedPosition = sbh2;
			buyLevelsOverlay.SetActive(true);
			_buyLevels_btn.SetActive(false);
			closeLevelsImg.SetActive(true);
		}

		// The end credits open on their own only once, when the last level has been completed; the
		// SHOWED_CRED flag stops them opening again.
		if(_gcontroll.lastCompleted == numOfLevels - 1 && !PlayerPrefsX.GetBool("SHOWED_CRED")) {
			end_credits.SetActive(true);
			PlayerPrefsX.SetBool("SHOWED_CRED", true);
		}
	}

	public void ShowEndCredits() {
		end_credits.SetActive(true);
	}

	/// <summary>
	/// Unlike the button loop in Start, the colour comes from the panel of level i itself, with
	/// 0.05 added to the position so it samples the middle of the button's tenth of the gradient.
	/// </summary>
	void SetStars(int i, MarchMenuButton _mmb) {
		int index = (int)Mathf.Min(Mathf.Floor(i / 10), pannels.Length - 1);
		MultiGradient curr_grad = pannels[index].GetComponent<MultiGradient>();
		float p = ((float)(i - 10 * index))/10;
		Color32 c_col = curr_grad.getColorAt((p+.05f));
		_mmb.SetUpStarColor(c_col);
	}

	/// <summary>
	/// Falls back to a 3-minute window if no duration is stored. As a side effect, a start time
	/// that has run out is erased, so later calls return false at once.
	/// </summary>
	bool CheckInfinite() {
		int waitInfiniteT = 3;
		if(PlayerPrefsX.GetIntArray("waitInfinite").Length > 0) {
			waitInfiniteT = PlayerPrefsX.GetIntArray("waitInfinite")[0];
		}

		bool b = false;
		if(PlayerPrefsX.GetStringArray("timestampinfinite").Length > 0) {
			DateTime parsedDate = DateTime.Parse(PlayerPrefsX.GetStringArray("timestampinfinite")[0]);
			if((DateTime.Now - parsedDate).TotalMinutes <= waitInfiniteT) {
				b = true;
				return b;
			}else {
				PlayerPrefsX.SetStringArray("timestampinfinite", new string[0]);
				b = false;
				return b;
			}
		}else {
			b = false;
			return b;
		}
	}

	public void TipJar(int num = 1) {
		_gcontroll.TipJar(this, num);
	}
	/// <summary>
	/// Only the amounts 1, 5 and 10 set a flag; any other value just closes the overlay.
	/// </summary>
	public void TipComplete(int donated) {
		if (donated == 1) {
			PlayerPrefsX.SetBool("BRONZE", true);
		}
		if (donated == 5) {
			PlayerPrefsX.SetBool("SILVER", true);
		}
		if (donated == 10) {
			PlayerPrefsX.SetBool("GOLDEN", true);
		}
		gameObject.GetComponent<ScrollRect>().enabled = true;
		buyLivesOverlay.SetActive(false);
	}

	/// <summary>
	/// The new duration keeps whatever time was left. Example: a stored window of 120 minutes with
	/// 30 already used, plus a 1-hour purchase, gives 120 + 60 - 30 = 150 minutes counted from now.
	/// </summary>
	public void InfiniteLivesComplete(int numHours) {
		int lives = PlayerPrefsX.GetIntArray("lives")[0];
		// A player who still has lives is taken out of the waiting state.
		if(lives != 0) {
			PlayerPrefsX.SetBool("waiting", false);
			PlayerPrefsX.SetStringArray("timestamp", new string[0]);
		}

		int timeInfinite = PlayerPrefsX.GetIntArray("waitInfinite")[0];
		int currTime = 0;
		if(PlayerPrefsX.GetStringArray("timestampinfinite").Length > 0) {
			currTime = (int)(DateTime.Now - DateTime.Parse(PlayerPrefsX.GetStringArray("timestampinfinite")[0])).TotalMinutes;
		}
		timeInfinite = PlayerPrefsX.GetIntArray("waitInfinite")[0] + (numHours*60) - currTime;
		PlayerPrefsX.SetIntArray("waitInfinite", new int[]{timeInfinite});
		
		PlayerPrefsX.SetStringArray("timestampinfinite", new string[]{DateTime.Now.ToString()});
		_gcontroll.livesLeft = lives;
		_gcontroll.SetLivesLeft();  

		_lc.lives = lives;

		limitless_icon.SetActive(true);
		Lives_Header.SetActive(false);

		buyLivesOverlay.SetActive(false);

		DateTime firstDate = DateTime.Parse(PlayerPrefsX.GetStringArray("timestampinfinite")[0]);
		TimeSpan lifeWait = firstDate.AddMinutes(timeInfinite) - DateTime.Now;
		// The countdown is shown as days:hours:minutes, each with two digits.
		limitless_txt.text = String.Format("{0:00}:{1:00}:{2:00}", lifeWait.Days, lifeWait.Hours, lifeWait.Minutes);
		
		gameObject.GetComponent<ScrollRect>().enabled = true;
	}

	public void FreezeComplete(int numFreeze) {
		int freeze = PlayerPrefsX.GetIntArray("freeze")[0] + numFreeze;
		PlayerPrefsX.SetIntArray("freeze", new int[]{freeze});
		gameObject.GetComponent<ScrollRect>().enabled = true;
		buyLivesOverlay.SetActive(false);
	}

	/// <summary>
	/// Raises the unlocked count by 10 and reloads scene 1, so Start rebuilds the menu with the new
	/// limit.
	/// </summary>
	public void LevelsComplete() {
		int unlock = PlayerPrefsX.GetIntArray("UNLOCKED")[0];
		PlayerPrefsX.SetIntArray("UNLOCKED", new int[]{unlock + 10});
		
		unlock = PlayerPrefsX.GetIntArray("UNLOCKED")[0];
		
		Application.LoadLevel(1);
	}

	public void RewindComplete(int numRewind) {
		int rewind = PlayerPrefsX.GetIntArray("rewind")[0] + numRewind;
		PlayerPrefsX.SetIntArray("rewind", new int[]{rewind});

		gameObject.GetComponent<ScrollRect>().enabled = true;
		buyLivesOverlay.SetActive(false);
	}

	void Update() {
		// The unlimited-lives countdown is refreshed every frame.
		if(PlayerPrefsX.GetStringArray("timestampinfinite").Length > 0 && CheckInfinite()) {
			DateTime firstDate = DateTime.Parse(PlayerPrefsX.GetStringArray("timestampinfinite")[0]);
			int timeInfinite = PlayerPrefsX.GetIntArray("waitInfinite")[0];
			TimeSpan t = DateTime.Now - firstDate;
			
			if(t.TotalMinutes <= timeInfinite) {
				TimeSpan lifeWait = firstDate.AddMinutes(timeInfinite) - DateTime.Now;
				limitless_icon.SetActive(true); 
				limitless_txt.text = String.Format("{0:00}:{1:00}:{2:00}", lifeWait.Days, lifeWait.Hours, lifeWait.Minutes);
				Lives_Header.SetActive(false);
			}
		}
		
		if(limitless_icon.activeInHierarchy && !CheckInfinite()) {
			limitless_icon.SetActive(false);
			Lives_Header.SetActive(true);
			// When unlimited lives end, the stored lives count is pushed again to both
			// controllers.
			int lives = PlayerPrefsX.GetIntArray("lives")[0];
			_lc.lives = lives;
			_gcontroll.livesLeft = lives;
			_gcontroll.SetLivesLeft();
		}


		// A block is turned off only when both its bottom-left (corner 0) and top-right (corner 2)
		// fall outside screenRect. Children whose names start with "p" are left alone.
		foreach(Transform child in blockLevelParent.transform) {
			Vector3[] foo = new Vector3[4];
			if(child.GetComponent<RectTransform>() == null || child.gameObject.name.StartsWith("p")) continue;
			child.GetComponent<RectTransform>().GetWorldCorners(foo);
			if(!screenRect.Contains(foo[0]) && !screenRect.Contains(foo[2])) {
				child.gameObject.SetActive(false);
			}else {
				child.gameObject.SetActive(true);
			}
		}

		// Back first closes the levels overlay. Otherwise it quits when no settings or overlay is
		// shown, or while the player is waiting for lives.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			if(buyLevelsOverlay.activeInHierarchy) {
				CloseBuyLevels(); 
			}else {
				WaitForLifeAnimator wfla = buyLivesOverlay.GetComponent<WaitForLifeAnimator>();
				if(!settings_go.activeInHierarchy && !buyLevelsOverlay.activeInHierarchy && !wfla.showOverlay)	{	
					Application.Quit();
				}else {
					if(PlayerPrefsX.GetBool("waiting")) {
						Application.Quit();
					}
				}
			}
		}
	}

	public void SetTimeWaitOverlay() {
		CloseBuyLevels();
		buyLivesOverlay.SetActive(true);
	}

	/// <summary>
	/// Counts minutes that fall between 07:00 and 19:00 on weekdays. Saturday and Sunday (DayOfWeek
	/// % 6 == 0) move forward to midnight of the next day, and times are clamped into the
	/// 07:00–19:00 band. Each full week adds 5 × 12 hours and each extra day adds 12 hours.
	/// Example: Monday 08:00 to Monday 10:30 gives 150.
	/// </summary>
	public static int WorkPeriodMinuteDifference(DateTime start, DateTime end) {
		if (start > end) {
			// Arguments in the wrong order are swapped, so the result is never negative for that
			// reason.
			return WorkPeriodMinuteDifference(end, start);
		}
		while (((int)start.DayOfWeek % 6) == 0) {
			start = start.Add(new TimeSpan(1, 0, 0, 0)).Date;
		}
		while (((int)end.DayOfWeek % 6) == 0) {
			end = end.Add(new TimeSpan(1, 0, 0, 0)).Date;
		}
		if (start.TimeOfDay.Hours < 7) {
			start = new DateTime(start.Year, start.Month, start.Day, 7, 0, 0);
		} else if (start.TimeOfDay.Hours >= 19) {
			start = new DateTime(start.Year, start.Month, start.Day, 19, 0, 0);
		}
		if (end.TimeOfDay.Hours < 7) {
			end = new DateTime(end.Year, end.Month, end.Day, 7, 0, 0);
		} else if (end.TimeOfDay.Hours >= 19) {
			end = new DateTime(end.Year, end.Month, end.Day, 19, 0, 0);
		}
		var diff = (end - start);
		if (end.TimeOfDay < start.TimeOfDay) diff -= new TimeSpan(12, 0, 0); // a night between adds nothing
		int weekends = diff.Days / 7;
		var extra = diff.Days % 7;
		// Crossing a weekend within the remaining days removes those two days.
		if ((int)end.DayOfWeek < (int)start.DayOfWeek) {
			extra -= 2;
		}
		return (weekends * 5 * 12 * 60) + (extra * 12 * 60) + (diff.Hours * 60) + diff.Minutes;
	}

	/// <summary>
	/// The star target depends on the tier of index: 26 below 20, then 30 more for each tier up to
	/// 176 below 70. Scores of all completed levels are summed. Example: index 15 and a total of 20
	/// gives 6, shown as "6 more stars needed". From 70 upward, diff stays 0.
	/// </summary>
	public void SetBuyLevels(int index = 0) {
		_congrats.SetActive(false);
		_buyLevels_btn.SetActive(true);
		int[] xpData = PlayerPrefsX.GetIntArray("completed_levels");
		int xpSum = 0;
		int diff = 0;

		Debug.LogWarning(index);
		for(int i = 0; i < xpData.Length; i++) {
			xpSum += xpData[i];
		}

		if(index < 20) {
			diff = 26 - xpSum;
		}else if (index < 30) {
			diff = 56 - xpSum;
		}else if (index < 40) {
			diff = 86 - xpSum;
		}else if (index < 50) {
			diff = 116 - xpSum;
		}else if (index < 60) {
			diff = 146 - xpSum;
		}else if (index < 70) {
			diff = 176 - xpSum;
		}
		Debug.LogWarning("DIFF IS " + diff);
		closeLevelsImg.SetActive(true);
		if(diff > 0) {
			string s = "stars";
			if(diff == 1) {
				s = "star";
			}
			_unlockLevels.text = "<size=70>" + diff.ToString() + "</size>\nmore " + s + " needed";
		}else {
			_unlockLevels.text = "<size=70>" + index.ToString() + "</size>\ncomplete level " + index.ToString();
		}
		buyLevelsOverlay.SetActive(true);
		gameObject.GetComponent<ScrollRect>().enabled = false;
		closeLevelsImg.SetActive(true);
	}

	public void CloseBuyLevels() {
		buyLevelsOverlay.SetActive(false);
		gameObject.GetComponent<ScrollRect>().enabled = true;
	}

	public void BuyLevels() {
		_gcontroll.BuyLevels(this);
	}
	
	/// <summary>
	/// Any amount above 1 goes through GuiControll. For one life, only the lives controller's
	/// in-memory count is raised and its timer cleared; the stored count is read and written back
	/// as it was.
	/// </summary>
	public void BuyLives(int num = 5) {
		Debug.LogWarning("BOUGHT LIVES :" + num);
		if(num > 1) {
			_gcontroll.BuyLives(this, num);
		}else {
			PlayerPrefsX.SetStringArray("lastLost", new string[]{DateTime.Now.ToString()});
			_lc.lives++;
			PlayerPrefsX.SetIntArray("addSeconds", new int[]{0});
			_lc.ts = 0;
			int lives = PlayerPrefsX.GetIntArray("lives")[0];
			_gcontroll.livesLeft = lives;
			_gcontroll.SetLivesLeft();
			PlayerPrefsX.SetIntArray("lives", new int[]{lives});
			PlayerPrefsX.SetBool("waiting", false);
			PlayerPrefsX.SetStringArray("timestamp", new string[0]);
			buyLivesOverlay.SetActive(false);
		}
	}

	/// <summary>
	/// Adds to the stored count and copies the result to both controllers, then clears the waiting
	/// state so Start does not show the wait overlay again.
	/// </summary>
	public void BuyLivesComplete(int num = 5) {
		int lives = PlayerPrefsX.GetIntArray("lives")[0] + num;
		PlayerPrefsX.SetIntArray("lives", new int[]{lives});
		_gcontroll.livesLeft = lives;
		_gcontroll.SetLivesLeft();
		_lc.lives = _gcontroll.livesLeft;  
		PlayerPrefsX.SetBool("waiting", false);
		PlayerPrefsX.SetStringArray("timestamp", new string[0]);
		
		gameObject.GetComponent<ScrollRect>().enabled = true;
		buyLivesOverlay.SetActive(false);
	}

	public void OpenFacebook() {
		Application.OpenURL("https://social.example/pages/sample-game");
	}

	public void OpenTeltador() {
		Application.OpenURL("http://game-site.example");
	}

	/// <summary>
	/// The tween ignores the time scale because GoSettings set it to 0. ResetSettings runs when the
	/// 0.2-second slide finishes.
	/// </summary>
	public void CloseSettings() {
		gameObject.GetComponent<ScrollRect>().enabled = true;
		iTween.Stop(settings_go);
		Vector3 moveTo = new Vector3(640, 0, 0);
		iTween.MoveTo(settings_go, iTween.Hash("x", moveTo.x, "time", 0.2f, "EaseType", "EaseInQuad", "isLocal", true, "ignoretimescale", true, "OnComplete", "ResetSettings", "OnCompleteTarget", gameObject));
	}

	/// <summary>
	/// Hides the panel, moves it back to the horizontal centre of the screen and sets the time
	/// scale back to 1.
	/// </summary>
	void ResetSettings() {
		settings_go.SetActive(false);
		Vector3 offset = settings_go.transform.position;
		offset.x = Screen.width/2;
		settings_go.transform.position = offset;
		Time.timeScale = 1;
	}

	/// <summary>
	/// Pauses the game and slides the panel in from a local x of 640 to where it is placed, over
	/// 0.5 seconds.
	/// </summary>
	public void GoSettings ()
	{
		gameObject.GetComponent<ScrollRect>().enabled = false;
		Time.timeScale = 0;
		iTween.Stop(settings_go);
		Vector3 moveTo = new Vector3(640, 0, 0); 
			
		iTween.MoveFrom(settings_go, iTween.Hash("x", moveTo.x, "time", 0.5f, "EaseType", "EaseInQuad", "isLocal", true, "ignoretimescale", true));
		settings_go.SetActive(true);
	}
}

/*
 * An overlay for waiting on a life: it shows store prices, offers a rewarded video ad, and counts
 * down with a fill bar and an m:ss label. Start wires the ad button and finds the menu, GUI and
 * lives controllers by object name, then hides itself, so OpenOverlay must be called to show it.
 * Update runs two countdowns: one against a saved "waiting" timestamp, and, while showOverlay is
 * set, one driven by the lives controller's elapsed seconds. A countdown reaching zero, the Escape
 * key or a finished ad calls CloseOverlay, which resets the store buttons and re-enables menu
 * scrolling.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class WaitForLifeAnimator : MonoBehaviour {

	public GameObject videoAd_btn; 
	public Text[] price_tags;
	public ScrollRect _scrollRect;
	public GameObject CountDownTimer;
	public Text timer;
	public Image _filler;
	private MainMenuController _mc;
	private int waitInfinite = 1;
	public GameObject _buy_btn;
	public GameObject _infinite_btn;
	public GameObject overlay_btn;
	public GameObject _donate_btn;
	float waitPeriood;
	/// <summary>
	/// Holds the first overlay created; Awake compares against it to remove later copies.
	/// </summary>
	static WaitForLifeAnimator Instance;

	float timeToWait;
	
	public bool showOverlay;
	LivesController _lc;

	public List<Vector3> positions;
	RectTransform storeButtonsRectTransform;
	Transform _storeButtonContainer;
	GuiControll _gui_controll;

	/// <summary>
	/// The first overlay is kept across scene loads, and a later copy destroys itself.
	/// </summary>
	void Awake () {
		if (Instance) {
			DestroyImmediate(gameObject);
		}
		else {
			DontDestroyOnLoad(gameObject);
			Instance = this;
		}
	}

	/// <summary>
	/// Copies each asset entry's Value, in enumeration order, into price_tags by index, so there
	/// must be at least as many assets as tags; an empty asset list leaves the tags unchanged.
	/// </summary>
	void GetPrices() {
		if (_gui_controll.assets.Count > 0) {
			List<string> price_values = new List<string>();
			foreach (var item in _gui_controll.assets) {
				price_values.Add(item.Value);
			}

			for (int i = 0; i < price_tags.Length; i++) {
				price_tags[i].text = price_values[i];
			}
		}

	}

	void Start () {

		videoAd_btn.GetComponent<Button>().onClick.AddListener(() => { ShowVideo(); });
		overlay_btn.SetActive(true);

		_gui_controll = GameObject.Find("GUI_CONTROLLER").GetComponent<GuiControll>();
		positions = new List<Vector3>();
		// Only the first element of the stored array is read.
		waitInfinite = PlayerPrefsX.GetIntArray("waitInfinite")[0];
		_mc = GameObject.Find("Canvas").GetComponent<MainMenuController>();

		_storeButtonContainer = GameObject.Find("buttons_container").transform;
		storeButtonsRectTransform = _storeButtonContainer.GetComponent<RectTransform>();
		var localPosition = storeButtonsRectTransform.localPosition;
		// The store buttons rest at y -490; OffsetStoreButtons lowers them to -600 when the video
		// ad button is visible.
		localPosition.y = -490;
		storeButtonsRectTransform.localPosition = localPosition;
		// Starts from the menu controller's minutes and is replaced by the lives controller's wait
		// when one exists.
		waitPeriood = _mc.minutsToLife;

		if (GameObject.Find("LivesController") != null) {
			timeToWait = GameObject.Find("LivesController").GetComponent<LivesController>().GetTimeToWait();
			_lc = GameObject.Find("LivesController").GetComponent<LivesController>();
			waitPeriood = timeToWait;
		}
		_scrollRect = _mc.gameObject.GetComponent<ScrollRect>();
		// Deactivates after setup; OpenOverlay turns it back on.
		gameObject.SetActive(false);
	}

	public void ShowVideo() {
		var showOptions = new ShowOptions();
		// The outcome of the ad arrives later in AdCallbackhandler.
		showOptions.resultCallback = AdCallbackhandler;
		Advertisement.Show(string.Empty, showOptions);
	}

	void AdCallbackhandler(ShowResult result) {
		switch (result) {
		case ShowResult.Finished:
			// Only a finished ad grants a life (one, through the menu controller) and closes the
			// overlay; a skipped or failed ad just logs a message.
			_mc.BuyLivesComplete(1);
			CloseOverlay(waiting: true);
			break;
		case ShowResult.Skipped:
			Debug.Log("Ad skipped. Son, I am dissapointed in you");
			break;
		case ShowResult.Failed:
			Debug.Log("I swear this has never happened to me before");
			break;
		}
	}

	public void OffsetStoreButtons() {
		var localPosition = storeButtonsRectTransform.localPosition;
		localPosition.y = -600;
		storeButtonsRectTransform.localPosition = localPosition;
	}
	
	void Update () {

		// WAITING TIME COUNTDOWN
		if (PlayerPrefsX.GetBool("waiting")) {
			DateTime lastLost = DateTime.Parse(PlayerPrefsX.GetStringArray("lastLost")[0]);
		    DateTime targetTime = DateTime.Parse(PlayerPrefsX.GetStringArray("timestamp")[0]);

			if (GameObject.Find("LivesController") != null) {
				timeToWait = GameObject.Find("LivesController").GetComponent<LivesController>().GetTimeToWait();
				waitPeriood = timeToWait;
			}

			TimeSpan timeDifference = targetTime - DateTime.Now;
		    // Fraction of the wait already passed, for example with a 10-minute wait and 150 s
		    // left: 1 - 150/600 = 0.75.
		    float elapsedTime = 1f - (float)timeDifference.TotalSeconds/(timeToWait*60f);

			// Clamped to 0.1 so the bar always shows some fill.
			if (elapsedTime < 0.1f) {
				elapsedTime = 0.1f;
			}
			_filler.fillAmount = elapsedTime;
			
			// With 125 s left, TotalMinutes 2.08 truncates to "2" and Seconds 5 is padded to "05",
			// giving "2:05".
			string minPart = ((int)timeDifference.TotalMinutes).ToString();
			string secPart = (timeDifference.Seconds).ToString();
			if (secPart.Length == 1) {
				secPart = "0" + secPart.ToString();
			}
			timer.text = minPart + ":" +  secPart.ToString();
			
			if ((int)timeDifference.TotalSeconds <= 0) {
				// Clearing the saved flag stops this countdown branch on later frames.
				PlayerPrefsX.SetBool("waiting", false);
				CloseOverlay();
			}
		}

		// OVERLAY OPEN -> COUNTDOWN TO NEXT LIFE
		if ( showOverlay )  {
			overlay_btn.SetActive(true);
			GetPrices();
			timeToWait = GameObject.Find("LivesController").GetComponent<LivesController>().GetTimeToWait();
			var ttwt = new DateTime().AddMinutes(timeToWait);
			var ts = new DateTime().AddSeconds(_lc.ts);
			// td is the time left: the wait in minutes minus the seconds elapsed in _lc.ts, with
			// both measured from the default DateTime; for example, 10 minutes and ts 90 give
			// 8:30.
			var td = ttwt - ts;

			if (GameObject.Find("LivesController") != null) {
				timeToWait = GameObject.Find("LivesController").GetComponent<LivesController>().GetTimeToWait();
				waitPeriood = timeToWait;
			}
			// Unlike the saved-timestamp branch, the fill here grows directly from the elapsed
			// seconds.
			var elapsedTime = _lc.ts / (timeToWait*60f);

			if (elapsedTime < 0.1f) {
				elapsedTime = 0.1f;
			}
			_filler.fillAmount = elapsedTime;
			
			string minPart = ((int)td.TotalMinutes).ToString();
			string secPart = (td.Seconds).ToString();
			if (secPart.Length == 1) {
				secPart = "0" + secPart.ToString();
			}
			timer.text = minPart + ":" +  secPart.ToString();
			
			if ((int)td.TotalSeconds <= 0) {
				CloseOverlay();
			}

			// Escape closes the overlay only while it is showing.
			if (Input.GetKeyUp(KeyCode.Escape)) {
				CloseOverlay();
				return;
			}
		}
	}

	void AnimateStoreButtons() {
		float delay = 0;

		// Each store button scales up from zero, starting 0.1 s after the previous one.
		foreach (Transform container in _storeButtonContainer) {
			var gameObject = container.gameObject;
			iTween.ScaleFrom( 
			                 gameObject, 
			                 iTween.Hash( 
			                        	"scale", Vector3.zero,
										"time", 0.1f,
			                        	"delay", delay
			                            )
			                 );
			delay += 0.1f;
		}
		overlay_btn.GetComponent<Button>().interactable = true;
	}

	public void OpenOverlay () {
		GetPrices();
		AnimateStoreButtons();
		waitInfinite = PlayerPrefsX.GetIntArray("waitInfinite")[0];
		_mc = GameObject.Find("Canvas").GetComponent<MainMenuController>();
		_scrollRect = _mc.gameObject.GetComponent<ScrollRect>();
		_scrollRect.enabled = false;
		overlay_btn.SetActive(true);
		_lc = GameObject.Find("LivesController").GetComponent<LivesController>();

		var localPosition = storeButtonsRectTransform.localPosition;
		localPosition.y = -490;
		storeButtonsRectTransform.localPosition = localPosition;
		videoAd_btn.SetActive(false);

		// SHOW WAITING TIMER OVERLAY
		gameObject.transform.position = new Vector3(Screen.width/2, Screen.height/2, 0);
		iTween.MoveFrom(gameObject, iTween.Hash(
										"x", -Screen.width/2, 
										"time", 1f));
		// With 0 to 4 lives, the ad button and countdown show and the store buttons drop lower;
		// with 5 or more, the countdown is hidden; with negative lives, neither branch runs.
		if (_lc.lives < 5 && _lc.lives >= 0) {
			Debug.LogWarning("SHOW VIDEO ADS");
			videoAd_btn.SetActive(true);
			OffsetStoreButtons();
			CountDownTimer.SetActive(true);
			showOverlay = true;
			overlay_btn.GetComponent<Button>().interactable = true;
			_scrollRect.enabled = false;
			gameObject.SetActive(true);
		}
		if (_lc.lives >= 5) {
			showOverlay = true;
			CountDownTimer.SetActive(false);
			gameObject.SetActive(true);
			if (PlayerPrefsX.GetStringArray("timestampinfinite").Length > 0) {
				var targetTime = DateTime.Parse(PlayerPrefsX.GetStringArray("timestampinfinite")[0]);
				var timeDifference = DateTime.Now - targetTime;
			}
		}
	}

	public void CloseOverlay(bool waiting = true) {
		// REVERT STORE BUTTONS TO START ANIM. VALUES
		foreach (Transform container in _storeButtonContainer) {
			var gameObject = container.gameObject;
			iTween.Stop(gameObject);
			// ScaleFrom animates toward the current scale, so the buttons must be reset to their
			// resting 0.7 scale before the next opening.
			gameObject.transform.localScale = Vector3.one * 0.7f;
		}

		_scrollRect.enabled = true;

		_mc.CloseBuyLevels();
		showOverlay = false;
		gameObject.SetActive(false);
		_mc.CloseBuyLevels();
		_scrollRect.enabled = true;
	}
}

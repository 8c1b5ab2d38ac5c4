/*
 * Drives the in-level popup overlay. SetUpState switches its children between the level-start,
 * win, lost-life and out-of-moves layouts, and SetUpGift, FirstPowerup and BuyPowerup reuse the
 * same overlay for gift, first-use and powerup-purchase panels. Scene objects are found by name in
 * Awake and Start, and price strings from the GUI controller's asset dictionary are copied into
 * the buy-button labels. The layout last set up is kept in _cState, and the Unity Ads result
 * callback reads it to choose the reward for a finished video. The *Complete methods credit the
 * monolith controller, then hide the overlay and turn camera rotation back on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

using System.Collections.Generic;
using System;

public class PopupController : MonoBehaviour {
	
	
	private	SoundControll _sc;
	public GameObject emptyStars;
	public GameObject buyFreeze;
	public GameObject buyRewind;
	public Transform  buyFreezeButtonsContainer;
	public Transform  buyRewindButtonsContainer;
	public Text buyFreeze5_txt;
	public Text buyFreeze15_txt;
	public Text buyFreeze50_txt;
	public Text buyRewind4_txt;
	public Text buyRewind12_txt;
	public Text buyRewind50_txt;
	public GameObject buy3Moves_btn;
	public GameObject buy5Moves_btn;
	
	
	
	public Text freezeCounterText;
	public Text rewindCounterText;
	public Text livesCounterText;
	public Text infiniteCounterText;

	public GameObject first_freeze;
	public GameObject first_rewind;
		
	private GuiControll _gcontroll;
	public Text additionalMovesText3;
	public Text additionalMovesText5;
	public Image gift_bg;
	public Sprite imgur;
	public Sprite def_gift_bg;
	public GameObject giftTitle;
	public GameObject gift;
	public GameObject _freeze_gift;
	public GameObject _rewind_gift;
	public GameObject _instant_gift;
	public GameObject _lives_gift;

	/// <summary>
	/// Set by SetUpState when the level is listed in instructionsLevels; in the levelStart layout
	/// the instructions then replace the total-moves count.
	/// </summary>
	public bool specialIns = false;
	public GameObject title_moves;
	public Text _instructionsField;
	public Button closeItButton;
	public GameObject bg;
	public Button startGameButton;
	public GameObject buyMoves;
	private Image lifeLostOverlay;
	public Text currentLevel_txt;
	public Text header_text;
	public GameObject wait_bg;
	public GameObject lives;
	public GameObject circles;
	public GameObject[] stars;
	public GameObject back_btn;
	public GameObject fw_btn;
	public GameObject restart_btn;
	public GameObject startGame_btn;
	public GameObject close_btn;
	private Vector3 leftPos;
	private Vector3 rightPos;
	public GameObject totalMoves;
	public Text totalMoves_text;
	
	private AudioClip[] winSounds;
	
	private MonolithController monoController;
	public string instructions = string.Empty;
	/// <summary>
	/// Name of the layout last shown ("win", "loose", "nomoremoves", "levelStart" or "buyPowerup").
	/// AdCallbackhandler branches on it, so it must be set before a video is shown.
	/// </summary>
	public string _cState = string.Empty;
	private GoogleAnalyticsV4 googleAnalytics;
	private LivesController _lc;
	public bool tweenRunning;
	private Rotator _rotator;
	public GameObject _fillHeader;

	public GameObject _infiniteImage;
	private Button _closeOverlayBtn;
	/// <summary>
	/// Level numbers whose start popup shows instructions; filled in Awake.
	/// </summary>
	private int[] instructionsLevels;
	private GameObject fillHeader;
	private GameObject additionalLivesBall;
	private Text _add_text;
	[SerializeField] private bool videoAvailable = true;
	/// <summary>
	/// Length of the infinite-lives period in minutes, read from prefs. The loose layout compares
	/// the time elapsed since the stored start against it.
	/// </summary>
	private int waitInfinite = 3;
	
	public GameObject videoAds_btn;
	public GameObject videoAdsMoves_btn;
	public GameObject videoAdsFreeze_btn;
	public GameObject videoAdsRewind_btn;
	[SerializeField] private Text videoAdsText;

		
	/// <summary>
	/// These lookups run in Awake, so they are in place before any Start in the scene runs.
	/// </summary>
	void Awake() {

		videoAds_btn = GameObject.Find("videoAds_btn");
		_sc = GameObject.Find("MusicController").GetComponent<SoundControll>();
		fillHeader = GameObject.Find("FillHeader");
		additionalLivesBall = GameObject.Find("additional_ball");
		// The second child of the additional-lives ball holds the text showing how many lives
		// exceed five.
		_add_text = additionalLivesBall.transform.GetChild(1).GetComponent<Text>();
		instructionsLevels = new int[]{1,2,3,4,5,11,51};
		monoController = GameObject.Find("monolith").GetComponent<MonolithController>();
		// The Image and Button on this object form the full-screen overlay. The button stays
		// disabled until SetUpGift turns it on.
		this.lifeLostOverlay = this.gameObject.GetComponent<Image>();
		this._closeOverlayBtn = this.gameObject.GetComponent<Button>();
		this._closeOverlayBtn.enabled = false;
	
	}

	// Use this for initialization
	void Start () {
		// The first element of the stored array is used as the infinite-lives duration in minutes.
		this.waitInfinite = PlayerPrefsX.GetIntArray("waitInfinite")[0];
		_infiniteImage = GameObject.Find ("infiniteImage");
		_fillHeader = GameObject.Find("FillHeader");
		_infiniteImage.SetActive(false);
		_lc = GameObject.Find("LivesController").GetComponent<LivesController>();
		googleAnalytics = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
		_rotator = GameObject.Find("camPivot").GetComponent<Rotator>();
		_rotator.enabled = false;
		GameObject gui_contr = GameObject.Find("GUI_CONTROLLER");
		if(gui_contr != null){
			this._gcontroll = gui_contr.GetComponent<GuiControll>();
			// Level scenes sit two build indices after the first scenes, so build index 5 maps to
			// completed-levels slot 3.
			this._gcontroll.lastCompleted = Application.loadedLevel-2;
		}
		
		// Original back and forward button positions. The win layout moves the restart button into
		// the back button's slot.
		this.leftPos = back_btn.transform.localPosition;
		this.rightPos = fw_btn.transform.localPosition;
		
		// Copies localized store prices into the freeze and rewind buy labels; keys that match no
		// case are ignored.
		foreach (KeyValuePair<string, string> kvp in _gcontroll.assets) {
			switch(kvp.Key){
			case "com.zalrofen.plockit.rewind4":
				buyRewind4_txt.text = kvp.Value;
				break;
			case "com.zalrofen.plockit.rewind12":
				buyRewind12_txt.text = kvp.Value;
				break;
			case "com.zalrofen.plockit.rewind50":
				buyRewind50_txt.text = kvp.Value;
				break;
			case "com.zalrofen.plockit.freeze5":
				buyFreeze5_txt.text = kvp.Value;
				break;
			case "com.zalrofen.plockit.freeze15":
				buyFreeze15_txt.text = kvp.Value;
				break;
			case "com.zalrofen.plockit.freeze50":
				buyFreeze50_txt.text = kvp.Value;
				break;
			default:
				break;
			}
		}


}
	
/// <summary>
/// Logs an analytics screen and starts a video ad. Its outcome arrives in AdCallbackhandler, which
/// uses _cState to pick the reward.
/// </summary>
public void ShowVideoAdd(){
	googleAnalytics.LogScreen("User started watching video for additional life in main store");
		ShowOptions options = new ShowOptions();
		options.resultCallback = AdCallbackhandler;
		Advertisement.Show (string.Empty, options);

    }

	/// <summary>
	/// Pops each child in from zero scale, with each start 0.1 s after the previous one, so the
	/// third child begins at 0.2 s. Running tweens are stopped and the scale is reset to one first,
	/// because ScaleFrom animates back to the current scale; a child left at zero would otherwise
	/// stay invisible.
	/// </summary>
	void AnimateButtonsInContainer(Transform container){
		float delay = 0;
		foreach (Transform child in container) {
			iTween.Stop(child.gameObject);
			child.transform.localScale = Vector3.one;
			GameObject childObj = child.gameObject; 
			iTween.ScaleFrom(childObj, iTween.Hash("scale", Vector3.zero, "time", 0.1f, "delay", delay));
			delay += 0.1f;
		}
		
	}

	/// <summary>
	/// Resets the panels shared by all layouts, then builds the layout named by state. The freeze
	/// and rewind availability checks run last, after the layout change.
	/// </summary>
	public void SetUpState(string state = "win", int currentLevel = 1 , int totalMovesCount = 0, int starCount = 0, bool hide = false) {
		videoAds_btn.SetActive (false);
		videoAds_btn.transform.localScale = Vector3.one;
		emptyStars.SetActive (false);
		buyFreeze.SetActive (false);
		buyRewind.SetActive (false);
		first_freeze.SetActive (false);
		first_rewind.SetActive (false);
		
		additionalLivesBall.SetActive (false);
		this._instructionsField.enabled = false;
		specialIns = false; 
		Vector3 newPos = totalMoves.GetComponent<RectTransform> ().localPosition;
		newPos.y = -50;
		totalMoves.GetComponent<RectTransform> ().localPosition = newPos;
		monoController.CheckFreezePossible ();
		// Marks instruction levels. For example, level 11 sets specialIns and level 12 leaves it
		// false.
		foreach(int i in instructionsLevels){
			if(currentLevel == i){
				specialIns = true;
				this._instructionsField.enabled = true;
				break;
			} 
		}
			
		_cState = state;
		
		// Camera rotation is off while the popup is up; DissableOverlay turns it back on.
		if(_rotator){
			_rotator.enabled = false;
		}
		this.lifeLostOverlay.enabled = false;
		this.currentLevel_txt.text = currentLevel.ToString();
		this.wait_bg.SetActive(false);
		// The instructions object is hidden here and shown again only in the levelStart branch
		// when specialIns is true.
		_instructionsField.gameObject.SetActive(false);
		if(state == "win")
		{
			emptyStars.SetActive(true);
			this.bg.SetActive(true);
			this.header_text.gameObject.SetActive(true);
			this.totalMoves.SetActive(false);
			this.totalMoves_text.gameObject.SetActive(false);
			this.back_btn.SetActive(false);
			this.fw_btn.SetActive(true);
			this.restart_btn.SetActive(true);
			this.restart_btn.transform.localPosition = this.leftPos;
			this.header_text.text = "COMPLETE";
			this.lives.SetActive(false);
			this.circles.SetActive(false);
			this.close_btn.SetActive(false);
			this.startGame_btn.SetActive(false);
	
		// completed_levels holds one best star count per level slot.
		int completedLevelsCount = PlayerPrefsX.GetIntArray("completed_levels").Length;
		int currentCompletedLevel = Application.loadedLevel -2;
		this._gcontroll.lastCompleted = currentCompletedLevel;
		print(completedLevelsCount + " completed levels "+ currentCompletedLevel + " loaded level");
			// An array no longer than the slot means a first completion, so the count is appended.
			// With three stored entries, completing slot 3 appends at index 3; replaying slot 1
			// with 2 stars over a stored 3 changes nothing.
			if(completedLevelsCount <= currentCompletedLevel){
				List<int> completedlevelsList = new List<int>();
				completedlevelsList.AddRange(PlayerPrefsX.GetIntArray("completed_levels"));
				completedlevelsList.Add(starCount);
				PlayerPrefsX.SetIntArray("completed_levels", completedlevelsList.ToArray());
			} else if(starCount > PlayerPrefsX.GetIntArray("completed_levels")[currentCompletedLevel]) {
				List<int> completedlevelsList = new List<int>();
				completedlevelsList.AddRange(PlayerPrefsX.GetIntArray("completed_levels"));
				completedlevelsList[currentCompletedLevel] = starCount;
				PlayerPrefsX.SetIntArray("completed_levels", completedlevelsList.ToArray());
			}
			
			// Each star scales in with an extra 0.2 s of delay. Three stars start at 0.4, 0.6 and
			// 0.8 s.
			for(int i = 0; i < starCount; i++){
				stars[i].SetActive(true);
				stars[i].transform.localScale = Vector3.zero;
				iTween.ScaleTo(stars[i], iTween.Hash("scale", Vector3.one, "time", 1f, "delay", 0.4f + (0.2f * i), "EaseType", "EaseOutElastic"));
			}
	
		} else if(state == "loose")
		{
			this._sc.PlayLooseSound(this.gameObject);
			this.bg.SetActive(true);
			this.close_btn.SetActive(false);
			this.header_text.gameObject.SetActive(true);
			this.totalMoves.SetActive(false);
			this.totalMoves_text.gameObject.SetActive(false);
			this.back_btn.SetActive(true);
			this.fw_btn.SetActive(false);
			this.startGame_btn.SetActive(false);
			this.googleAnalytics.LogScreen("Level " +currentLevel+" ended: User lost");
			this.bg.GetComponent<RectTransform>().transform.localPosition = new Vector3(0,0,0);
			// The forward button is hidden here, so restart takes its position.
			this.restart_btn.transform.localPosition = fw_btn.transform.localPosition;

			this.header_text.text = "Life lost";
			this.lives.SetActive(true);
			this.circles.SetActive(true);
			this.restart_btn.SetActive(true);

			Vector2 ffillHeaderPos = fillHeader.transform.localPosition;
			
			// Lives above five appear as an extra ball showing lives minus five, so 7 lives show
			// "2" and the number is hidden at exactly 6. DecreaseText re-reads the count one
			// second later, and the lives header shifts to x -16 to make room.
			if(_lc.lives > 5){
				videoAds_btn.SetActive(false);
				additionalLivesBall.SetActive(true);
				Invoke("DecreaseText", 1);
				_add_text.text = (_lc.lives - 5).ToString();
				if(_lc.lives - 5 == 1){
					_add_text.enabled = false;
				}
				ffillHeaderPos.x = -16;
			}else {
				ffillHeaderPos.x = 15;
				videoAds_btn.SetActive(false);
				videoAdsText.text = "Get a free life";
				// The free-life video button appears after 0.6 s through SetBtnAnim, and the
				// background is raised to y 100.
				Invoke("SetBtnAnim",0.6f);
				this.bg.GetComponent<RectTransform>().transform.localPosition = new Vector3(0,100,0); 
			}
			fillHeader.transform.localPosition = ffillHeaderPos;


			this.waitInfinite = PlayerPrefsX.GetIntArray("waitInfinite")[0];
			// The infinite-lives start time is stored as a string. If 20 minutes have passed and
			// waitInfinite is 30, the infinite icon replaces the lives header and the extra ball.
			if(PlayerPrefsX.GetStringArray ("timestampinfinite").Length > 0){
				System.DateTime infiniteStartTimestamp = System.DateTime.Parse(PlayerPrefsX.GetStringArray ("timestampinfinite")[0].ToString());
				System.TimeSpan infiniteTimepassed = System.DateTime.Now - infiniteStartTimestamp;
				if(infiniteTimepassed.TotalMinutes <= waitInfinite){
					_infiniteImage.SetActive(true);
					additionalLivesBall.SetActive(false);
					_fillHeader.SetActive(false);
				}
			}

			// Restart is made non-interactable when only one life remains.
			if(this._lc.lives == 1){
				restart_btn.GetComponent<Button>().interactable = false;
			}
			foreach (GameObject star in stars) {
				star.SetActive(false);
			}
	
		} else if (state == "nomoremoves")
		{
			SetUpNoMoves();
			_sc.PlayAttentionSound(this.gameObject);
	
		} else if (state == "levelStart")
		{
			_sc.PlayPopupSound(this.gameObject);
			
			foreach (GameObject star in stars) {
				star.SetActive(false);
			}

			this.lives.SetActive(false);
			this.circles.SetActive(false);
			this.header_text.gameObject.SetActive(false);
			this.restart_btn.SetActive(false);
			this.startGame_btn.SetActive(true);
			this.close_btn.SetActive(true);
			videoAds_btn.SetActive(false);
			// A free-powerup video is offered only while freeze plus rewind is below 10: 4 + 5
			// qualifies, 5 + 5 does not.
			int powerupsSum = monoController.freezeMoves + monoController.rewindMoves;
			if(powerupsSum < 10){
				videoAdsText.text = "Get a free powerup";
				Invoke("SetBtnAnim",0.6f);
			}

			if(!this.specialIns){
				this.totalMoves.SetActive(true);
				this.totalMoves_text.text = totalMovesCount.ToString();
			} else {
				this.totalMoves.SetActive(false);
				this.totalMoves_text.gameObject.SetActive(false);
				this._instructionsField.gameObject.SetActive(true);	
			}
		}
		monoController.CheckFreezePossible ();
		monoController.CheckRewindPossible ();

		}

	/// <summary>
	/// Runs one second after the loose layout. It refreshes and pops the extra-lives count; once
	/// lives are exactly five, it hides the ball and returns the header to x 15.
	/// </summary>
	private void DecreaseText(){
		_add_text.text = (_lc.lives - 5).ToString();
		iTween.ScaleFrom(additionalLivesBall, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "EaseType" , "EaseOutQuad"));
		if(_lc.lives == 5){
			Vector2 fillHeaderPos = fillHeader.transform.localPosition;
			_add_text.enabled = false;
			additionalLivesBall.SetActive(false);
			fillHeaderPos.x = 15;
			fillHeader.transform.localPosition = fillHeaderPos;
		}
		
	}
	
	/// <summary>
	/// Restores normal time scale before loading build index 1, so the loaded scene does not run at
	/// whatever scale was left.
	/// </summary>
	public void CloseGft(){
		Time.timeScale = 1;
		Application.LoadLevel(1);
		
	}


	
	/// <summary>
	/// Shows the video button with a one-second bounce from zero scale; SetUpState invokes it after
	/// 0.6 s.
	/// </summary>
	public	void SetBtnAnim(){

		videoAds_btn.SetActive(true);
		iTween.ScaleFrom(videoAds_btn, iTween.Hash("scale", Vector3.zero, "time", 1f, "EaseType" , "EaseOutBounce"));

	}

	
	/// <summary>
	/// Shows the overlay with a gift panel and enables its close button. FREEZE, REWIND, INSTANT
	/// and LIVES each show an icon and write num to its counter. IMGUR swaps the background sprite
	/// and hides the title without an icon; any other type shows just the title and the default
	/// background.
	/// </summary>
	public void SetUpGift(string gifttype, int num = 0){
		this.gameObject.SetActive(true);
		this.lifeLostOverlay.enabled = true;
		bg.SetActive(false);
		gift.SetActive(true);
		giftTitle.SetActive(true);
		gift_bg.sprite = def_gift_bg;
		_freeze_gift.SetActive(false);
		_rewind_gift.SetActive(false);
		_instant_gift.SetActive(false);
		_lives_gift.SetActive(false);
		_closeOverlayBtn.enabled = true;
		Text giftTypeCounter = null;
		GameObject giftObject = null;
		
		switch(gifttype){
		case "FREEZE":
			giftTypeCounter = freezeCounterText;
			giftObject = _freeze_gift;
			break;
		case "REWIND":
			giftTypeCounter = rewindCounterText;
			giftObject = _rewind_gift;
			break;
		case "INSTANT":
			giftTypeCounter = infiniteCounterText;
			giftObject = _instant_gift;
			break;
		case "LIVES":
			giftTypeCounter = livesCounterText;
			giftObject = _lives_gift;
			break;
		case "IMGUR":
			giftTitle.SetActive(false);
			gift_bg.sprite = imgur;
			break;
		default:break;
			
		}
		if(giftObject != null){

			giftObject.SetActive(true);
			GameObject tempGiftObj = giftObject.transform.GetChild(0).gameObject;
			// The icon grows from 0.2 scale over 0.5 s while being punched 720 degrees about z.
			iTween.ScaleFrom(tempGiftObj, iTween.Hash("scale", Vector3.one*0.2f, "time", 0.5f, "EaseType", "EaseOutBounce"));
			iTween.PunchRotation(tempGiftObj, iTween.Hash("z", 720, "time", 1, "EaseType", "EaseOutBounce"));
	
			giftTypeCounter.text = num.ToString();
		}
		
}

	public void CloseBuyPowerup(){
		monoController.GameOn = true;
		this.DissableOverlay();
	}

	/// <summary>
	/// Clears the monolith controller's drag state and target before triggering Rewind.
	/// </summary>
	public void CloseFirstRewind(){
		monoController.GameOn = true;
		this.DissableOverlay();
		monoController.dragging = false;
		monoController.target = null;
		monoController.Rewind();
	}

	public void CloseFirstFreeze(){
		monoController.GameOn = true;
		this.DissableOverlay();
		monoController.Freeze();
	}

	/// <summary>
	/// Shows the first-use notice for a powerup. It uses the same panel reset as BuyPowerup but
	/// leaves _cState unchanged.
	/// </summary>
	public void FirstPowerup(string gifttype){
		this.buyRewind.SetActive(false);
		this.buyFreeze.SetActive(false);
	_rotator._rotateImage.color = _rotator.rotateOffColor;
	_rotator.enabled = false;
	this.gift.SetActive(false);
	this.gameObject.SetActive(true);
	this.lifeLostOverlay.enabled = true;
	bg.SetActive(false);
	this._freeze_gift.SetActive(false);
	this._rewind_gift.SetActive(false);
	this._instant_gift.SetActive(false);
	this._lives_gift.SetActive(false);
	this.first_rewind.SetActive(false);
	this.first_freeze.SetActive(false);
	_rotator.dragging = false;
	this._sc.PlayAttentionSound(this.gameObject);
		switch(gifttype){
		case "FREEZE":
			this.first_freeze.SetActive(true);	
			break;
		case "REWIND":
			this.first_rewind.SetActive(true);
			break;
		default:break;
			
		}
		
	}

	/// <summary>
	/// Sets _cState so a finished video grants the powerup. Only the video button is shown, because
	/// the purchase button container is hidden.
	/// </summary>
	public void BuyPowerup(string powerup = "FREEZE"){
		_cState = "buyPowerup";
		this._sc.PlayAttentionSound(this.gameObject);
		_rotator._rotateImage.color = _rotator.rotateOffColor;
		_rotator.enabled = false;
		this.gift.SetActive(false);
		this.gameObject.SetActive(true);
		this.lifeLostOverlay.enabled = true;
		bg.SetActive(false);
		this._freeze_gift.SetActive(false);
		this._rewind_gift.SetActive(false);
		this._instant_gift.SetActive(false);
		this._lives_gift.SetActive(false);
		this.first_rewind.SetActive(false);
		this.first_freeze.SetActive(false);
		_rotator.dragging = false;
		this.buyFreeze.SetActive(false);
		this.buyRewind.SetActive(false);
		int powerupsSum = monoController.freezeMoves + monoController.rewindMoves;
		switch(powerup){
		case "FREEZE":
			this.buyFreeze.SetActive(true);	
			
			videoAdsFreeze_btn.transform.localScale = Vector3.one;
			buyFreezeButtonsContainer.gameObject.SetActive(false);
			videoAdsFreeze_btn.SetActive(true);
			iTween.ScaleFrom(videoAdsFreeze_btn, iTween.Hash("scale", Vector3.zero, "time", 1f, "EaseType" , "EaseOutBounce"));
			return;
			
		case "REWIND":
			this.buyRewind.SetActive(true);
			buyRewindButtonsContainer.gameObject.SetActive(false);
			videoAdsRewind_btn.SetActive(true);
			videoAdsRewind_btn.transform.localScale = Vector3.one;
			iTween.ScaleFrom(videoAdsRewind_btn, iTween.Hash("scale", Vector3.zero, "time", 1f, "EaseType" , "EaseOutBounce"));
			break;
		default:break;
			
		}
		
	}
	/// <summary>
	/// A zero-time tween whose OnComplete calls DissableMoves on this object. That restores scales
	/// and ends the level through LooseGame(0).
	/// </summary>
	public void CloseMovesPopup(){
		Debug.LogWarning("CLOSE MOVES POWERUP");
		iTween.ScaleTo(this.buyMoves,iTween.Hash("scale", Vector3.zero, "time", 0, "EaseType" , "EaseOutQuad","OnComplete", "DissableMoves", "OnCompleteTarget", this.gameObject));
	}
	
	private void DissableMoves(){
		this.buyMoves.SetActive(false);
		this.bg.transform.localScale = Vector3.one;
		this.buyMoves.transform.localScale = Vector3.one;
		monoController.LooseGame(0);
		monoController.CheckFreezePossible ();
	}

	/// <summary>
	/// Each purchase request passes this controller and the count to the GUI controller.
	/// </summary>
	public void movesBought(int num = 3){
		_gcontroll.BuyMoves(this,num);
	}
	
	public void FreezeBought(int num = 5){
	
		_gcontroll.BuyIngameFreeze(this,num);

	}

		public void RewindBought(int num = 4){
		
		_gcontroll.BuyIngameRewind(this,num);
		
	}
	
	/// <summary>
	/// Credits freezes, refreshes availability and then closes the purchase panel.
	/// </summary>
	public void FreezeComplete(int num = 3){
		monoController.GiveFreeze(num);
		monoController.CheckFreezePossible();
		this.CloseBuyPowerup();
	}
	
	public void RewindComplete(int num = 3){
		monoController.GiveRewind(num);
		monoController.CheckRewindPossible();
		this.CloseBuyPowerup();
	}
	
	/// <summary>
	/// Adds moves and closes the buy panel and overlay; a finished video in the out-of-moves state
	/// calls it with 3.
	/// </summary>
	public void MovesComplete(int num = 3){
		monoController.AdditionalMoves(num);
		this.buyMoves.SetActive(false);
			monoController.CheckFreezePossible ();
			monoController.CheckRewindPossible ();
			this.DissableOverlay();
	}
	
	/// <summary>
	/// Resets buyMoves and bg to unit scale in case a tween left them shrunk, hides the popup
	/// object and turns camera rotation back on.
	/// </summary>
	private void DissableOverlay(){
			_rotator.enabled = true;
		this.buyMoves.SetActive(false);
		this.buyMoves.transform.localScale = Vector3.one;
		this.bg.transform.localScale = Vector3.one;
		this.gameObject.SetActive(false);
		this.lifeLostOverlay.enabled = false;
		monoController.CheckFreezePossible ();
	}
	
	/// <summary>
	/// OnComplete target of the video-moves tween in SetUpNoMoves; it re-enables the close buttons
	/// once the animation ends.
	/// </summary>
	private void EnableBtn(){
		this.closeItButton.enabled = true;
		this.closeItButton.interactable = true;
		this._closeOverlayBtn.enabled = true;
	}
	
	/// <summary>
	/// Prices are refreshed on every call, but the layout is built only when the overlay is not
	/// already showing. The close button stays disabled until the video button finishes scaling in,
	/// after 0.2 s delay plus 0.4 s.
	/// </summary>
	private void SetUpNoMoves(){
		
		foreach (KeyValuePair<string, string> kvp in _gcontroll.assets) {
			if(kvp.Key == "com.zalrofen.plockit.moves3"){
				additionalMovesText3.text = kvp.Value;
			}
			if(kvp.Key == "com.zalrofen.plockit.moves5"){
				additionalMovesText5.text = kvp.Value;
			}
		}
		if(!this.lifeLostOverlay.enabled){
			this.lifeLostOverlay.enabled = true;
			this.closeItButton.interactable = false;
			this.bg.SetActive(false);
			this.buyMoves.SetActive(true);
			foreach (GameObject star in stars) {
				star.SetActive(false);
			}
			
			this.lives.SetActive(false);
			this.circles.SetActive(false);
			this.header_text.gameObject.SetActive(false);
			this.restart_btn.SetActive(false);
			this.startGame_btn.SetActive(false);
			this.close_btn.SetActive(false);
			this.totalMoves.SetActive(false);
			
			this.buy3Moves_btn.transform.localScale = Vector3.zero;
			this.buy5Moves_btn.transform.localScale = Vector3.zero;
			this.closeItButton.enabled = false;
			videoAds_btn.SetActive(true);
			videoAdsMoves_btn.transform.localScale = Vector3.zero;
			iTween.ScaleTo(this.videoAdsMoves_btn,iTween.Hash("scale", Vector3.one,  "delay", 0.2, "time", 0.4f,"OnComplete", "EnableBtn", "OnCompleteTarget", this.gameObject));
		}
	}
	
	private void EnableText(){
		this.closeItButton.enabled = true;
		this.additionalMovesText3.enabled = true;
		this.additionalMovesText5.enabled = true;
	}
	
	
	
	/// <summary>
	/// Rewards come only for Finished; Skipped and Failed just log.
	/// </summary>
	private void AdCallbackhandler(ShowResult result){
		
		switch(result)
		{		
		case ShowResult.Finished:
			if(_cState == "nomoremoves")
			{
				MovesComplete (3);
			}
			else
				if (_cState == "loose") {
					monoController.GetLifeBack ();
				} else if(_cState == "levelStart" )
				{
				videoAds_btn.SetActive(false);
				if(monoController.freezeMoves > monoController.rewindMoves){
					monoController.GiveRewind(1);
				} else {
					monoController.GiveFreeze(1);
				}
			}
			else if (_cState == "buyPowerup")
            {
				// One unit is credited only when that stock is zero and its purchase panel is
				// open.
				if(monoController.freezeMoves == 0 && buyFreeze.activeInHierarchy){
                    monoController.GiveFreeze(1);
                }
                if(monoController.rewindMoves == 0 && buyRewind.activeInHierarchy){
                    monoController.GiveRewind(1);
                }
				this.CloseBuyPowerup();
            }
			break;
				
		case ShowResult.Skipped:
			Debug.Log("Ad skipped. Son, I am dissapointed in you");
			break;
		case ShowResult.Failed:
			Debug.Log("I swear this has never happened to me before");
			break;
		}
	}

	}

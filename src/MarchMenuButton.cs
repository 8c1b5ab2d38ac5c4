/*
 * Drives one level button in the level menu. Awake caches button sizes, child references, the menu
 * controller and saved progress from PlayerPrefsX. SetUpBlock reads those caches to place the ball
 * and stars and to choose the click handler for one level. SetMovable and SetUpGift then decorate
 * the button from fields that SetUpBlock sets. Clicks go to LoadLevel or UnlockNextTen, which
 * check the saved waiting flag and either load a scene asynchronously or open the wait overlay.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class MarchMenuButton : MonoBehaviour {

    public WaitForLifeAnimator wfla;

	private int max_slots = 4;

	public GameObject movableBlock; 

	public Image giftBgImage; 

	public UnityEngine.GameObject ballFill;

	public UnityEngine.UI.Text _titleColor;

    private Text _title;

	public Image giftimage; 

	public UnityEngine.GameObject[] stars;

    private int slotTaken;

    private int currentIndex;

    private bool gifted;

    private GameObject ball_btn;

	private bool moveBlock = true;

    private float btnWidth;
    private float btnHeight;

	private MainMenuController _mcc;

	private int layoutGift;

    public UnityEngine.GameObject ball_animation;

	private float adjustMovableX = 2f;

	private float monoWidth;

	private Color32 giftBackgroundColor;

	private int movableDirection;

	private bool _is_locked;

	private bool _isActive;

	private int _limit;

	private bool _completed;

	private int limit;

	private int completed;

	private bool animate;

	private SoundControll _sc;

    void Awake () 
	{
        _sc = GameObject.Find("MusicController").GetComponent<SoundControll>();
        // The unlocked level count and the number of completed levels are read once here.
        // UnlockNextTen and SetMovable compare against these cached values.
        limit = PlayerPrefsX.GetIntArray("UNLOCKED")[0];
        completed = PlayerPrefsX.GetIntArray("completed_levels").Length;
        giftBackgroundColor = (Color32)Color.red;
        giftBgImage.gameObject.SetActive(false);
        giftimage.enabled = false;
        btnWidth = GetComponent<RectTransform>().sizeDelta.x;
        btnHeight = GetComponent<RectTransform>().sizeDelta.y;
        monoWidth = movableBlock.GetComponent<RectTransform>().sizeDelta.x;
        ball_btn = this.transform.GetChild(0).gameObject;
        ball_btn.SetActive(false);
		_title = (this.transform.GetChild(0).GetChild(2) as Transform).GetComponent<Text>();
		_mcc = GameObject.Find("Canvas").GetComponent<MainMenuController>();
	}

	public void SetUpBlock(int currentLevel = 1, int starVisible = 0, bool locked = true, bool active = true, int layout = 0, int titleInt = 1, bool completed = true, int direction = 0, bool movable = false) 
	{

		wfla = _mcc.wfla;

		_completed = completed;

		currentIndex = currentLevel;

		_isActive = active;
		layoutGift = layout;
		_is_locked = locked;

		int _view_levels = PlayerPrefsX.GetIntArray("UNLOCKED")[0];

		_limit = _view_levels;

		foreach (GameObject star in stars) {
			star.SetActive(false);
		}

		if (!locked) {

			// Centers the ball in slot layout of max_slots, measured from the button's center.
			// With btnWidth 400 and layout 1, this gives 100 - 200 + 50 = -50.
			float xPos = btnWidth / max_slots * layout - (btnWidth / 2 ) + btnWidth / (max_slots * 2);
			float yPos = btnHeight / 2;

			ball_btn.GetComponent<RectTransform>().localPosition = new Vector3(xPos, -yPos, 0);
			ball_animation.GetComponent<RectTransform>().localPosition = new Vector3(xPos, 0, 0);

			_title.text = (currentLevel + 1).ToString();

			// The lambda captures currentLevel, so the click loads that level whatever fields
			// change later.
			GetComponent<Button>().onClick.AddListener(() => LoadLevel(currentLevel));
			ball_btn.SetActive (true);

				

			if (!completed) {
				int tried = PlayerPrefsX.GetIntArray ("tried") [0];


				// Because && binds before ||, this is true when the level is below the unlocked
				// count and is either past the last tried level or level 0. That level is saved as
				// tried and plays the falling ball.
				if (currentLevel < _view_levels && tried < currentLevel || currentLevel < _view_levels && currentLevel == 0) {

					PlayerPrefsX.SetIntArray ("tried", new int[]{ currentLevel });
					_sc.PlayBallFallSound (this.gameObject);

					ball_animation.SetActive (true);
					moveBlock = false;


					// animate makes a later SetMovable tween the movable block. Only level 0 with
					// tried also 0 leaves it false here.
					if (tried != currentLevel) {
						animate = true;
					}
					var anim = ball_animation.GetComponent<Animator> ();

					ballFill.SetActive (false);
					_titleColor.color = Color.white;
					Vector3 tempPosition = ball_animation.transform.localPosition;



					// Direction 0 shifts the ball half a slot right and mirrors it, and 2 shifts
					// it half a slot left; both use the right trigger. Direction 1 plays direct in
					// place, and other values set no trigger.
					switch (direction) {
					case 0:
						tempPosition.x += (btnWidth / max_slots) / 2;
						ball_animation.transform.localPosition = tempPosition;

						Vector3 tempScale = ball_animation.transform.localScale;
						ball_animation.transform.localScale = new Vector3 (tempScale.x * -1, tempScale.y, tempScale.z);
						ball_animation.GetComponent<Animator> ().SetTrigger ("right");
						break;
					case 1:
						ball_animation.GetComponent<Animator> ().SetTrigger ("direct");
						break;
					case 2:
						tempPosition.x -= (btnWidth / max_slots) / 2;
						ball_animation.transform.localPosition = tempPosition;
						ball_animation.GetComponent<Animator> ().SetTrigger ("right");
						break;
					}



				} else {
					if (active) {
						if (movable) {
							movableBlock.SetActive (true);
						}
						ballFill.SetActive (false);
						_title.color = Color.white;
					}

					// The block whose index equals the unlocked count becomes the purchase entry:
					// its ball is hidden and its click is rewired from LoadLevel to UnlockNextTen.
					if (currentLevel == 10 && locked || currentLevel == 20 && locked || currentLevel == 30 && locked || currentLevel == 40 && locked || currentLevel == 40 && locked || currentLevel == _view_levels) {
						Debug.LogWarning("HELLO LOCKED");
						ball_animation.SetActive (false);
						ball_btn.SetActive (false);
						GetComponent<Button>().onClick.RemoveAllListeners();
						GetComponent<Button>().onClick.AddListener(() => UnlockNextTen());
					}



				}
			} else {
				// Completed levels show the first starVisible stars; a starVisible above
				// stars.Length throws.
				for (int index = 0; index < starVisible; index++) {
					stars[index].SetActive(true);
				}
			} 
			
		}else{
			ball_btn.SetActive (false);
			GetComponent<Button>().onClick.AddListener (() => UnlockNextTen());
		}

	}

	public void SetUpStarColor(Color32 color) {
		foreach (GameObject star in stars) {
			star.transform.localScale = Vector3.one * 0.8f;
			star.GetComponent<Image>().color = color;
		}

		movableBlock.GetComponent<Image>().color = color;
	}

	void TestLocked()
	{
		Debug.LogWarning("LEVEL IS LOCKED");
	}
		

	//Function that actually loads a round based on the block touch
	//also it calls so the game saves playdata on the current block before unload
	private void LoadLevel(int loadLevel)
	{

        // Play goes ahead when no wait is pending or the window checked by CheckInfinite is still
        // open; otherwise the wait overlay opens.
        if (!PlayerPrefsX.GetBool("waiting") || CheckInfinite())
		{
			if(!ballFill.activeInHierarchy)
			{
				_titleColor.color = Color.black;
				ballFill.SetActive(true);
			}else{
				_titleColor.color = Color.white;
				ballFill.SetActive(false);
			}

			PlayerPrefsX.SetBool("gifted",gifted);

            // Scene indices are offset by two, so level 0 loads build scene 2. The count check
            // skips loading when the build lacks that scene.
            int level =  2 + loadLevel;

            if(Application.levelCount > level)
            {
                StartCoroutine(Payload(level));
            }else{
                print("they arent enough levels in build");
            }
        }
        else
        {
            wfla = _mcc.wfla;
            wfla.OpenOverlay();
        }
	}

    /// <summary>
    /// Returns true only while a saved timestamp exists and no more than waitInfinite[0] minutes
    /// have passed since it; for example, 30 allowed and 20 elapsed gives true. Once the window has
    /// expired, the timestamp array is emptied, so later calls return false at once.
    /// </summary>
    private bool CheckInfinite()
    {
        bool isOpen = false;

        if (PlayerPrefsX.GetStringArray("timestampinfinite").Length > 0)
        {
            DateTime oldDate = DateTime.Parse(PlayerPrefsX.GetStringArray("timestampinfinite")[0]);
            TimeSpan difference = DateTime.Now - oldDate;

            int waitTime = PlayerPrefsX.GetIntArray("waitInfinite")[0];



            if (difference.TotalMinutes <= waitTime)
            {
                isOpen = true;
                return isOpen;
            }
            else
            {
                PlayerPrefsX.SetStringArray("timestampinfinite", new string[] { });
                isOpen = false;
                return isOpen;
            }
        }
        else
        {
            isOpen = false;
            return isOpen;
        }
    }

    /// <summary>
    /// Tweens the movable block one slot width (btnWidth / max_slots) in movableDirection over 0.4
    /// seconds, starting from its current local position.
    /// </summary>
    public void AnimateMovable(int layoutPosition = 0)
    {
        _sc.PlayMovableMenuSound(movableBlock);
		Vector3 movePosition = movableBlock.transform.localPosition;
		movePosition.x -= (- (btnWidth / max_slots) * movableDirection);

        iTween.MoveTo(movableBlock,iTween.Hash("x", movePosition.x, "time", 0.4f,  "isLocal",true ,"EaseType", "EaseOutQuad"));
    }

	/// <summary>
	/// Places the coloured movable block for slot pos. Cases 0 to 2 mirror it and set it to move
	/// right, cases 3 to 5 keep its scale and move left, and any other pos hides it.
	/// </summary>
	public void SetMovable(Color32 bgColor, int pos, int _currentIndex = 0, bool active = false)
	{
		int tried = PlayerPrefsX.GetIntArray("tried")[0];
		giftBackgroundColor = bgColor;
		movableBlock.GetComponent<Image>().color = giftBackgroundColor;
		movableBlock.SetActive(true);
		RectTransform rect = movableBlock.GetComponent<RectTransform>();

		Vector3 tempPosition = rect.localPosition;

        float xtemp   = ((btnWidth / max_slots)); 

        Vector3 tempScale = movableBlock.transform.localScale;

		switch (pos)
		{

		    case 0:
			    tempScale.x = -1;
			    rect.localScale = tempScale;
			    // Base x values sit at slot centers, from -1.5 to 1.5 times monoWidth, nudged by
			    // adjustMovableX.
			    tempPosition.x = -1.5f * monoWidth + adjustMovableX;
			    movableDirection = 1;
			    break;
		    case 1:
			    tempScale.x = -1;
			    rect.localScale = tempScale;
			    tempPosition.x = -0.5f * monoWidth + adjustMovableX;
			    movableDirection = 1;
			    break;
		    case 2:
			    tempScale.x = -1;
			    rect.localScale = tempScale;
			    tempPosition.x = 0.5f * monoWidth + adjustMovableX;
			    movableDirection = 1;
			    break;
		    case 3:
			    tempPosition.x = 1.5f * monoWidth + adjustMovableX;
			    movableDirection = -1;
			    break;
		    case 4:
			    tempPosition.x = 0.5f * monoWidth + adjustMovableX;
			    movableDirection = -1;
			    break;
		    case 5:
			    tempPosition.x = -0.5f * monoWidth + adjustMovableX;
			    movableDirection = -1;
			    break;
            default:
                movableBlock.SetActive(false); break;
		}

        // Shifts the block one slot toward movableDirection for completed levels or for an
        // unlocked level that did not play the ball: btnWidth 400 with direction -1 subtracts 100.
        if (_currentIndex < completed || (!_is_locked && _currentIndex <= completed && moveBlock))
			tempPosition.x -= (- (btnWidth / max_slots) * movableDirection);

		

		
		rect.localPosition = tempPosition;



		// The tween starts from the position just assigned, so the block moves one further slot.
		if (animate)
		{

			AnimateMovable();
		}


	}



	public void SetUpGift(Color32 bgColor)
	{
		Debug.LogWarning("GIFT FUNCTION CALLED");

        // The gift x is the left edge of slot layoutGift, measured from the button center:
        // btnWidth 400 and layout 2 give 200 - 200 = 0.
        float giftX = ((btnWidth / max_slots) * layoutGift);
        Vector2 posGift = giftimage.rectTransform.localPosition;
        posGift.x = giftX - (btnWidth / 2);

        giftimage.rectTransform.localPosition = posGift;

        giftBgImage.gameObject.SetActive(true);
        giftimage.enabled = true;
        giftBgImage.color = bgColor;
        gifted = true;
	}



	public void UnlockNextTen()
	{
        if (!PlayerPrefsX.GetBool("waiting"))
        {
            // limit comes from Awake. Below it, the loaded scene is completed + 2, using the same
            // offset as LoadLevel; otherwise the controller is asked to sell levels.
            if (currentIndex < limit)
            {

				_sc.StopMenuLoop();
                StartCoroutine(Payload(completed + 2));

            }
            else
            {
                Debug.LogWarning(_isActive + " " + (currentIndex > _limit) + " " + currentIndex + " " + _limit);
                _mcc.SetBuyLevels(currentIndex);
            }
		}else{
            wfla = _mcc.wfla;
			wfla.OpenOverlay();
		}
	}

    /// <summary>
    /// Stops the menu music before starting the asynchronous scene load.
    /// </summary>
    IEnumerator Payload(int level)
    {
		_sc.StopMenuLoop();
        AsyncOperation asyncOperation = Application.LoadLevelAsync(level);
        yield return asyncOperation;
    }
}

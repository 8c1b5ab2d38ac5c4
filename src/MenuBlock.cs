/*
 * Configures one block of the level grid from its level index and saved progress, choosing
 * sprites, stars, lock and unlock widgets and the ball animation. SetUpBlock is the entry point.
 * It records slotTaken, which SetUpGift reads to put the gift in one of the other image slots.
 * UnlockNextTen needs _mcc from Start, and clicks load a scene asynchronously at two past the
 * level index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MenuBlock : MonoBehaviour {

	public Sprite _giftImage;
	public Button goToLevel_btn;

	public GameObject unlockLevels_btn;
	public GameObject lockIcon;
	public GameObject ball_animation;
	public GameObject CurrLevelIndic_txt;
	public Color _completedColor;
	public Sprite _completedLevel;
	public Sprite _activeLevel;
	public GameObject[] stars;
	private MainMenuController _mcc;
	public int[] blockLayout;
	public GameObject[] _images;

	public GameObject overlay;

	public Sprite[] _imageSource;

	public Text _levelTitle;

	private int currentIndex;

	private Color startColor;
	private Color endColor;


	private int slotTaken;

	public int starsVisible;

	public Vector3[] positions;

	public bool gifted = false;

	public bool locked = true;

	private bool isActive;

    void Start()
    {
		_mcc = GameObject.Find("Canvas").GetComponent<MainMenuController>();
    }

	//This function is adding sprites to slos.
	//Load level so every block are loading this function on our initiliae function
	//this function are setting locked/completed states on levels.

	public void SetUpBlock(int currentLevel = 1, int starVisible = 0, bool locked = true, bool active = true, int layout = 0, int titleInt = 1, bool completed = true, int direction = 0) 
	{

		isActive = active;
		currentIndex = currentLevel;

		int _view_levels = PlayerPrefsX.GetIntArray("UNLOCKED")[0];

		// Every indicator is switched off first, so each state below only turns on what it needs.
		lockIcon.SetActive(false);
		unlockLevels_btn.SetActive(false);
		ball_animation.SetActive(false);
		CurrLevelIndic_txt.SetActive(false);
		// The level button is the title text's parent.
		Button btnI =_levelTitle.transform.parent.gameObject.GetComponent<Button>();

		foreach (GameObject star in stars) {
			star.SetActive(false);
		}

		if (completed) {

	
			_levelTitle.color = _completedColor;

			

				for (int starIndex = 0; starIndex < starVisible; starIndex++) {
					stars [starIndex].SetActive (true);

				}

		
			btnI.gameObject.GetComponent<Image>().sprite = _completedLevel;

			var blockColor = new SpriteState ();
            blockColor.highlightedSprite = _activeLevel;
            btnI.spriteState = blockColor;
			// Completed blocks show the completed sprite, use the active sprite as the highlight,
			// and mark the eventButton as switched.
			btnI.GetComponent<eventButton> ().switched = true;

		} else {
		
			int tried = PlayerPrefsX.GetIntArray ("tried") [0];

			// Because && binds before ||, a level below the unlocked count that is past the last
			// tried level, or level 0, becomes the current level. It is saved as tried and gets
			// the ball animation.
			if (currentLevel < _view_levels && tried < currentLevel || currentLevel < _view_levels && currentLevel == 0) {
				
				PlayerPrefsX.SetIntArray ("tried", new int[]{ currentLevel });

				btnI.GetComponent<eventButton> ().switched = false;
				btnI.gameObject.GetComponent<Image> ().sprite = _activeLevel;
				ball_animation.SetActive (true);
				Vector3 tempPosition = ball_animation.transform.localPosition;

				Vector3 tempScale = ball_animation.transform.localScale;

				switch (direction) {
				case -1:
					// Direction -1 or 1 moves the ball to x = -77 or 77; 1 also mirrors it, so
					// both sides use the same right trigger.
					tempPosition.x = (77) * direction;
					ball_animation.transform.localPosition = tempPosition;
					ball_animation.GetComponent<Animator> ().SetTrigger ("right");
					break;
				case 0:
					ball_animation.GetComponent<Animator> ().SetTrigger ("direct");
					break;
				case 1:
					tempPosition.x = (77) * direction;
					ball_animation.transform.localPosition = tempPosition;

					tempScale.x *= -1;
					ball_animation.transform.localScale = tempScale;

					ball_animation.GetComponent<Animator> ().SetTrigger ("right");
					break;
				}
			} else {
				
				GetComponent<Image> ().sprite = _imageSource [0];
				// For a level not yet reached, the lock icon shows on the decade blocks when
				// locked, or on the block at the unlocked count. The unlock button stays only for
				// locked blocks or that same block.
				if (currentLevel == 10 && locked || currentLevel == 20 && locked || currentLevel == 30 && locked || currentLevel == 40 && locked || currentLevel == _view_levels) 
				{
					GetComponent<Image> ().sprite = _imageSource [0];	
					lockIcon.SetActive (true);
				}
				unlockLevels_btn.SetActive (true);
				if (!locked) {
					unlockLevels_btn.SetActive (false);
					if (currentLevel == _view_levels) {
						unlockLevels_btn.SetActive (true);
					}

				
				}
			}

			if (currentLevel == tried) {
				btnI.GetComponent<eventButton> ().switched = false;
			}




		}

		GetComponent<Button> ().onClick.AddListener (() => LoadLevel (currentLevel));
		_levelTitle.text = titleInt.ToString ();
		



		// Reachable unlocked blocks take sprite _imageSource[layout] and move the button into an
		// image slot: layouts 2 and 8 go to slot 0, 3 and 7 to slot 1, and 4 and 6 to slot 2.
		// Other layouts keep the button and slotTaken as they were.
		if (!locked && currentLevel < _view_levels) {
			GetComponent<Image> ().sprite = _imageSource [layout];

			if (layout == 2 || layout == 8) {
				
				btnI.transform.SetParent (_images [0].transform);
				slotTaken = 0;
				btnI.GetComponent<RectTransform> ().localPosition = Vector3.zero;
			}
			if (layout == 3 || layout == 3 || layout == 7) {
				slotTaken = 1;
				btnI.transform.SetParent (_images [1].transform);
				btnI.GetComponent<RectTransform> ().localPosition = Vector3.zero;
				
			}
			if (layout == 4 || layout == 6) {

				slotTaken = 2;
				btnI.transform.SetParent (_images [2].transform);

				btnI.GetComponent<RectTransform> ().localPosition = Vector3.zero;

			}



		} else {

			// Locked or unreached blocks lose the button and stars. Beyond the unlocked count, the
			// decade blocks 10 to 50 show lock and unlock controls.
			GetComponent<Button>().enabled = false;

			foreach (GameObject star in stars) {
				star.SetActive(false);
			}
			
			btnI.gameObject.SetActive (false);

			if (currentLevel < _view_levels) {
				GetComponent<Image> ().sprite = _imageSource [layout];
			} else {

				if (currentLevel == 10 || currentLevel == 20 || currentLevel == 30 || currentLevel == 40 || currentLevel == 50) {
					lockIcon.SetActive(true);
					unlockLevels_btn.SetActive (true);


				}
				GetComponent<Button>().enabled = false;
				GetComponent<Image> ().sprite = _imageSource [0];
			}
		}

		// The block's own Image is hidden at the end, whatever sprite was set above.
		gameObject.gameObject.GetComponent<Image> ().enabled = false;
	}


	//When function is called it gets a slot to sprite the way slots are organized it lands in  1 OF 3 CUBES 

	public void SetUpGift()
	{
		// Range(0, 3) yields 0, 1 or 2. The loop redraws until the result differs from slotTaken,
		// which stays 0 if SetUpBlock never assigned a slot.
		int rand = UnityEngine.Random.Range(0, 3);

		while(rand == slotTaken) {
			rand = UnityEngine.Random.Range(0, 3);
		}

		//the function assignes it to the slot and loads the sprite and enables the image
		Image _giftImgComponent = _images[rand].GetComponent<Image>();
		_giftImgComponent.sprite = _giftImage;
		_giftImgComponent.enabled = true;

		gifted = true; 
	}
		
	public void UnlockNextTen()
	{
		Debug.LogWarning(isActive);

		_mcc.SetBuyLevels(currentIndex);
	}
		

	//Function that actually loads a round based on the block touch
	private void LoadLevel(int loadLevel)
	{


		// The scene index is the level plus two, so level 5 loads scene 7 when the build has more
		// than 7 scenes.
		int level =  2 + loadLevel;

		if (Application.levelCount > level) {
			StartCoroutine (Payload (level));
		} else {
			print ("they arent enough levels in build");

		}
		

	}

	IEnumerator Payload(int level)
	{

		AsyncOperation asyncOperation = Application.LoadLevelAsync(level);

		yield return asyncOperation;
	}
}

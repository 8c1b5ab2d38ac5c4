/*
 * Runs one level of a puzzle in which the player turns stacked rings (nivoji) about the y axis in
 * 90-degree steps so that a ball drops down through them. The level has a limited number of moves.
 * Awake and Start read persisted counters from PlayerPrefsX keys, wire the freeze and rewind
 * buttons, colour and place the rings, and then SetUpLevel either shuffles at once or opens the
 * level-start popup. During play, OnFingerDown picks the ring under the finger and parents the
 * ball to it, OnDrag turns the ring, and OnFingerUp or OnSwipe tweens it onto a step. When the
 * tween ends it calls Fin, which frees the ball, records a rewind step and spends a move or a
 * freeze charge. LateUpdate watches the ball's height and calls WinGame or LooseGame. Those
 * methods, and the gift and lives helpers, write lives, powerup counts and timestamps back to
 * PlayerPrefsX keys that the popup and lives controllers also read.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class MonolithController : MonoBehaviour {
	/// <summary>
	/// While true, OnFingerDown ignores touches and AddForceBall skips SetDynamicParents, which is
	/// what clears it.
	/// </summary>
	public bool movable_moving;
	public GameObject replaceMoovable;
	public List<RewinderElement> revinders;
		Texture2D freezeTexture;
		/// <summary>
		/// Stored freeze charges, loaded from the "freeze" key. While frozen, TakeMove spends one
		/// of these instead of a level move.
		/// </summary>
		public int freezeMoves=0;
		public int rewindMoves=0;
		Color32 powerupActiveColor;
		Color32 powerupUnactiveColor;
	public List<GameObject> dynamicBlocks;
	public bool shouldReload;
		/// <summary>
		/// Move budget for the level. TakeMove lowers it only when not frozen, and Start copies the
		/// starting value into movesinit. At zero, with the ball resting above 0.5, LateUpdate
		/// calls LooseGame(1).
		/// </summary>
		public int movesLeft=20;
		float fullTimeWaitInMinutes=20;
		public GameObject target;
		/// <summary>
		/// WinGame gives 1 star when movesLeft equals this value and 0 stars below it. With the
		/// defaults 1/3/4: 1 move left gives 1 star, 2 or 3 give 2 stars, 0 gives 0 stars and 4 or
		/// more give 3 stars.
		/// </summary>
		public int oneStarTresshold = 1; 
		public int twoStarTresshold = 3; 
		public int threeStarTresshold = 4; 
		float swipeDeltaMin= 5.0f;
		float swipeDeltaMax= 500.0f;

		Rotator _rc;
		/// <summary>
		/// Shared gate for touch input and powerups. It is cleared whenever a tutorial, buy, win or
		/// lose popup takes over.
		/// </summary>
		public bool GameOn=true;
		/// <summary>
		/// Set on the first drag step that actually turns a ring, so the drag sound plays once per
		/// drag. Fin clears it.
		/// </summary>
		public bool moving = false;
		public GameObject _fParticles;
		public GameObject _successParticles;
		/// <summary>
		/// Target y angle of each ring. It is read by the same index as nivoji and colorIndexes, so
		/// the three arrays must be at least as long as nivoji.
		/// </summary>
		public float[] targetRotations;
		Vector3 rotation = Vector3.zero;
		
		public PopupController puc;



		float swipeTimeLimit = 0.2f;
		public bool enableClickRotate;
		public int[] colorIndexes;
	public GameObject settings_go; 
	   public GameObject pop_up;
	    public Image livesFillImage;
		public LivesController livesController;
	public Text movesLeftText;	
	public Text currentLevelText;	
	public int currentLevel=1;
	public GameObject popupPannel;
		bool firstRun=true;
		public GameObject ball;
	Vector3 lastPos = Vector3.zero;

	/// <summary>
	/// Length of the infinite-lives window in minutes, read from the "waitInfinite" key by
	/// CheckInfinite.
	/// </summary>
	int waitInfinite=30;
	
	public LayerMask checkLayer;
	public Color[] colorz;
	/// <summary>
	/// Rings ordered from the top down. ParentSphere turns the ball's height into an index into
	/// this array.
	/// </summary>
	public Transform[] nivoji;
 	public Vector3 ballPosition;
	/// <summary>
	/// Cleared on finger-up and set again in AddForceBall, which runs 0.1 s after Fin. It blocks
	/// new drags while a ring is still snapping.
	/// </summary>
	public bool transsitionFinnished = false;
	/// <summary>
	/// Snap targets 0, 90, 180, 270 and 360. The 360 entry lets an angle such as 330 snap forward
	/// instead of back to 270.
	/// </summary>
	private List<float> targetedAngles;
	private float screenWidth;
	private float lastPosX;
	private float lastPosY;
	public bool dragging;
	public float startTime;
	float r= 1;
	Color rotateOffColor;
	Color rotateOnColor;

	/// <summary>
	/// Ring angle at finger-down. Fin compares the rounded final angle with it to decide whether a
	/// move happened, and OnSwipe uses it to choose the rotation table.
	/// </summary>
	float startAngle;
	GameObject _levelParticles;
	GameObject _endGameParticles;
	public bool checkIfFlored= false;
	Vector3 ballInitSize;
	GuiControll _GC;
	GameObject stars_go;
	public int movesinit;


	public Rotator _rotator;

	public bool won = false;
	bool loose = false;

	GameObject alphaTarget;
	GameObject holeTarget;

	GameObject gift;


	float lastRotation = 0;
	public bool canRewind;

	bool frozen;
	GameObject freeze_btn;
	GameObject rewind_btn;
	Kino.AnalogGlitch vhse;
	ScreenOverlay so;
	ColorCorrectionCurves ccc ;
	Text freezeMoves_txt;
	Text rewindMoves_txt;
	SoundControll _sc;
	TimeRewind _tr ;
	/// <summary>
	/// Ball position captured at finger-down, before snapping. It is stored in each rewind step and
	/// handed to TimeRewind.Rewind.
	/// </summary>
	Vector3 lastBallPos;
	bool infiniteOn=false;

	GoogleAnalyticsV4 googleAnalytics;


	/// <summary>
	/// The TimeRewind component is created first because CheckRewindPossible, at the end of this
	/// method, reads its rewindSteps.
	/// </summary>
	void Awake()
	{
		GameObject tmp = new GameObject("TimeControll");
		tmp.name = "TimeController";
		_tr = tmp.AddComponent<TimeRewind>();

		// Each key is read as an int array and element 0 is taken, so these keys are expected to
		// hold at least one element.
		freezeMoves = PlayerPrefsX.GetIntArray("freeze")[0];
		rewindMoves = PlayerPrefsX.GetIntArray("rewind")[0];
		// Camera post effects. The glitch stays off until Rewind enables it, and RemoveEffect
		// turns it off again. Freeze animates the overlay and the colour curves.
		vhse = Camera.main.gameObject.GetComponent<Kino.AnalogGlitch> ();
		vhse.enabled = false;
		so = Camera.main.gameObject.GetComponent<ScreenOverlay>();
		ccc = Camera.main.gameObject.GetComponent<ColorCorrectionCurves>();


		#region for rewinding shit
		revinders = new List<RewinderElement>();
		freezeTexture = Resources.Load("freeze_screen_20opacity")as Texture2D;
		powerupActiveColor = new  Color32(236,156,126,255);
		powerupUnactiveColor = new  Color32(255,255,255,75);
		#endregion



		stars_go = GameObject.Find("DefaultCanvas/header/Stars");
	 	dynamicBlocks= new List<GameObject>();
		holeTarget = GameObject.Find("holetarget");
		_fParticles = Resources.Load("eggFeathers")as GameObject;
		// Both gesture recognizers are optional and are set up only when present on the main
		// camera.
		SwipeRecognizer sr = Camera.main.gameObject.GetComponent<SwipeRecognizer>();
		if(sr!=null)
		{
		sr.RequiredFingerCount = 1;
		sr.MinDistance = 0.25f;
		// Maximal distance in inches in the direction of the swipe. Swipes with higher distances will be ignored. 0 disables this check.
		sr.MaxDistance = 0.0f;
		// Minimal velocity in inches per second (1 inch = 2.54 cm) of the swipe. Slower swipes will be ignored.
		sr.MinVelocity = 20.0f;
		// Maximal deviation from the perfect direction (up, down, left or right) in degrees. Greater deviation will result in an ignored swipe.
		sr.MaxDeviation = 25.0f;
		}
		DragRecognizer dragR = Camera.main.gameObject.GetComponent<DragRecognizer>();
		if(dragR!=null)
		{
		dragR.RequiredFingerCount = 1;
		dragR.IsExclusive = true;
		//Required maximal movement distance/tolerance in inches, e.g. 0.5 - the finger should not move more than a half inch away from its initial position. If you set it to 0 then any movements will be allowed.
		dragR.MoveTolerance = 0.5f;
		}

		alphaTarget = GameObject.Find("AlphaController");
		freeze_btn = GameObject.Find("DefaultCanvas/PowerUp_freeze");
		// The powerup buttons route straight to Freeze and Rewind. Child 0 of each button is the
		// Text that shows its remaining count.
		freeze_btn.GetComponent<Button>().onClick.AddListener(delegate{
			Freeze();});
		rewind_btn = GameObject.Find("DefaultCanvas/PowerUp_repeat");
		rewind_btn.GetComponent<Button>().onClick.AddListener(delegate{
			Rewind();});
		freezeMoves_txt =freeze_btn.transform.GetChild(0).gameObject.GetComponent<Text>();
		freezeMoves_txt.text = freezeMoves.ToString();
		rewindMoves_txt =rewind_btn.transform.GetChild(0).gameObject.GetComponent<Text>();
		rewindMoves_txt.text = rewindMoves.ToString();
		gameObject.AddComponent<MusicController>();
		CheckFreezePossible();
		CheckRewindPossible();

	}
	/// <summary>
	/// The button counts as usable only while the game is on, charges remain and the popup panel is
	/// hidden. Otherwise both the button image and its count text are dimmed.
	/// </summary>
	public void CheckFreezePossible()
	{
		if(GameOn == true && freezeMoves>0 && !popupPannel.activeInHierarchy){
			setPowerupActive(freezeMoves_txt);
		}else{
			freeze_btn.GetComponent<Image>().color = powerupUnactiveColor;
			setPowerupPassive(freezeMoves_txt);
		}
	}
	/// <summary>
	/// Re-reads the stored count so the button matches what was persisted. Rewind also needs at
	/// least one recorded step. The else branch dims the button but leaves canRewind unchanged.
	/// </summary>
	public void CheckRewindPossible()
	{
rewindMoves = PlayerPrefsX.GetIntArray("rewind") [0];


		if(rewindMoves>0 && _tr.rewindSteps.Count>=1 && !pop_up.activeInHierarchy){
			canRewind = true;
			setPowerupActive(rewindMoves_txt);
		}else{
			setPowerupPassive(rewindMoves_txt);
			rewind_btn.GetComponent<Image>().color = powerupUnactiveColor;
		}
	}

	/// <summary>
	/// The new total is persisted immediately. The button animation starts 1 s later through
	/// Invoke, so the method name in the string must match GriveFreezeAnim.
	/// </summary>
	public void GiveFreeze(int numFreeze)
	{
		freezeMoves+=numFreeze;
		PlayerPrefsX.SetIntArray("freeze",new int[1]{ freezeMoves});
		Invoke("GriveFreezeAnim",1f);
	}
	public void GiveRewind(int numRewind)
	{
		rewindMoves+=numRewind;
		PlayerPrefsX.SetIntArray("rewind",new int[1]{rewindMoves});
		Invoke("GriveRewindAnim",1.5f);
	}
	/// <summary>
	/// Plays a sound, punches the button, and on completion calls CheckFreezePossible so the
	/// colours reflect the real state again.
	/// </summary>
	void GriveFreezeAnim()
	{
		_sc.PlayWinSound(gameObject,1.2f);
		freeze_btn.GetComponent<Image>().color =powerupActiveColor;
		setPowerupActive(freezeMoves_txt);
		iTween.PunchScale(freeze_btn,iTween.Hash( "amount",new Vector3(2,2,2),"time", 1f,"EaseType","EaseOutQuad","isLocal",false,"OnComplete","CheckFreezePossible","OnCompleteTarget",this.gameObject));
		freezeMoves_txt.text = freezeMoves.ToString();
	}
	void GriveRewindAnim()
	{
		_sc.PlayWinSound(gameObject,1.2f);
		rewind_btn.GetComponent<Image>().color =powerupActiveColor;
		iTween.PunchScale(rewind_btn,iTween.Hash( "amount",new Vector3(2,3,2),"time", 1f,"EaseType","EaseOutQuad","isLocal",false,"OnComplete","CheckRewindPossible","OnCompleteTarget",this.gameObject));
		setPowerupActive(rewindMoves_txt);
		rewindMoves_txt.text = rewindMoves.ToString();
	}

	void setPowerupActive(Text t)
	{
		t.color = powerupActiveColor;
	}
	void setPowerupPassive(Text t)
	{
		t.color = powerupUnactiveColor;
	}

	/// <summary>
	/// Runs after every Awake. _sc is assigned here, so the Grive*Anim methods depend on Start
	/// having run.
	/// </summary>
	private void Start()
	{
		_sc = GameObject.Find("MusicController").GetComponent<SoundControll>() ;

		gift = GameObject.Find("GIFT");
		waitInfinite = PlayerPrefsX.GetIntArray("waitInfinite")[0];
		// Baseline budget. StarManager uses it for the initial stars, and OnApplicationQuit
		// compares against it to see whether any move was spent.
		movesinit = movesLeft;
		settings_go = GameObject.Find("SETTINGS");
		ballInitSize = ball.transform.localScale;
		ballInitSize = new Vector3(0.72f,0.72f,0.72f);
		ball.GetComponent<Rigidbody>().isKinematic = true;
		ballPosition = ball.transform.position;
		_rc = GameObject.Find("camPivot").GetComponent<Rotator>();
		puc = GameObject.Find("PopUp").GetComponent<PopupController>();
		settings_go.SetActive(false);
		livesController = GameObject.Find("LivesController").GetComponent<LivesController>();
		fullTimeWaitInMinutes = livesController.GetTimeToWait();
		popupPannel = GameObject.Find("PopUp");
		popupPannel.SetActive(false);
		movesLeftText  = GameObject.Find("MovesLeft_text").GetComponent<Text>();
		_rotator = GameObject.Find("camPivot").GetComponent<Rotator>();
		// Level number from the scene's build index. For example, build index 2 gives level 1,
		// whose entry in levels_started is index 0.
		currentLevel =Application.loadedLevel - 1; 


		SetMusicLoops();
		movesLeftText.text = movesLeft.ToString();
		stars_go.GetComponent<StarManager>().SetStars(movesinit);



		googleAnalytics = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
		currentLevelText.text = currentLevel.ToString();
		// When the "gifted" flag is set, the GIFT object is shown and replaceMoovable, if
		// assigned, is hidden.
		if(gift!=null)
		{
			if(PlayerPrefsX.GetBool("gifted"))
			{
				if(replaceMoovable)
				{
					replaceMoovable.SetActive( false);
				}
				gift.SetActive(true);
			}
			else
			{
				gift.SetActive(false);
			}
		}

		#region target angles
		targetedAngles = new List<float>();
		for (int i = 0; i < 5; i++)
		{
			targetedAngles.Add(i * 90);
		}
		#endregion

		// Sets each ring's starting angle and colours. toColor is the base colour shifted by +0.01
		// hue and +0.05 saturation in HSB space. SetUpShader receives the total ring count.
		int i1 = 0;
		foreach(Transform t in nivoji)
		{
			Vector3 v3 = Vector3.zero;
			v3.y = targetRotations[i1];
			t.transform.localRotation = Quaternion.Euler(v3);
			int index = colorIndexes[i1];
			HSBColor htmp = HSBColor.FromColor(colorz[index]); 
			Color toCol = HSBColor.ToColor(new HSBColor(htmp.h+0.01f,htmp.s+0.05f,htmp.b));
			t.gameObject.GetComponent<Nivo>().colorIndex = index;
			t.gameObject.GetComponent<Nivo>().nivoIndex = i1;
			t.gameObject.GetComponent<Nivo>().baseColor = colorz[index];
			t.gameObject.GetComponent<Nivo>().toColor  = toCol;
			float totalLength = nivoji.Length;

			t.gameObject.GetComponent<Nivo>().SetUpShader(totalLength);
			i1++;
		}
		#region setTressholds
		// If the two-star threshold is not below the budget, both lower thresholds shift down from
		// the three-star one. For example, with movesLeft 3 and thresholds 1/3/4, two becomes 3
		// and one becomes 2.
		if(twoStarTresshold >=movesLeft)
		{
			twoStarTresshold = threeStarTresshold-1;
			oneStarTresshold = twoStarTresshold -1;
		}
		#endregion

		// The ball stays hidden until ScaleBall grows it in after the shuffle.
		ball.SetActive(false);
		SetUpLevel();
		CheckInfinite();
	}
	/// <summary>
	/// Stores and returns whether infinite lives are active. They are active while the minutes
	/// since the stored "timestampinfinite" are at most waitInfinite. For example, a stamp 10
	/// minutes old with waitInfinite 30 gives true. An expired stamp is erased.
	/// </summary>
	bool CheckInfinite()
	{
waitInfinite = PlayerPrefsX.GetIntArray("waitInfinite")[0];

		if(PlayerPrefsX.GetStringArray("timestampinfinite").Length>0)
		{
		DateTime date = DateTime.Parse(PlayerPrefsX.GetStringArray("timestampinfinite")[0]);
		TimeSpan timeSpan = DateTime.Now - date;
	
		if(timeSpan.TotalMinutes<=waitInfinite)
		{
				infiniteOn = true;
			return infiniteOn;
		}
		else{
			PlayerPrefsX.SetStringArray("timestampinfinite", new string[0]);
				infiniteOn = false;
			return infiniteOn;
		}
		}
		else
		{
			infiniteOn = false;
			return infiniteOn;
		}
	}
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so one of three loop sets is chosen
	/// with equal chance, and only when music is on.
	/// </summary>
	public void SetMusicLoops(){
		if(PlayerPrefsX.GetBool("MusicOn")){
			int rnd = UnityEngine.Random.Range(0,3);
			if(rnd == 0){
			_sc.PlayLoops_0_20();
			}else if(rnd == 1){
			_sc.PlayLoops_20_40();
			}else{
			_sc.PlayLoops_40_60();

			}

		}
	}

	/// <summary>
	/// Reopens input and has every registered movable block re-parent itself.
	/// </summary>
	public void SetDynamicParents()
	{
			GameOn =true;
			movable_moving = false;
			foreach(GameObject go in dynamicBlocks)
			{
				go.GetComponent<MovableBlock>().ParentMe();
			}
	}
	/// <summary>
	/// The very first press only shows the freeze tutorial, stops play and sets the flag, without
	/// toggling anything. Later presses toggle the frozen state. Charges are spent per move in
	/// TakeMove, not here.
	/// </summary>
	public void Freeze()
	{

		//instraction
		if(PlayerPrefsX.GetBool("FreezeInst")== false)
		{
		dragging = false;
			target = null;
			puc.FirstPowerup("FREEZE");
			GameOn = false;
			PlayerPrefsX.SetBool("FreezeInst",true);
		}
		else
		{
		// Freezing ramps the overlay intensity from 0 to 0.2 and the saturation from 1 to 0.4 over
		// 0.2 s. Unfreezing runs the same tweens in reverse.
		if(GameOn == true && freezeMoves > 0  && !popupPannel.activeInHierarchy) {
			if(frozen)
			{
				_sc.PlayUnFreezeSound(freeze_btn);
				freeze_btn.GetComponent<Image>().color =powerupUnactiveColor;
				iTween.ValueTo(this.gameObject,iTween.Hash("from",0.2f,"to",0f,"time",0.2f,"onupdatetarget",this.gameObject,"onupdate","freezeCallBack","easetype",iTween.EaseType.linear));
				iTween.ValueTo(this.gameObject,iTween.Hash("from",0.4f,"to", 1f,"time",0.2f,"onupdatetarget",this.gameObject,"onupdate","freezeCallBackColor","easetype",iTween.EaseType.linear));	frozen= false;
			}
			else
			{
				so.enabled = true;
				iTween.ValueTo(this.gameObject,iTween.Hash("from",0f,"to",0.2f,"time",0.2f,"onupdatetarget",this.gameObject,"onupdate","freezeCallBack","easetype",iTween.EaseType.linear));
				iTween.ValueTo(this.gameObject,iTween.Hash("from",1f,"to", 0.4f,"time",0.2f,"onupdatetarget",this.gameObject,"onupdate","freezeCallBackColor","easetype",iTween.EaseType.linear));	
				_sc.PlayFreezeSound(freeze_btn);

				freeze_btn.GetComponent<Image>().color =powerupActiveColor;
				frozen = true;
			}

		}
		else
		{

			// When freezing is not allowed (game off, no charges or popup open), any active freeze
			// is undone. With zero charges the buy popup opens and play stops.
			if(frozen)
			{
				iTween.ValueTo(this.gameObject,iTween.Hash("from",0.2f,"to",0f,"time",0.2f,"onupdatetarget",this.gameObject,"onupdate","freezeCallBack","easetype",iTween.EaseType.linear));
				iTween.ValueTo(this.gameObject,iTween.Hash("from",0.4f,"to", 1f,"time",0.2f,"onupdatetarget",this.gameObject,"onupdate","freezeCallBackColor","easetype",iTween.EaseType.linear));
			}
			frozen = false;
			freeze_btn.GetComponent<Image>().color =powerupUnactiveColor;
			setPowerupPassive(freezeMoves_txt);
			if(freezeMoves==0)
			{
				GameOn = false;
				puc.BuyPowerup("FREEZE");
			}
		}
		}
	}

	/// <summary>
	/// The first press shows the rewind tutorial only. After that, a rewind needs the flag,
	/// charges, recorded steps, no popup and no drag in progress. The charge itself is spent in
	/// RemoveEffect, not here.
	/// </summary>
	public void Rewind()
	{
		if (PlayerPrefsX.GetBool ("RewindInst") == false) {
			//instraction

			dragging = false;
			target = null;
			puc.FirstPowerup ("REWIND");
			PlayerPrefsX.SetBool ("RewindInst", true);
		} else {
			if (canRewind == true && rewindMoves > 0 && _tr.rewindSteps.Count > 0 && !popupPannel.activeInHierarchy && !dragging && target == null) {
				dragging = false;
				target = null;
				GameOn = false;
				_tr.Rewind (lastBallPos);
				_sc.PlayRewindSound (rewind_btn);
				vhse.enabled = true;
				rewind_btn.GetComponent<Image> ().color = powerupActiveColor;
				canRewind = false;
			}


			// This runs whether or not a rewind started: with no charges left, the buy popup
			// opens.
			if (rewindMoves == 0) {
				GameOn = false;
				puc.BuyPowerup ("REWIND");
			}

		}

	}

	//snap to the nearest of the fixed half-unit positions
	float roundToPointFive(float num)
	{
		// A tie keeps the earlier entry because of the strict comparison. For example, 0.9 becomes
		// 0.5 (0.4 away versus 0.6), 1.0 also becomes 0.5 (a tie, earlier wins), and anything past
		// ±2.5 becomes the end value.
		float[] targetPos = new float[6]{-2.5f,-1.5f,-0.5f,0.5f,1.5f,2.5f};
		float nearestDist = float.PositiveInfinity;
		int nearestIndex = 0;
		for (int i = 0 ; i < targetPos.Length ; i++)
		{
			float dist = Mathf.Abs(num - targetPos[i]);
			if( dist < nearestDist)
			{
				nearestIndex = i;
				nearestDist = dist;
			}
		}
		return targetPos[nearestIndex];
	}

	/// <summary>
	/// Ends a rewind. It re-derives canRewind from the remaining steps, spends and persists one
	/// charge, snaps the ball back onto the grid, makes it kinematic with the rotator on, and turns
	/// the glitch effect off.
	/// </summary>
	public void RemoveEffect()
	{
			


		if(_tr.rewindSteps.Count>0)
		{
			canRewind = true;
		}
		else
		{
			canRewind = false;
		}
		
		rewind_btn.GetComponent<Image>().color =powerupUnactiveColor;
		rewindMoves --;
		PlayerPrefsX.SetIntArray("rewind",new int[1]{rewindMoves});
		rewindMoves_txt.text = rewindMoves.ToString();
		RoundBallPoss ();
		MakeBallKinematic ();
		vhse.enabled = false;

	}
	/// <summary>
	/// On the very first run (the "firstRuned" flag unset), it shuffles immediately, stores 5 lives
	/// and disables the camera rotator. Otherwise it shows the level-start popup, scaling it in
	/// from zero.
	/// </summary>
	void SetUpLevel()
	{
		loose = false;
		firstRun = PlayerPrefsX.GetBool("firstRuned");
		if(!firstRun){
		Shufle();
		PlayerPrefsX.SetIntArray("lives",new int[1]{5});
		firstRun = true;
		PlayerPrefsX.SetBool("firstRuned",firstRun);
		_rc.enabled = false;
		}
		else{
		puc.SetUpState("levelStart",currentLevel,movesLeft,0,false);
		popupPannel.SetActive(true);
		iTween.ScaleFrom(pop_up,iTween.Hash("scale", Vector3.zero,"time",1f,"EaseType","EaseOutBounce"));
		}
		CheckFreezePossible();
	}
	/// <summary>
	/// Time scale is restored first. The slide-out ignores the time scale, and ResetSettings then
	/// hides the panel and re-centres it at half the screen width.
	/// </summary>
	public void CloseSettings()
	{
		
		UnityEngine.Time.timeScale =1;
		Vector3 tot = new Vector3(640,0,0);
		iTween.MoveTo(settings_go,iTween.Hash("x",tot.x,"time",0.2f,"EaseType","EaseInQuad","isLocal",true,"ignoretimescale",true,"OnComplete","ResetSettings","OnCompleteTarget",this.gameObject));
	}
	void ResetSettings()
	{
		settings_go.SetActive(false);
		Vector3 p = settings_go.transform.position;
		p.x = Screen.width/2;
		settings_go.transform.position = p;
		UnityEngine.Time.timeScale =1;
	}
	public void GoSettings()
	{
		Vector3 tot = new Vector3(640,0,0);
		iTween.MoveFrom(settings_go,iTween.Hash("x",tot.x,"time",0.2f,"EaseType","EaseOutQuad","isLocal",true,"ignoretimescale",true));
		settings_go.SetActive(true);
	}
	/// <summary>
	/// Stops every tween, closes the panels, returns the ball to its start position and reapplies
	/// each ring's angle and colours before spinning.
	/// </summary>
	public void Shufle()
	{
		iTween.Stop();
		settings_go.SetActive(false);
		popupPannel.SetActive(false);
		ball.transform.position = ballPosition;
		checkIfFlored =false;
		int i=0;

		float secs= 0.75f;
		int[] ls = PlayerPrefsX.GetIntArray("levels_started");
		foreach(Transform t in nivoji)
		{
			Vector3 v3 = Vector3.zero;
			v3.y = targetRotations[i];
			t.transform.localRotation = Quaternion.Euler(v3);
			int index = colorIndexes[i];
			HSBColor htmp = HSBColor.FromColor(colorz[index]); 
			Color toCol = HSBColor.ToColor(new HSBColor(htmp.h+0.01f,htmp.s+0.05f,htmp.b));
			t.gameObject.GetComponent<Nivo>().colorIndex = index;
			t.gameObject.GetComponent<Nivo>().nivoIndex = i;
			t.gameObject.GetComponent<Nivo>().baseColor = colorz[index];
			t.gameObject.GetComponent<Nivo>().toColor  = toCol;
			i++;
		}
		int rnd = 2;
		float delayr= rnd*0.25f;
		for(int j = 0;j<nivoji.Length;j++)
		{
			rnd = UnityEngine.Random.Range(1,20);
			delayr= j*0.25f*j;
		// Turnable rings spin by 360*j degrees, whole turns, so they end at their target angle,
		// and ring 0 does not spin. The first start of a level animates, for example ring 3 waits
		// 0.15 s and then turns 1080 degrees over 2.15 s. Later starts apply the turn instantly
		// with secs set to 0. Fixed rings are set directly.
		if(nivoji[j].GetComponent<Nivo>().ignoreMouse == false)
		    {
				if(ls[currentLevel-1] == 0 )
				{
					iTween.RotateAdd(nivoji[j].gameObject,iTween.Hash("delay",j/20.0f,"y",360f*j,"time",2+j/20f,"EaseType","EaseInOutQuad","OnComplete","FinShuffle","OnCompleteTarget",this.gameObject,"OnCompleteParams",nivoji[j]));
				}
				else
				{
					secs = 0;
					iTween.RotateAdd(nivoji[j].gameObject,iTween.Hash("delay",0f,"y",360f*j,"time",0f,"EaseType","EaseInOutQuad","OnComplete","FinShuffle","OnCompleteTarget",this.gameObject,"OnCompleteParams",nivoji[j]));

				}
		    }
		    else
		    {
				Vector3 e = nivoji[j].transform.localEulerAngles;

				e.y = targetRotations[j];
				nivoji[j].transform.localEulerAngles = e;
		    }
		}
		// The spin sound plays only for the animated shuffle.
		if(PlayerPrefsX.GetBool("SoundsOn") && secs !=0)
		{
				_sc.PlaySpinSound(gameObject);
		}
		// Counts how often this level has been started. Deliver treats a level started more than
		// 15 times as a possible "STUCK" case.
		ls[currentLevel-1] = ls[currentLevel-1]+1;
		PlayerPrefsX.SetIntArray("levels_started",ls);
		// With the animated shuffle, the ball becomes kinematic after 0.75 s and grows in after
		// 1.5 s. With the instant shuffle both are invoked with zero delay.
		Invoke("ScaleBall",secs*2);
		Invoke("MakeBallKinematic",secs);
	}
	/// <summary>
	/// Stops ball physics and re-enables the camera rotator.
	/// </summary>
	public void MakeBallKinematic()
	{

		ball.GetComponent<Rigidbody>().isKinematic = true;
		_rotator.enabled = true;
	}
	public void WriteFeedback()
	{
	}

	/// <summary>
	/// Grows the ball from zero to ballInitSize over 1 s. ClickSoundBall then calls Fin(null),
	/// which releases the ball without counting a move because there is no ring.
	/// </summary>
	void ScaleBall()
	{
		ball.transform.localScale = Vector3.zero;
		ball.SetActive(true);
		iTween.ScaleTo(ball,iTween.Hash("scale",ballInitSize,"EaseType","EaseOutQuad","time",1f,"OnComplete","ClickSoundBall","OnCompleteTarget",this.gameObject));
	}
	void ClickSoundBall()
	{
		Fin (null);
	}

	/// <summary>
	/// Maps the ball's height to a ring index, so the ball turns with the ring it sits in. For
	/// example, with 5 rings and y = 3.4: floor is 3, |3 - 4| is 1, so it picks nivoji[1]. This
	/// treats rings as one unit apart with index 0 at the top.
	/// </summary>
	public void ParentSphere()
	{
		float orota = Mathf.Abs(Mathf.Floor(ball.transform.position.y)-(nivoji.Length-1));
		int hu = (int)orota;
		if(nivoji[hu])
		{
		ball.transform.parent = nivoji[hu].transform;
		ball.GetComponent<Ball>().currentNivo = hu;

		}
	}


	/// <summary>
	/// Shuffle-tween completion: rounds the ring's y angle to a whole degree and fades in the
	/// AlphaController target if the scene has one.
	/// </summary>
	void FinShuffle(Transform targ)
	{
		if(targ)
		{



			if(alphaTarget != null)
			{
				alphaTarget.GetComponent<Level1Tripping>().FadeIn();
			}


			float apot = Mathf.Round(targ.localRotation.eulerAngles.y);
			Vector3 vv = Vector3.zero;
			vv.y = apot;
			targ.localRotation = Quaternion.Euler(vv);

		}
	}
	/// <summary>
	/// Completion target of every snap tween (with the ring) and of ScaleBall (with null). It hands
	/// the ball back to this object with physics on and pushes it 0.1 s later in AddForceBall.
	/// </summary>
	public void Fin(Transform targ)
	{
		ball.transform.parent = transform;
		ball.gameObject.GetComponent<Rigidbody>().isKinematic = false;
		ball.gameObject.GetComponent<Rigidbody>().WakeUp();
		Invoke("AddForceBall",0.1f);

		moving = false;



		//  other gos
		if(targ)
		{


			if(targ.audio!=null)
			{
			targ.audio.enabled = false;
			targ.audio.enabled = true;
			}

			// The final angle and the start angle are both rounded to whole degrees, so a drag
			// that returns to the same step, such as 89.6 to 90, counts as no move.
			float apot = Mathf.Round(targ.localRotation.eulerAngles.y);
			Vector3 vv = Vector3.zero;
			vv.y = apot;
			targ.localRotation = Quaternion.Euler(vv);
			float oldRota = Mathf.Round(startAngle); 



			if(alphaTarget != null)
			{
				alphaTarget.GetComponent<Level1Tripping>().FadeIn();
			}
			 
			if(apot!= oldRota)
			{
				

				#region createRewindObj

				Vector3 rv3old = new Vector3(0, oldRota,0);
				Quaternion rqOld = Quaternion.Euler(rv3old);

				Vector3 rv3New= new Vector3(0, apot,0);
				Quaternion rqNew= Quaternion.Euler(rv3New);


				// Records the ring, its old and new rotations, the ball positions before and
				// after, and the moves left, so TimeRewind can undo this move.
				_tr.AddElement(targ.gameObject, rqOld,rqNew, lastBallPos, ball.transform.position, false, Vector3.zero, Vector3.zero, movesLeft);


				CheckRewindPossible();

				#endregion


				lastRotation = oldRota;
				int rnd = UnityEngine.Random.Range(0,2);
				TakeMove();
	   ball.GetComponent<Rigidbody>().WakeUp();
			}
			// Ends the gesture, so later drag or swipe events have no ring to act on.
			target = null;
		}
	}

	/// <summary>
	/// While frozen, the move costs a freeze charge instead. When charges hit 0, Freeze finds none
	/// left, undoes the freeze and opens the buy popup. Otherwise the level budget drops and the
	/// stars and rewind button update.
	/// </summary>
	public void TakeMove()
	{
		if(!frozen)
		{
		movesLeft--;
	
		stars_go.GetComponent<StarManager>().TakeStar(movesLeft);
		movesLeftText.text = movesLeft.ToString();
			CheckRewindPossible();
		}
		else
		{
			freezeMoves--;
			freezeMoves_txt.text = freezeMoves.ToString();
			if(freezeMoves == 0)
			{
				Freeze();
			}
			PlayerPrefsX.SetIntArray("freeze",new int[1]{freezeMoves});
		}
	}


	/// <summary>
	/// A small downward force gets the ball moving. This also sets the transition flag that lets
	/// OnFingerDown and OnDrag act again.
	/// </summary>
	void AddForceBall()
	{
		ball.gameObject.GetComponent<Rigidbody>().AddForce(Vector3.down);
		if(movesLeft == 0)
		{
			checkIfFlored = true;
		}
		CheckFreezePossible();
		transsitionFinnished = true;
		if(movable_moving == false)
		{
			SetDynamicParents();
		}
	}
	/// <summary>
	/// Returns the nearest of 0, 90, 180, 270 and 360 to rotation.y, keeping the lower one on a
	/// tie. For example, 200 gives 180, 320 gives 360, and 45 gives 0.
	/// </summary>
	public float GetNearestAngle(Vector3 rotation)
	{
		float nearestDist = float.PositiveInfinity;
		float nearestAngle = 0;
		foreach (float targetAngle in targetedAngles)
		{
			float dist = Mathf.Abs(rotation.y - targetAngle);
			if( dist < nearestDist)
			{
				nearestAngle = targetAngle;
				nearestDist = dist;
			}
		}
		return nearestAngle;
	}
	public void Replay()
	{
		iTween.Stop();
		Application.LoadLevel(Application.loadedLevel);
	}

	/// <summary>
	/// Starts a drag only when the ball is nearly still (speed below 0.01), moves remain, no
	/// settings or popup panel is open and no movable block is moving. The ray reaches 100 units on
	/// checkLayer.
	/// </summary>
	void OnFingerDown(FingerDownEvent e)
	{
		MainTracer.draw = false;
		if(GameOn && transsitionFinnished)
		{

			   	if (ball.GetComponent<Rigidbody>().velocity.magnitude < 0.01f && movesLeft>0 && !settings_go.activeInHierarchy && !pop_up.activeInHierarchy && movable_moving == false)
				{
		      
					startTime = Time.time;
					Ray ray = Camera.main.ScreenPointToRay(e.Position);
					RaycastHit hitt;
					if (Physics.Raycast (ray, out hitt,100,checkLayer)) 
					{


	
						dragging = true;
						// The ball position is saved before snapping so a rewind can restore
						// exactly where it was. It is then parented to its ring so it turns along.
						lastBallPos =   ball.transform.position;
						RoundBallPoss();
							lastPosX = Mathf.Clamp(e.Position.x, 0, screenWidth) - screenWidth/2;
							lastPosY = e.Position.y;
							ParentSphere();
						target= hitt.collider.gameObject;

									startAngle = target.transform.localEulerAngles.y; 

										Nivo n = target.gameObject.GetComponent<Nivo>();
										// A fixed ring clears the target but leaves dragging set,
										// so OnDrag has nothing to turn.
										if(n.ignoreMouse)
										{
											target = null;
										}
										else
										{

										rotation = target.transform.localEulerAngles;
										}
				}
			}
		}
	}
		/// <summary>
		/// Turns the picked ring by the horizontal finger delta, only while the camera rotator is
		/// not moving.
		/// </summary>
		void OnDrag(DragGesture gesture)
		{
	Ray ray = Camera.main.ScreenPointToRay(gesture.Position);

		if(dragging && transsitionFinnished)
		{
			if(target)
			{
				if(_rc.moving == false)
				{
				rotation = target.transform.localEulerAngles;;
					screenWidth = Screen.width;
					float x = gesture.Position.x-screenWidth/2;
					float y = gesture.Position.y;
					float xDiff = -gesture.DeltaMove.x;
					float yDiff = -gesture.DeltaMove.y;

					// r doubles the rate when the finger is in an outer quarter of the screen and
					// moving outward.
					if(x< -screenWidth/4 && gesture.DeltaMove.x<0 || x> screenWidth/4 && gesture.DeltaMove.x >0 ) 
					{
						r = 2;
					}
					else{
						r = 1;
					}
					// Degrees equal -dx*180*r/(width - |x|), where x is measured from the screen
					// centre. For example, on a 1000 px screen at the centre, dx of -20 gives 3.6
					// degrees. At x = 400 with dx of +20, r is 2 and the result is -12 degrees.
					xDiff = xDiff*180*r/(screenWidth -Mathf.Abs(x));
				// Steps of 2 degrees or less are dropped, which filters jitter. The ball is made
				// kinematic so it rides with the ring.
				if(Mathf.Abs(xDiff) > 2)
				{
					if(!moving)
					{
						_sc.PlayDragSound(target);
					}
					moving = true;

					ball.gameObject.GetComponent<Rigidbody>().isKinematic = true;
					lastPosX = x;
					rotation.y += xDiff;
					target.transform.localRotation = Quaternion.Euler(rotation);
				}
				}



			}
		}
		}
/// <summary>
/// Snaps the ball's local x and z to the nearest of ±0.5, ±1.5 and ±2.5 via roundToPointFive. Local
/// y is unchanged, and the position is relative to the ball's current parent.
/// </summary>
public void RoundBallPoss()
{
	Vector3 destinationPosition = ball.transform.localPosition;
	destinationPosition.x = roundToPointFive (destinationPosition.x);
	destinationPosition.z = roundToPointFive (destinationPosition.z);
	ball.transform.localPosition = destinationPosition;
}
		/// <summary>
		/// Releases a drag by tweening the ring back by its offset from the nearest 90-degree step
		/// and then calling Fin. It also re-arms canRewind and blocks input until AddForceBall.
		/// </summary>
		void OnFingerUp(FingerUpEvent e)
		{
			if (dragging && target &&  GameOn)
			{
				canRewind = true;
				RoundBallPoss ();
				lastPos = ball.transform.position;
				dragging = false;


			float x = Mathf.Clamp(e.Position.x, 0, screenWidth) - screenWidth/2;
			float y = e.Position.y;
			float xDif = lastPosX -x;
			rotation = target.transform.localEulerAngles;
			float prevRot = rotation.y - GetNearestAngle(rotation);
				// The duration grows with the offset: 2 s per 90 degrees. For example, 30 degrees
				// gives 0.67 s with a bounce ease, while 15 degrees gives 0.33, which is under 0.5
				// and so runs the quicker ease in 0.22 s.
				float delay = Mathf.Abs(prevRot/90f)*2f;
		transsitionFinnished= false;

			float xD = Mathf.Abs(xDif);
			if(delay > 0.5f){
				ball.gameObject.GetComponent<Rigidbody>().isKinematic = true;
			iTween.RotateAdd(target, iTween.Hash("y", prevRot*-1,"time", delay,"EaseType","EaseOutBounce","OnComplete","Fin","OnCompleteTarget",this.gameObject,"OnCompleteParams",target.transform));
			}
			else{
				rotation = target.transform.localEulerAngles;
				prevRot = rotation.y - GetNearestAngle(rotation);

			iTween.RotateAdd(target, iTween.Hash("y", prevRot*-1,"time", delay/1.5f,"EaseType","EaseOutQuad","OnComplete","Fin","OnCompleteTarget",this.gameObject,"OnCompleteParams",target.transform));
			}


		}
		}
	/// <summary>
	/// A left or right swipe replaces the running snap with a 0.2 s turn to the next step in the
	/// swipe's direction, then calls Fin. No turn happens when GetAngleDifference returns 0.
	/// </summary>
	void OnSwipe(SwipeGesture gesture)
			{

if(target && GameOn && movesLeft>0)
		{

			Vector3 rotation = target.transform.localEulerAngles;
			float prevRot = rotation.y - GetNearestAngle(rotation);
			float startingAngle = GetNearestAngle(new Vector3(0,startAngle,0));
			float diff = 0;
	
			if(gesture.Direction.ToString() == "Left")
			{
			


				diff = GetAngleDifference(gesture.Direction.ToString() ,startAngle,rotation.y);
				if(diff!= 0)
				{

					iTween.Stop(target);
							// iTween's RotateBy takes whole turns, so a diff of 0.25 is 90
							// degrees.
							iTween.RotateBy(target, iTween.Hash("y", diff,"time", 0.2f,"EaseType","EaseOutQuad","OnComplete","Fin","OnCompleteTarget",this.gameObject,"OnCompleteParams",target.transform , "isLocal", true ));
							target = null;
						}

					}
			if(gesture.Direction.ToString() == "Right")
			{


				diff = GetAngleDifference(gesture.Direction.ToString() ,startAngle,rotation.y);
		if(diff!= 0)
		{
			iTween.Stop(target);
			iTween.RotateBy(target, iTween.Hash("y", diff,"time", 0.2f,"EaseType","EaseOutQuad","OnComplete","Fin","OnCompleteTarget",this.gameObject,"OnCompleteParams",target.transform , "isLocal", true ));
						target = null;
				}
			}


		}
			}

		/// <summary>
		/// Returns the signed fraction of a turn that carries the ring from angle to the next step
		/// beyond the rounded start angle. For example, Left from 0 at 30 degrees gives (90 - 30) *
		/// 0.25 / 90 = 0.1667, which is 60 degrees, landing on 90. It returns 0 when the ring was
		/// dragged the other way or the start does not round to a step.
		/// </summary>
		float GetAngleDifference(string dir,float cangle,float angle)
		{

		cangle= Mathf.Round (cangle);

		float max1 =0;
		float sdif = 0;

		#region 0-270-180-90
		if(dir == "Right")
		{
			if(cangle == 0)
			{
				max1=270;
					if(angle<max1)return 0;
				// Turning right from 0 wraps the angle to near 360, so only angles of 270 or more
				// qualify. For example, 330 gives -0.1667 of a turn, landing on 270.
				sdif = (-(Mathf.Abs(270-angle)*0.25f)/90);
			}
			else if ( cangle == 270)
			{
				max1=180;
					if(angle < max1 ||angle>cangle )return 0;
				sdif = (-(Mathf.Abs(180-angle)*0.25f)/90);
			}
			else if ( cangle == 180)
			{
				max1=90;
					if(angle < max1 || angle >cangle)return 0;
				sdif =(-(Mathf.Abs(90-angle)*0.25f)/90);
			}
			else if ( cangle == 90)
			{
				max1=0;
					if(angle < max1 || angle >cangle)return 0;
				sdif = (-(Mathf.Abs(0-angle)*0.25f)/90);
			}
		}
		if(dir == "Left")
		{
			if(cangle == 0)
			{
				max1 = 90;
					if(angle > max1)return 0;
				sdif =(Mathf.Abs(90-angle)*0.25f/90);
			}
			else if ( cangle == 90)
			{
				max1 = 180;
					if(angle > max1 || angle < cangle)return 0;
				sdif = (Mathf.Abs(180-angle)*0.25f/90);
			}
			else if ( cangle == 180)
			{
				max1 = 270;
					if(angle > max1|| angle < cangle)return 0;
				sdif = (Mathf.Abs(270-angle)*0.25f/90);
			}
			else if ( cangle == 270)
			{
				max1 =360;
					if(angle >  max1 ||angle <cangle)return 0;
				sdif =(Mathf.Abs(360-angle)*0.25f/90);
			}
		}
		return sdif;
		#endregion

		}
		/// <summary>
		/// ml of 1 comes from LateUpdate when moves run out: it shows the "nomoremoves" popup
		/// without taking a life. Any other value shows the "loose" popup. ml of 5 disables restart
		/// and exits after the popup. Nothing happens if the popup is already open.
		/// </summary>
		public void LooseGame(int ml =0){
			{if(!pop_up.activeInHierarchy){
				canRewind = false;
				ball.GetComponent<Ball>().enabled = false;
				ball.GetComponent<Ball>().CancelInvoke();
				if(ml != 1){

				loose = true;
				puc.SetUpState("loose",currentLevel,0,0,false);
				puc.tweenRunning = true;
				#region adding infinite watch
				// While the infinite-lives window is active, no life is taken and the method
				// returns after showing the popup. An expired stamp is erased.
				if(PlayerPrefsX.GetStringArray("timestampinfinite").Length>0)
				{
					DateTime date = DateTime.Parse(PlayerPrefsX.GetStringArray("timestampinfinite")[0]);
					TimeSpan timeSpan = DateTime.Now - date;
					
					if(timeSpan.TotalMinutes<=waitInfinite)
					{
						
						popupPannel.SetActive(true);
						if(ml!= 5){
						iTween.ScaleFrom(pop_up,iTween.Hash("scale", Vector3.one*0.2f,"time",0.6f,"EaseType","EaseOutBounce"));
						

      }
					else{
							puc.restart_btn.GetComponent<Button>().interactable = false;
							iTween.ScaleFrom(pop_up,iTween.Hash("scale", Vector3.one*0.2f,"time",0.6f,"EaseType","EaseOutBounce","OnComplete","Exit","OnCompleteTarget",this.gameObject));

						}
						return;
					}
					else{
						PlayerPrefsX.SetStringArray("timestampinfinite", new string[0]);
					}
				}
				#endregion

				// After a life is taken, the bar starts at the old count, (lives + 1) * 0.2, and
				// TweenLives then animates it down to lives * 0.2. For example, 3 lives left gives
				// 0.8 down to 0.6.
				livesController.TakeLife();
				livesFillImage.fillAmount = (livesController.lives+1)*0.2f;
				popupPannel.SetActive(true);
				if(ml!= 5){
				iTween.ScaleFrom(pop_up,iTween.Hash("scale", Vector3.one*0.2f,"time",0.6f,"EaseType","EaseOutBounce","OnComplete","TweenLives","OnCompleteTarget",this.gameObject,"OnCompleteParams",false));
				GameOn = false;}
				else
				{
					puc.restart_btn.GetComponent<Button>().interactable = false;
					if(!CheckInfinite())
					{
					puc.videoAds_btn.SetActive(false);
					iTween.ScaleFrom(pop_up,iTween.Hash("scale", Vector3.one*0.2f,"time",0.6f,"EaseType","EaseOutBounce","OnComplete","TweenLives","OnCompleteTarget",this.gameObject,"OnCompleteParams",true));
							GameOn = false;}
					else
					{
						iTween.ScaleFrom(pop_up,iTween.Hash("scale", Vector3.one*0.2f,"time",0.6f,"EaseType","EaseOutBounce","OnComplete","Exit","OnCompleteTarget",this.gameObject));
						GameOn = false;
					}
				}
				}
				else{
					loose = true;
				puc.SetUpState("nomoremoves",currentLevel,0,0,false);
				dragging = false;
				target =null;
				livesFillImage.fillAmount = (livesController.lives+1)*0.2f;
				popupPannel.transform.localScale = Vector3.one;
				popupPannel.SetActive(true);
				iTween.ScaleFrom(pop_up,iTween.Hash("scale", Vector3.zero,"time",1f,"EaseType","EaseOutBounce","OnComplete","TweenLives","OnCompleteTarget",this.gameObject,"OnCompleteParams",true));
				GameOn = false;}

			}
		}
		CheckFreezePossible();
		CheckRewindPossible();
		}
		void LateUpdate()
		{       

				// Loss check: no moves left, the ball asleep and still above 0.5, no loss yet, and
				// no snap in progress.
				if(movesLeft == 0 && ball.GetComponent<Rigidbody>().IsSleeping()) 
				{

					if(ball.transform.position.y >0.5f && !loose && transsitionFinnished)
					{
						
						LooseGame(1);	



						GameOn = false;
						checkIfFlored = false;

					}

				}

				// The ball has dropped below the rings. WinGame opens the popup panel, so it runs
				// once. If the buy-powerup popup is open it is closed first, so the win fires on a
				// later frame.
				if(ball.transform.position.y < -0.02f)
				{
					
					if(!popupPannel.activeInHierarchy)
					{
						WinGame();//THE BALL IS ON DOWN PLACE;
					}

					else if(popupPannel.activeInHierarchy && puc._cState == "buyPowerup")
					{
						Debug.LogWarning("WIN AND CLOSE STUFF");
						puc.CloseBuyPowerup();

					}

				}
		}
		/// <summary>
		/// Quitting after using at least one move without winning costs a life, unless losing the
		/// level has already taken it.
		/// </summary>
		void OnApplicationQuit()
		{
			if(movesLeft <movesinit && !won && puc._cState != "loose")
			{
				livesController.TakeLife();
				// waitForNextLife writes the refill timestamp when this leaves zero lives.
				// Otherwise it only reloads the scene if shouldReload is set.
				waitForNextLife();
			}
		}
	public void GiveGift()
	{
		// The perk is chosen and granted 1 s later in Deliver.
		Invoke("Deliver",1f);
	}
	/// <summary>
	/// Grants a gift. It draws from the first maxChalange perks: all four normally, three during
	/// infinite lives (no INSTANT), and only the two powerups when more than 3 lives remain. The
	/// lives check is applied last and so wins. A stuck player overrides the draw. Every branch
	/// lowers the stored "gifts" count.
	/// </summary>
	void Deliver()
	{
			

		int[] ls = PlayerPrefsX.GetIntArray("levels_started");
		ls[currentLevel-1] = ls[currentLevel-1]+1;
		PlayerPrefsX.SetIntArray("levels_started",ls);
		
		int curLives = livesController.lives;
		int maxChalange = 4;
		string[] perks = {"FREEZE","REWIND","LIVES","INSTANT"};
		int amount = 1;

		if(CheckInfinite())
		{
			maxChalange= 3;
		}
		if(curLives >3)
		{
			maxChalange = 2;
		}
			int pRnd = UnityEngine.Random.Range(0,maxChalange);
			string final =perks[pRnd];
		int[] levelsStarted = PlayerPrefsX.GetIntArray("levels_started");
		// The gift becomes "STUCK" for the first level started more than 15 times that either has
		// no completed_levels entry, or has an entry below 2 among the last nine entries. For
		// example, with 20 entries, i = 12 qualifies (20 - 12 = 8) but i = 5 does not.
		for(int i = 0;i<levelsStarted.Length;i++)
		{

			if(levelsStarted[i]>15)
			{
				if(i>PlayerPrefsX.GetIntArray("completed_levels").Length-1)
				{
					final ="STUCK";
					break;
				}else{
					if(PlayerPrefsX.GetIntArray("completed_levels")[i]<2 && PlayerPrefsX.GetIntArray("completed_levels").Length-i<10)
					{
						
					final ="STUCK";
					break;
					}
				}
			}
		}
		switch(final)
		{
		case "FREEZE":
			// FREEZE and REWIND are swapped toward whichever powerup the player holds fewer of,
			// and a tie keeps the drawn perk. The amount is 1, or with half chance a further draw
			// of 1 or 2.
			if( freezeMoves > rewindMoves){
				final = "REWIND";
				int a = UnityEngine.Random.Range(0,2);
				amount = 1; 
				if(a ==0)
				{
					amount = UnityEngine.Random.Range(1,3);
				}
				PlayerPrefsX.SetIntArray("gifts",new int[1] {PlayerPrefsX.GetIntArray("gifts")[0]-1});
				googleAnalytics.LogScreen("user got rewind gift");

				GiveRewind(amount);
			}
			else
			{
				final = "FREEZE";
				int a = UnityEngine.Random.Range(0,2);
				amount = 1; 
				if(a ==0)
				{
					amount = UnityEngine.Random.Range(1,3);
				}
				googleAnalytics.LogScreen("user got freeze gift");
				PlayerPrefsX.SetIntArray("gifts",new int[1] {PlayerPrefsX.GetIntArray("gifts")[0]-1});

				GiveFreeze(amount);
			}
			break;
		case "REWIND":
			if( rewindMoves > freezeMoves){
				final = "FREEZE";
				int a = UnityEngine.Random.Range(0,2);
				amount = 1; 
				if(a ==0)
				{
					amount = UnityEngine.Random.Range(1,3);
				}
				googleAnalytics.LogScreen("user got freeze gift");
				PlayerPrefsX.SetIntArray("gifts",new int[1] {PlayerPrefsX.GetIntArray("gifts")[0]-1});
				GiveFreeze(amount);
			}else{

				final = "REWIND";
				googleAnalytics.LogScreen("user got rewind gift");

				int a = UnityEngine.Random.Range(0,2);
				amount = 1; 
				if(a ==0)
				{
					amount = UnityEngine.Random.Range(1,3);
				}
				PlayerPrefsX.SetIntArray("gifts",new int[1] {PlayerPrefsX.GetIntArray("gifts")[0]-1});

				GiveRewind(amount);
			}
			break;
			
		case "LIVES":
			amount = 1; 
			googleAnalytics.LogScreen("user got lives gift");

			PlayerPrefsX.SetIntArray("gifts",new int[1] {PlayerPrefsX.GetIntArray("gifts")[0]-1});
			// Adds one stored life and clears the refill wait.
			curLives = PlayerPrefsX.GetIntArray("lives")[0]+amount;
			PlayerPrefsX.SetIntArray("lives",new int[1]{curLives});
			PlayerPrefsX.SetBool("waiting",false);
			PlayerPrefsX.SetStringArray("timestamp",new string[0]);
			break;
			
		case "INSTANT":
			amount = 1; 
			googleAnalytics.LogScreen("user got infinite gift");

			PlayerPrefsX.SetIntArray("gifts",new int[1] {PlayerPrefsX.GetIntArray("gifts")[0]-1});
			// The refill wait is cleared only when the player still has lives. The stored window
			// grows by one minute and the infinite timestamp restarts now.
			curLives = PlayerPrefsX.GetIntArray("lives")[0]; 
			if(curLives  != 0)
			{
			
				PlayerPrefsX.SetBool("waiting",false);
				PlayerPrefsX.SetStringArray("timestamp",new string[0]);
			}

			int winf = PlayerPrefsX.GetIntArray("waitInfinite")[0]+amount;
			PlayerPrefsX.SetIntArray("waitInfinite",new int[1]{winf});
			PlayerPrefsX.SetStringArray("timestampinfinite",new string[1]{DateTime.Now.ToString()});
			break;
				
				
			case "STUCK":
				final = "FREEZE"; 
				amount = 10; 
				googleAnalytics.LogScreen("user got stuck(freeze 10) gift");

				PlayerPrefsX.SetIntArray("gifts",new int[1] {PlayerPrefsX.GetIntArray("gifts")[0]-1});

				GiveFreeze(amount);
			break;

		}
		// The gift flag for this level is cleared so the gift is not offered again.
		bool[] levelsWithGifts = PlayerPrefsX.GetBoolArray("levels_with_gift");
				levelsWithGifts[currentLevel-1] = false;
		PlayerPrefsX.SetBoolArray("levels_with_gift",levelsWithGifts);
		puc.SetUpGift(final, amount);
		_sc.PlayGiftSound(puc.gameObject);
	}
	public void GiveCheatGift()
	{
		puc.SetUpGift("IMGUR",0);
		_sc.PlayGiftSound(puc.gameObject);
		GiveFreeze(3);
		GiveRewind(3);
	}
	/// <summary>
	/// Adds moves (3 by default), resets the stars to the new budget and resumes play with the Ball
	/// component enabled again.
	/// </summary>
	public void AdditionalMoves(int num = 3)
	{
		movesLeft += num;
		stars_go.GetComponent<StarManager>().SetStars(movesLeft);
		googleAnalytics.LogScreen("User bought additional moves on level"+currentLevel);

		loose= false;
		GameOn = true;

		movesLeftText.text = movesLeft.ToString();
		
		ball.GetComponent<Ball>().enabled = true;
		ball.GetComponent<Ball>().initSplat = true;
	}
	/// <summary>
	/// Stars come from movesLeft against the thresholds, with the win sound pitched higher for more
	/// stars. An active freeze is undone. The won flag stops OnApplicationQuit from taking a life.
	/// </summary>
	public void WinGame()
	{
		setPowerupPassive(freezeMoves_txt);
		setPowerupPassive(rewindMoves_txt);
		canRewind = false;
		int resultStar = 0;
		ball.GetComponent<Ball>().enabled = false;
		ball.GetComponent<Ball>().CancelInvoke();
		ball.GetComponent<Ball>().initSplat = false;
		if(movesLeft == oneStarTresshold)
		{
			resultStar = 1;
			_sc.PlayWinSound(gameObject,1f);
		}else if(movesLeft <= twoStarTresshold && movesLeft > oneStarTresshold)
		{
			resultStar = 2;
			_sc.PlayWinSound(gameObject,1.2f);
		}else
		{
			if(movesLeft<oneStarTresshold)
			{

				resultStar =0;
			}
			else
			{
				resultStar = 3;
			}
			_sc.PlayWinSound(gameObject,1.4f);
		}

		if(frozen)
		{
			Freeze();
		}
googleAnalytics.LogScreen("Level " + currentLevel+" ended: User won with " + movesLeft+"moves left : " +resultStar + " stars" );



		// Stores build index minus 2, which equals currentLevel - 1.
		PlayerPrefs.SetInt("current_level", Application.loadedLevel-2);
		puc.SetUpState("win",currentLevel,0,resultStar);
		if(currentLevel==60)
		{
			PlayerPrefsX.SetBool("SHOWED_CRED",false);
		}
		won = true;
			 popupPannel.SetActive(true);
iTween.ScaleFrom(pop_up,iTween.Hash("scale", Vector3.zero,"time",1f,"EaseType","EaseOutBounce"));
		GameOn = false;
		return;
	}
	/// <summary>
	/// Animates the lives bar to lives * 0.2 and then calls waitForNextLife. With exit set it hides
	/// the video-ad button and calls Exit instead. Nothing happens when lives exceed 5 and exit is
	/// false.
	/// </summary>
	void TweenLives(bool exit = false)
	{
		if(livesController.lives<=5 && !exit)
		{
			iTween.ValueTo(this.gameObject,iTween.Hash("from",livesFillImage.fillAmount,"to",(livesController.lives)*0.2f,"time",0.2f,"onupdatetarget",this.gameObject,"onupdate","tweenOnUpdateCallBack","easetype",iTween.EaseType.linear,"delay",0.2f,"OnComplete","waitForNextLife","OnCompleteTarget",this.gameObject));
		}
		else if(exit)
		{
			puc.videoAds_btn.SetActive(false);
			iTween.ValueTo(this.gameObject,iTween.Hash("from",livesFillImage.fillAmount,"to",(livesController.lives)*0.2f,"time",0.2f,"onupdatetarget",this.gameObject,"onupdate","tweenOnUpdateCallBack","easetype",iTween.EaseType.linear,"delay",0.2f,"OnComplete","Exit","OnCompleteTarget",this.gameObject));
		}
	}
	/// <summary>
	/// After a 1 s delay the bar rises to one more life than the controller reports. AddLife then
	/// stores the extra life and clears the refill wait.
	/// </summary>
	public void GetLifeBack()
	{
		puc.videoAds_btn.SetActive(false);
		iTween.ValueTo(this.gameObject,iTween.Hash("from",livesFillImage.fillAmount,"to",(livesController.lives+1)*0.2f,"time",0.2f,"onupdatetarget",this.gameObject,"onupdate","tweenOnUpdateCallBack","easetype",iTween.EaseType.linear,"delay",1.0f,"OnComplete","AddLife","OnCompleteTarget",this.gameObject));
		_sc.PlayWinSound(gameObject,1.2f);
	}
	void AddLife()
	{
		googleAnalytics.LogScreen("User completed watching video add");
		int curLifes = PlayerPrefsX.GetIntArray("lives")[0]+1; 
		PlayerPrefsX.SetIntArray("lives",new int[1]  {curLifes});
		PlayerPrefsX.SetBool("waiting",false);
		PlayerPrefsX.SetStringArray("timestamp",new string[]{});
	}

	/// <summary>
	/// With no lives and no infinite window, it stores the refill moment as now plus
	/// fullTimeWaitInMinutes minus the stored "addSeconds". For example, 20 minutes and 90 seconds
	/// gives now + 18.5 min. Scene 1 is loaded in both branches.
	/// </summary>
	void Exit()
	{


		if(livesController.lives ==0 && !CheckInfinite())
		{
			print("set life waiting now");
			livesController.CancelInvoke("GiveLife");
			DateTime time = DateTime.Now;
		
			print(time+" beforeChange");
			time =time.AddMinutes(fullTimeWaitInMinutes);
			
			print(livesController.ts+" livesController ts");
			double addSeconds = PlayerPrefsX.GetIntArray("addSeconds")[0];
			time = time.AddSeconds(-addSeconds);
			PlayerPrefsX.SetStringArray("timestamp",new string[] {time.ToString()});
			
			PlayerPrefsX.SetBool("waiting",true);
			Application.LoadLevel(1);
		}
		else
		{
			Application.LoadLevel(1);
		
		}
	}

	/// <summary>
	/// Ends the lose-popup tween. At zero lives it stores the same refill moment as Exit and loads
	/// scene 1. Otherwise it reloads this level only when shouldReload is set.
	/// </summary>
	void waitForNextLife()
	{
	
		puc.tweenRunning = false;


		if(livesController.lives ==0)
		{
			
			livesController.CancelInvoke("GiveLife");
		
			DateTime time = DateTime.Now;
			time =time.AddMinutes(fullTimeWaitInMinutes);
			
			print(livesController.ts+" livesController ts");
			double addSeconds = PlayerPrefsX.GetIntArray("addSeconds")[0];
			time = time.AddSeconds(-addSeconds);
			PlayerPrefsX.SetStringArray("timestamp",new string[] {time.ToString()});
		
			PlayerPrefsX.SetBool("waiting",true);
			Application.LoadLevel(1);
			return;
		}


				if(shouldReload)
				{
					iTween.Stop ();
			Application.LoadLevel(Application.loadedLevel);


					
				}


	}


	/// <summary>
	/// onupdate callbacks for the ValueTo tweens. They drive the lives bar, the freeze overlay
	/// intensity and the colour-curve saturation.
	/// </summary>
	void tweenOnUpdateCallBack(float newValue)
	{
	  livesFillImage.fillAmount = newValue;
	}

void freezeCallBack(float newValue)
{
	so.intensity = newValue;	
}
void freezeCallBackColor(float newValue)
{
	ccc.saturation = newValue;	
}
	 

}

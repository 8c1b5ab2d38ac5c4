/*
 * Drives the settings panel. Start copies the stored sound, notification and music flags into the
 * on/off button sprites. Each toggle flips its PlayerPrefsX flag and swaps the sprite, and the
 * music toggle also starts or stops playback through SoundControll or MonolithController. Escape
 * closes open credits first and otherwise asks the scene's controller to close settings. Replay
 * and exit reset the time scale and reload through GuiControll.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour {
	public Sprite onImage;
	public Sprite offImage;

	public Image soundOn_btn;
	public Image notifOn_btn;
	public Image musicOn_btn;

	public Text _musicOn_btn;
	public Text _soundOn_btn;
	public Text _notifications_btn;

	GameObject close_btn;

	public GameObject credits;

	private MonolithController _mc;
	private GuiControll _gc;

	/// <summary>
	/// Counts ToggleSounds taps made while cheatOn is false and the popup panel is hidden.
	/// CloseSettings resets it to 0, so the six taps must all come during one opening of the panel.
	/// </summary>
	private int cheat;
	private bool cheatOn;

	private SoundControll _sc;
	private GoogleAnalyticsV4 googleAnalytics;

	// Use this for initialization
	void Start () {
        googleAnalytics = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
		_sc = GameObject.Find ("MusicController").GetComponent<SoundControll> ();
		cheatOn = PlayerPrefsX.GetBool ("cheatOn");
		_gc = GameObject.Find ("GUI_CONTROLLER").GetComponent<GuiControll> ();
		credits.SetActive (false);
		
		bool soundsOn = PlayerPrefsX.GetBool ("SoundsOn");
		if (soundsOn) {
			soundOn_btn.sprite = onImage;
		} else {
			soundOn_btn.sprite = offImage;
		}
		bool notificationsOn = PlayerPrefsX.GetBool ("NotificationsOnNew");
		if (notificationsOn) {
			notifOn_btn.sprite = onImage;
		} else {
			notifOn_btn.sprite = offImage;
		}
		bool musicOn = PlayerPrefsX.GetBool ("MusicOn");
		if (musicOn) {
			musicOn_btn.sprite = onImage;
		} else {
			musicOn_btn.sprite = offImage;
		}
		// _mc stays null when the scene has no object named "monolith". ToggleMusic does its own
		// lookup instead of using _mc.
		GameObject monolith = GameObject.Find("monolith");
		
		if(monolith != null)
			_mc = monolith.GetComponent<MonolithController>();



	}
	public void EmailUs() {
        googleAnalytics.LogScreen("User turned opened feedback");
		string email = "info@puzzle-studio.example";
		string subject = MyEscapeURL("FEEDBACK/SUGGESTION");
		string body = MyEscapeURL("Please Enter your message here\n" + 
			"\n" + 
			"\n" + 
			"\n" + 
			"________\n" + 
			"\n" + 
			"Please Do Not Modify This\n" +
			"\n" + 			
			"Model: " + SystemInfo.deviceModel + "\n" + 			
			"\n" + 			
			"OS: " + SystemInfo.operatingSystem + "\n" + 			
			"\n" + 			
			"________");
		
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}
	
	public void ToggleMusic(){
		bool musicOn = PlayerPrefsX.GetBool ("MusicOn");
		musicOn = !musicOn;
		PlayerPrefsX.SetBool ("MusicOn", musicOn);

		// Turning music on starts the level loops through MonolithController when a monolith
		// exists, and otherwise the menu loop. Turning it off removes the level loop and disables
		// the menu AudioSource.
		if (musicOn) {
			GameObject monolith = GameObject.Find ("monolith");
			if(monolith != null){
				MonolithController mc = monolith.GetComponent<MonolithController>();
				mc.SetMusicLoops();
			}else{
				_sc.StartMenuLoop();
			}
			musicOn_btn.sprite = onImage;
		} else {
			_sc.DissableMusic();
			_sc.StopMenuLoop();
			musicOn_btn.sprite = offImage;
		}
	}

	public void OpenPlockit(){
		Application.OpenURL ("http://puzzle-studio.example");
	}

	public void ToggleSounds(){
		bool popupOn = _mc.popupPannel.activeInHierarchy;
		if (!cheatOn && !popupOn) {
			cheat ++;
		}
		// On the sixth counted tap the panel closes first, which also sets cheat back to 0, and
		// then the gift is given. The sound toggle below still runs for that tap.
		if(cheat == 6){
			CloseSettings();
			cheatOn = PlayerPrefsX.SetBool("cheatOn", true);
			_mc.GiveCheatGift();
		}
		bool soundsOn = PlayerPrefsX.GetBool ("SoundsOn");
		soundsOn = !soundsOn;
		PlayerPrefsX.SetBool ("SoundsOn", soundsOn);
		if (soundsOn) {
			soundOn_btn.sprite = onImage;
		} else {
			soundOn_btn.sprite = offImage;
		}
	}

	public void ToggleSoundsMenu(){
		bool soundsOn = PlayerPrefsX.GetBool ("SoundsOn");
		soundsOn = !soundsOn;
		PlayerPrefsX.SetBool ("SoundsOn", soundsOn);
		if (soundsOn) {
			soundOn_btn.sprite = onImage;
		} else {
			soundOn_btn.sprite = offImage;
		}
	}

	public void OpenPlockIt() {
		Application.OpenURL("http://puzzle-studio.example");
	}

	public void ToggleNotifications(){
		bool notificationsOn = PlayerPrefsX.GetBool ("NotificationsOnNew");
		notificationsOn = !notificationsOn;
		PlayerPrefsX.SetBool ("NotificationsOnNew", notificationsOn);
		if (notificationsOn) {
            googleAnalytics.LogScreen("User turned notifications : on");
			notifOn_btn.sprite = onImage;
		} else {
            googleAnalytics.LogScreen("User turned notifications : off");
			notifOn_btn.sprite = offImage;
		}
	}

	public void Replay(){
		// The time scale returns to 1 before the reload, so the level does not start frozen or
		// slowed.
		Time.timeScale = 1;
		CloseSettings ();
		_gc.ReloadCurrentLevel (false);
	}

	public void ExitToMainMenu(){
		_gc.ReloadCurrentLevel (true);
		Time.timeScale = 1;
		CloseSettings ();

	}

	public void CloseSettings(){
		cheat = 0;
		_mc.CloseSettings ();
	}

	public void GoCredits(){
		credits.SetActive (true);
	}

	public void CloseCredits(){
		print ("CLOSING CREDITS");
		credits.SetActive (false);
	}

	void Update(){
		if (Input.GetKeyUp (KeyCode.Escape)) { 

			// The scene with build index 1 closes through the Canvas MainMenuController, and any
			// other scene closes through the monolith. An open credits panel is always closed
			// first, so leaving credits and then settings takes two presses.
			if (Application.loadedLevel == 1) {
			    
				if(!credits.activeInHierarchy)
					GameObject.Find ("Canvas").GetComponent<MainMenuController>().CloseSettings ();
				else
					CloseCredits();
			}else{
			    if(!credits.activeInHierarchy)
					GameObject.Find ("monolith").GetComponent<MonolithController>().CloseSettings ();
				else
					CloseCredits();
			}
		} 
	}

	string MyEscapeURL (string url) {
		return WWW.EscapeURL(url).Replace("+","%20");
	}

}

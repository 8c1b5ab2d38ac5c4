/*
 * Plays the game's audio from one instance that outlives scene loads. The level music is an
 * instantiated loop object, and only one of those is kept at a time. The menu music is the _as
 * AudioSource, switched on or off by enabling it. Each sound effect is played with iTween.Stab on
 * the caller's GameObject. The effect is skipped when the "SoundsOn" preference is false, and that
 * preference is read again on every call, so a settings toggle takes effect at once.
 */
using UnityEngine;

public class SoundControll : MonoBehaviour {
	public static SoundControll Instance;

	public AudioClip ball_fall_sound;
	public AudioClip menu_movable_sound;
	public AudioClip menu_unlock_sound;
	public AudioClip attention_sound;
	public AudioClip take_star_sound;

	public bool _________________________________________________;

	public AudioClip spinSound;
	public AudioClip[] drag_sounds;
	public AudioClip[] ball_sounds;
	public AudioClip popup_sound;
	public AudioClip popdown_sound;
	public AudioClip freeze_sound;
	public AudioClip rewind_sound;
	public AudioClip _giftSound;
	
	public bool __________________________________________________;
	
	public GameObject _loops_0_20;
	public GameObject _loops_20_40;
	public GameObject _loops_40_60;
	
	public AudioSource _as;
	
	/// <summary>
	/// Each PlayLoops method, StartMenuLoop and DissableMusic destroy the current loop object
	/// first, so two level loops never play together.
	/// </summary>
	GameObject looping_source;

	/// <summary>
	/// Keeps the menu loop silent until StartMenuLoop has checked "MusicOn". A later copy
	/// destroys itself here, before other scripts look it up by name.
	/// </summary>
	void Awake () {
		if (Instance) {
			DestroyImmediate(gameObject);
			return;
		}
		_as.enabled = false;
	}

	/// <summary>
	/// The first instance survives scene loads. Instance is still unset during its Awake.
	/// </summary>
	void Start(){
		if (Instance) 
		{
			DestroyImmediate(gameObject);
		} 
		else 
		{
			DontDestroyOnLoad(gameObject);
			Instance = this;
		}
	}
	
	public void PlayLoops_0_20(){
		if(looping_source != null)
			DestroyImmediate (looping_source);
		looping_source = Instantiate (_loops_0_20) as GameObject;
	}
	public void PlayLoops_20_40(){
		if(looping_source != null)
			DestroyImmediate (looping_source);
		looping_source = Instantiate (_loops_20_40) as GameObject;
	}
	public void PlayLoops_40_60(){
		if(looping_source != null)
			DestroyImmediate (looping_source);
		looping_source = Instantiate (_loops_40_60) as GameObject;
	}

	public void PlayAttentionSound(GameObject go){
		if (!SoundsOn ())
			return;
		// The attention cue plays at volume 2 after a 0.2 s delay, which is louder and later than
		// the other effects.
		iTween.Stab (go, iTween.Hash ("Audioclip", attention_sound, "volume", 2f, "delay", .2f));
	}

	public void PlayBallFallSound(GameObject go){
		if (!SoundsOn ())
			return;
		iTween.Stab (go, iTween.Hash ("Audioclip", ball_fall_sound));
	}
	public void PlayMovableMenuSound(GameObject go){
		if (!SoundsOn ())
			return;
		iTween.Stab (go, iTween.Hash ("Audioclip", menu_movable_sound));
	}
	public void PlayMenuUnlockSound(GameObject go){
		if (!SoundsOn ())
			return;
		iTween.Stab (go, iTween.Hash ("Audioclip", menu_unlock_sound));
	}
	public void PlayWinSound(GameObject go, float pitch = 1f){
		if (!SoundsOn ())
			return;
		// Reuses the unlock clip; only the pitch argument makes it different.
		iTween.Stab (go, iTween.Hash ("Audioclip", menu_unlock_sound, "pitch", pitch));
	}

	public void PlayPopupSound(GameObject go){
		if (!SoundsOn ())
			return;
		iTween.Stab (go, iTween.Hash ("Audioclip", popup_sound, "volume", .4f, "pitch", .6f));
	}

	public void PlayGiftSound(GameObject go){
		if (!SoundsOn ())
			return;
		iTween.Stab (go, iTween.Hash ("Audioclip", _giftSound));
	}

	#region Level && misc

	public void PlayLooseSound(GameObject go){
		if (!SoundsOn ())
			return;
		iTween.Stab (go, iTween.Hash ("Audioclip", popdown_sound, "volume", 1f, "pitch", 1f, "delay", .2f));
	}
	
	public void StartMenuLoop(){
		if(looping_source != null)
			DestroyImmediate (looping_source);

		// The level loop is removed whatever the preference says, but the menu AudioSource is
		// enabled only when MusicOn is true.
		if(PlayerPrefsX.GetBool("MusicOn") == true)
			_as.enabled = true;
	}
	
	public void StopMenuLoop(){
		_as.enabled = false;
	}
	
	public void PlayStarSound(GameObject go){
		if (!SoundsOn ())
			return;
		iTween.Stab(go, iTween.Hash("Audioclip",take_star_sound,"volume",1f,"pitch",2f));
	}
	
	public void PlaySpinSound(GameObject go){
		if (!SoundsOn ())
			return;
		iTween.Stab(go, iTween.Hash("Audioclip",spinSound,"volume",.6f));
	}
	
	public void PlayDragSound(GameObject go){
		if (!SoundsOn ())
			return;
		// Random.Range with int arguments excludes the upper bound, so x can be any index of
		// drag_sounds.
		int x = Random.Range(0, drag_sounds.Length);
		iTween.Stab(go, iTween.Hash("Audioclip",drag_sounds[x],"volume",.5f));

		
		
	}
	
	public void PlayBallSound(GameObject go){
		if (!SoundsOn ())
			return;
		int x = Random.Range(0, ball_sounds.Length);
		iTween.Stab(go, iTween.Hash("Audioclip",ball_sounds[x],"volume",.6f));
	}
	
	public void PlayBallParticleSound(GameObject go){
		if (!SoundsOn ())
			return;
		// Starting at 1 skips ball_sounds[0]. The delay and pitch grow with the index: x = 2 gives
		// a 0.2 s delay and pitch 3.
		int x = Random.Range(1, ball_sounds.Length);
		iTween.Stab(go, iTween.Hash("Audioclip",ball_sounds[x],"delay",x/10f,"pitch", 1+x ,"volume",.6f));

	}
	
	public void PlayFreezeSound(GameObject go){
		if (!SoundsOn ())
			return;
		// Freeze and unfreeze share one clip and differ only by pitch, 1 versus 2.
		iTween.Stab(go, iTween.Hash("Audioclip",freeze_sound,"pitch",1f));
	}
	public void PlayUnFreezeSound(GameObject go){
		if (!SoundsOn ())
			return;
		iTween.Stab(go, iTween.Hash("Audioclip",freeze_sound,"pitch",2f));
	}

	public void PlayRewindSound(GameObject go){
		if (!SoundsOn ())
			return;
		iTween.Stab(go, iTween.Hash("Audioclip",rewind_sound,"pitch",1.4f));
		
	}
	
	/// <summary>
	/// Only the level loop is destroyed and the menu AudioSource is left as it is, which is why
	/// ToggleMusic also calls StopMenuLoop.
	/// </summary>
	public void DissableMusic(){
		if(looping_source != null)
			DestroyImmediate (looping_source);
	}


	bool SoundsOn(){
		bool s_on = PlayerPrefsX.GetBool ("SoundsOn");
		if (s_on)
			return true;
		else
			return false;
	}
	#endregion

}

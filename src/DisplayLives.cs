using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DisplayLives : MonoBehaviour {

	public Transform[] lives;
	public Color32[] lives_colors;
	List<Image> lives_fills;

    int lives_left = 6;

	Image target;
	
	void Awake () {
		lives_fills = new List<Image>();
		foreach (Transform live in lives)
		{
			lives_fills.Add(live.GetChild(0).GetComponent<Image>());
		}
		// This indexes the sixth fill, so lives needs at least six entries.
		target = lives_fills[lives_left-1];
	}

	void Start ()
	{
		SetUpLives();
	}
	
	void SetUpLives()
	{
		// lives_colors must have at least as many entries as lives.
		for (int i=0; i<lives.Length; i++)
		{
			lives_fills[i].color = lives_colors[i];
		}
	}

	// Tween callback that will be called every frame by the tween engine.  This must accept a single parameter of the same type as your tween's value
	void tweenOnUpdateCallBack( float newValue )
	{
		// Only the fill chosen in Awake is tweened.
		target.fillAmount = newValue;
	}
}

using UnityEngine;

/// <summary>
/// The level's fading layer, on "AlphaController".
/// </summary>
public class Level1Tripping : MonoBehaviour {
	public void FadeIn () {
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 1f, "time", 1f));
	}
}

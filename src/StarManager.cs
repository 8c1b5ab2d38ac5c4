/*
 * Lays out one star image per move under this RectTransform, in rows of columnLength, and raises
 * the panel when there are more than ten. Each star is removed with a sound and a punch-scale
 * animation whose completion callback destroys it.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarManager : MonoBehaviour {

	
	public GameObject starPrefab;
	public float star_spaceing = 34F;
	public int columnLength = 10;

	List<GameObject> starlist;
	RectTransform _rt;
	float initYPos;
	
	SoundControll _sc;

	void Awake () {
		_sc = GameObject.Find ("MusicController").GetComponent<SoundControll> ();
		_rt = gameObject.GetComponent<RectTransform> ();
		initYPos = _rt.localPosition.y;
		starlist = new List<GameObject> ();
	}

	public void SetStars(int total_moves){
		// The loop starts at the current child count, so repeated calls only add missing stars.
		// With spacing 34, i = 13 gives row 3 and col 1, so x = 102 and y = -44. Indices 0 to 2
		// get a solid color and later ones 35% alpha.
		for (int i = transform.childCount; i < total_moves; i++) {
			GameObject newStar = Instantiate (starPrefab) as GameObject;
			starlist.Add(newStar);
			newStar.transform.SetParent (this.transform);
			RectTransform new_rt = newStar.GetComponent <RectTransform>();
			new_rt.localScale = Vector3.one;
			Vector3 pos = Vector3.zero;
			int row = i % columnLength;
			int col = i / columnLength;
			pos.y = -10f - ( col * star_spaceing);
			pos.x =  (row) * star_spaceing;
			new_rt.localPosition = pos;
			UnityEngine.UI.Image star_img = newStar.GetComponent<UnityEngine.UI.Image>();
			if(i > 2){
				Color oldColor = star_img.color;
				oldColor.a = .35F;
				
				star_img.color = oldColor;
			}else{
				star_img.color = new Color32(236,156,126,255);
			}
		}
		CheckPositioning (total_moves);
	}
	
	void CheckPositioning(int total_moves){
		Vector3 pos = _rt.localPosition;
		if (total_moves > 10) {
			pos.y = 26f;
		} else {
			pos.y = initYPos;
		}
		_rt.localPosition = pos;
	}

	public void TakeStar(int newMovesCount){

		_sc.PlayStarSound(this.gameObject);
		iTween.PunchScale (transform.GetChild (newMovesCount).gameObject, iTween.Hash ("amount", new Vector3 (1.2f, 1.2f, 1), "time", .5f, "EaseType", "EaseOutQuad", "OnComplete", "DestroyStar", "OnCompleteTarget", this.gameObject, "OnCompleteParams", newMovesCount));


	}
	
	void DestroyStar(int newMovesCount){
		Destroy (transform.GetChild (newMovesCount).gameObject);
		// Destroy takes effect at the end of the frame, so the removed star still counts in
		// childCount; hence the minus one.
		CheckPositioning (transform.childCount - 1);
		
	}
}

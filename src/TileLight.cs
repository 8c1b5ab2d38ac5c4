using UnityEngine;

public class TileLight : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnGUI() {
		// Test button that fades this object in from fully transparent over one second.
		if (GUI.Button(new Rect(0, 0, 200, 50), "TestLiht")) {
			iTween.FadeFrom(gameObject, iTween.Hash("alpha", 0.0f, "time", 1.0f));
		}
	}
}

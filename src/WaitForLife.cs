/*
 * Runs a four-minute countdown once StartCountDown is called, ticking each second and filling the
 * bar toward full.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitForLife : MonoBehaviour {

	public Text timeRemaining;
	public Image fillImage;
	int timeleft;

	void Start () {
		timeleft = 240;
		timeRemaining.text = "4:00";

		fillImage.fillAmount = 0.10f;

	}
	public void StartCountDown() {
		InvokeRepeating("DecreaseTimeLeft", 1, 1);
	}
	void DecreaseTimeLeft(){
		timeleft--;
		timeRemaining.text = Mathf.Floor(timeleft / 60).ToString() +":"+ (timeleft % 60).ToString("00"); 

		// Fill is the elapsed fraction: 60 seconds left gives 0.75. Values up to 0.1 keep the
		// initial bar.
		float val = 1 - (timeleft / 240.0f);
		if (val > 0.1f) {
			fillImage.fillAmount = val;
		}
		if (timeleft <= 0) {
			CancelInvoke("DecreaseTimeLeft");
		}
	}
}

using UnityEngine;
using System;

/// <summary>
/// Kept across scenes. lives is the stored count. After a life is lost, GiveLife runs every
/// second: ts counts the seconds toward the next life (also stored under "addSeconds", which
/// the waiting timestamp takes off) and a life comes back each timeToWait minutes, up to 5.
/// While "waiting", the count goes on from the stored timestamp after a level has cancelled it.
/// </summary>
public class LivesController : MonoBehaviour {
	public int timeToWait = 20;
	public int ts;

	public int lives {
		get { return PlayerPrefsX.GetIntArray("lives")[0]; }
		set { PlayerPrefsX.SetIntArray("lives", new int[]{value}); }
	}

	void Awake () {
		DontDestroyOnLoad(gameObject);
	}

	public int GetTimeToWait () {
		return timeToWait;
	}

	void FixedUpdate () {
		if (PlayerPrefsX.GetBool("waiting") && lives < 5 && !IsInvoking("GiveLife")) {
			double left = (DateTime.Parse(PlayerPrefsX.GetStringArray("timestamp")[0]) - DateTime.Now).TotalSeconds;
			if (left > 0) {
				ts = GetTimeToWait() * 60 - (int)Math.Ceiling(left);
				InvokeRepeating("GiveLife", 1, 1);
			}
		}
	}

	public void TakeLife () {
		lives--;
		PlayerPrefsX.SetStringArray("lastLost", new string[]{DateTime.Now.ToString()});
		if (!IsInvoking("GiveLife")) {
			InvokeRepeating("GiveLife", 1, 1);
		}
	}

	void GiveLife () {
		ts++;
		if (ts >= GetTimeToWait() * 60) {
			ts = 0;
			lives++;
			PlayerPrefsX.SetBool("waiting", false);
			PlayerPrefsX.SetStringArray("timestamp", new string[0]);
			GuiControll.Instance.livesLeft = lives;
			GuiControll.Instance.SetLivesLeft();
		}
		if (lives >= 5) {
			ts = 0;
			CancelInvoke("GiveLife");
		}
		PlayerPrefsX.SetIntArray("addSeconds", new int[]{ts});
	}
}

using UnityEngine;
using System;

/// <summary>
/// Kept across scenes. lives is the stored count. After a life is lost, GiveLife runs every
/// second: ts counts the seconds toward the next life (also stored under "addSeconds", which
/// the waiting timestamp takes off) and a life comes back each timeToWait minutes, up to 5.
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
		}
		if (lives >= 5) {
			ts = 0;
			CancelInvoke("GiveLife");
		}
		PlayerPrefsX.SetIntArray("addSeconds", new int[]{ts});
	}
}

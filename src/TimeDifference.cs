/*
 * Logs each frame the seconds field (0 to 59) of the time left until two minutes after Start.
 */
using UnityEngine;
using System;

public class TimeDifference : MonoBehaviour {

	System.DateTime startTime;
	System.TimeSpan futureTime;
	
	void Start () {
		startTime = DateTime.Now;
	}
	
	void Update () {
		futureTime = startTime.AddMinutes(2) - DateTime.Now;

		print (futureTime.Seconds);
	}
}

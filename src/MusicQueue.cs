/*
 * Plays the shuffled clips back to back without gaps by alternating between two child
 * AudioSources. While one source plays, the next clip is scheduled on the other at the exact DSP
 * time the current clip ends.
 */
using UnityEngine;
using System;


[RequireComponent(typeof(AudioSource))]
public class MusicQueue : MonoBehaviour {

	public AudioClip[] clips;            // Make sure there are at least three clips

	private double nextEventTime;
	private int flip = 0;
	private AudioSource[] audioSources = new AudioSource[2];
	private int currentClip = 0;
	private bool running = false;
	private float volume = 0.35f;              // Make such a quiet noise!
	
	void Start()
	{

		ShuffleArray(clips);  

		flip = UnityEngine.Random.Range(0,audioSources.Length);                            

		for (int i = 0; i < 2; i++)
		{
			GameObject child = new GameObject("Player");
			child.transform.parent = gameObject.transform;
			audioSources[i] = child.AddComponent<AudioSource>();
			audioSources[i].volume = volume;
		}
		
		nextEventTime = AudioSettings.dspTime + 2.0f;
		running = true;
	}
	
	void FixedUpdate()
	{
		if (!running) return;

		double time = AudioSettings.dspTime;
		
		// A clip is queued once the next start is less than a second away; with 30-second clips
		// and a first start at T+2, the second is scheduled for T+32 once dspTime passes T+31.
		if (time + 1.0f > nextEventTime)
		{
			audioSources[flip].clip = clips[currentClip];
			audioSources[flip].PlayScheduled(nextEventTime);

			nextEventTime += audioSources[flip].clip.length;
			flip = 1 - flip;                                      // Pretty slick boolean trick, right?
			currentClip = (currentClip < clips.Length - 1) ? currentClip + 1 : 0;
		}
	}
	
	// This shuffles the array by randomly swapping each element.
	public static void ShuffleArray<T>(T[] arr)
	{
		for (int i = arr.Length - 1; i > 0; i--)
		{
			// Each pass swaps the last unshuffled slot with a random index below it.
			int r = UnityEngine.Random.Range(0,i);
			T tmp = arr[i];
			arr[i] = arr[r];
			arr[r] = tmp;
		}
	}
}

using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicController : MonoBehaviour {
	

	/// <summary>
	/// Background loop clips assigned in the inspector.
	/// </summary>
	public AudioClip[] _bgloops;
	
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void GetRandomSound () {
		
	}
}

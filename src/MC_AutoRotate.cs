using UnityEngine;

public class MC_AutoRotate : MonoBehaviour {

	public Vector3 rotation;

	// Update is called once per frame
	void Update () {
		// Rotation is in degrees per second about world axes; deltaTime keeps the speed
		// independent of frame rate.
		transform.Rotate(rotation * Time.deltaTime, Space.World);
	}
}

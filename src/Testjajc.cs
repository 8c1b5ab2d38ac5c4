/*
 * Lets the arrow keys push this object's rigidbody: each key press applies one unit impulse along
 * a world axis, with up and down mapped to forward and back.
 */
using UnityEngine;

public class Testjajc : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.UpArrow)) {
			gameObject.rigidbody.AddForce(Vector3.forward, ForceMode.Impulse);
		}
		if (Input.GetKeyDown(KeyCode.DownArrow)) {
			gameObject.rigidbody.AddForce(Vector3.back, ForceMode.Impulse);
		}
		if (Input.GetKeyDown(KeyCode.LeftArrow)) {
			gameObject.rigidbody.AddForce(Vector3.left, ForceMode.Impulse);
		}
		if (Input.GetKeyDown(KeyCode.RightArrow)) {
			gameObject.rigidbody.AddForce(Vector3.right, ForceMode.Impulse);
		}
	}
}

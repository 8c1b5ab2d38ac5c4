/*
 * Destroys its own GameObject two seconds after Start, through Invoke.
 */
using UnityEngine;

public class SelfDestruct : MonoBehaviour {

	private float selfDestructTime = 2;


	// Use this for initialization
	void Start () {
		Invoke("DestroyMe", selfDestructTime);
	}
	
	private void DestroyMe(){
		Destroy(this.gameObject);
	}
}

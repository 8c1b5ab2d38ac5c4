/*
 * Data holder for a target Transform, a position and a float rotation.
 */
using UnityEngine;

public class RewinderElement : MonoBehaviour {
	
	
	public Transform target;
	public Vector3 pos;
	public float rot;
	
}

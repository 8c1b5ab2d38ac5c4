/*
 * Orbits the camera around target while the left mouse button is held, but only when the press
 * began over empty space, because dragging turns on only if a 100-unit raycast from the cursor
 * hits nothing. Yaw and pitch are kept in x and y, seeded from the starting rotation. Each frame
 * the camera is placed at distance behind target along that rotation.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Orbit with zoom")]
public class MouseOrbitImproved : MonoBehaviour {
	public LayerMask checkLayer;
	public bool dragging;
	public Transform target;
	public float distance = 5f;
	public float xSpeed = 120.0f;
	public float ySpeed = 120.0f;
	
	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;
	
	public float distanceMin = .5f;
	public float distanceMax = 15f;
	
	private float x = 0.0f;
	private float y = 0.0f;
	
	// Use this for initialization
	void Start () {
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		
		// Make the rigid body not change rotation
		if (rigidbody)
		{
			rigidbody.freezeRotation = true;
		}
	}

	
	void LateUpdate () {
		
		if(Input.GetMouseButtonDown(0))
		{
			if (!dragging) {
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				bool hitSomething = Physics.Raycast(ray, out hit,100);
				if (!hitSomething) {
					dragging = true;
				}
			}
		}
		
		
		
		if (target && dragging)
		{
			// Horizontal speed is multiplied by distance, so a camera that is farther out turns
			// faster for the same mouse movement.
			x += Input.GetAxis("Mouse X") * xSpeed * distance * 0.02f;
			y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
			
			y = ClampAngle(y, yMinLimit, yMaxLimit);
			
			Quaternion rotation = Quaternion.Euler(y, x, 0);
			
			distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") *5, distanceMin, distanceMax);
			
			
			RaycastHit hit2;
			// If geometry lies between target and camera, the camera is pulled in to the hit
			// distance, in front of it.
			if (Physics.Linecast (target.position, transform.position, out hit2)) {
				distance =hit2.distance;
			}
			Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
			// With an identity rotation and distance 5, the camera sits 5 units behind target
			// along the world z axis.
			Vector3 position = rotation * negDistance + target.position;
			
			transform.rotation = rotation;
			transform.position = position;
		}
		if (Input.GetMouseButtonUp(0)) {
			dragging = false;		
		}
	}
	
	public static float ClampAngle(float angle, float min, float max)
	{
		// Only one full turn is taken off before the pitch is held to min..max; for example, -370
		// with limits -20..80 becomes -10.
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}

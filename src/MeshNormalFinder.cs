/*
 * Casts a ray down up to one unit onto the Block layer to read the surface normal below the
 * object. OnDrawGizmos draws that normal in red and stores it, and GetUpperNormal returns it, or
 * zero when nothing is hit.
 */
using UnityEngine;

public class MeshNormalFinder : MonoBehaviour {

	public Vector3 _upperNormal;

	LayerMask maskCheck;

	void Awake()
	{
		maskCheck = LayerMask.GetMask("Block");
	}

	void OnDrawGizmos()
	{
		Vector3 rayPos = this.transform.position;
		Vector3 rayDir = Vector3.up;

		rayPos = this.transform.position;
		rayDir = Vector3.down;

		RaycastHit hit;

		if(Physics.Raycast(rayPos, rayDir, out hit, 1f, maskCheck))
		{
		    Debug.DrawRay(hit.point, hit.normal, Color.red);
	      _upperNormal = hit.normal;
		}


	}

	public Vector3 GetUpperNormal()
	{
		Vector3 rayPos = this.transform.position;
		Vector3 rayDir = Vector3.up;
		rayPos = this.transform.position;
		rayDir = Vector3.down;

		RaycastHit hit;

		if(Physics.Raycast(rayPos, rayDir, out hit, 1f, maskCheck))
		{
			return hit.normal;
		}else{
			return Vector3.zero;
		}
	}
}

/*
 * Draws a debug path in the editor. It casts straight down onto the Block layer from one unit
 * below the object and lifts the hit point half a unit. It then casts once along the normal that
 * MeshNormalFinder gave at Start, and joins the collected points with white lines.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainTracer : MonoBehaviour {

  public MeshNormalFinder meshNormalFinder;

  public static bool draw = false;

  Vector3 _myNormal;
  LayerMask maskCheck;

  void Start()
  {
  	maskCheck = LayerMask.GetMask("Block");
  	_myNormal = meshNormalFinder.GetUpperNormal();
  }

  List<Vector3> drawPoints;

  void OnDrawGizmos()
  {
  	drawPoints = new List<Vector3>();

  	Vector3 startPos = this.transform.position;
  	startPos.y--;


  	drawPoints.Add(startPos);

  	Vector3 dir = Vector3.down;
  	RaycastHit hit;
  	if(Physics.Raycast(startPos, dir, out hit, Mathf.Infinity, maskCheck))
  	{
  		float dis = Mathf.Abs(startPos.y - hit.point.y);
  		if(dis > 0)
  		{
  			Vector3 nextPoint = hit.point + Vector3.up * 0.5f;
  			CalculateNextPoint(nextPoint);
  		}
  	}

  	for(int i = 0 ; i < drawPoints.Count -1; i++)
  	{
  		Debug.DrawLine(drawPoints[i], drawPoints[i+1], Color.white);
  	}
  }

  void CalculateNextPoint(Vector3 startPos)
  {
  		Vector3 currPoint = startPos;
  		Vector3 dir = _myNormal;
  		// Each call flips the stored normal's y sign, so successive gizmo passes cast along
  		// alternating directions.
  		_myNormal.y *= -1;
  		RaycastHit hit;

  		if(Physics.Raycast(currPoint, dir, out hit, Mathf.Infinity, maskCheck))
  		{
  			float dis = Mathf.Abs(currPoint.y - hit.point.y);
  			if(dis > 0)
  			{
  				Vector3 nextPoint = hit.point + Vector3.up * 0.5f;
  				drawPoints.Add(startPos);
  				drawPoints.Add(nextPoint);
  			}
  		}
  }
}

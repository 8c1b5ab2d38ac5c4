/*
 * Colours a UI graphic's vertices with a vertical gradient, from bottomColor at the lowest vertex
 * to topColor at the highest, blending each vertex by its height. getColorAt samples a separate
 * multi-point ramp from _colorPoints, and LockLevel sets both ends of the gradient to lockedColor.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[AddComponentMenu("UI/Effects/Gradient")]
public class MultiGradient : BaseVertexEffect {
	[SerializeField]
	public Color32[] _colorPoints;
	
	
	List<UIVertex> vList;
	[SerializeField]
	public Color32 topColor = Color.white;

	[SerializeField]
	public Color32 bottomColor = Color.black;
	
	[SerializeField]
	public Color32 lockedColor = Color.gray;
	
	public override void ModifyVertices(List<UIVertex> vertexList) {
		
		
		if (!IsActive())
			return;
		
		vList = vertexList;
		
		
		
		int count = vertexList.Count;
		float bottomY, topY;
		int i;
		
		UIVertex vt;
		
		
		// Vertex 0 seeds both extremes, and indices 0 to 3 are read directly below, so the list
		// needs at least four vertices.
		bottomY = vertexList [0].position.y;
		
		topY = vertexList [0].position.y;
		
		for (i = 1; i < count; i++) {
			float y = vertexList [i].position.y;
			if (y > topY) {
				topY = y;
			} else if (y < bottomY) {
				bottomY = y;
			}
		}
		
		float uiElementHeight = topY - bottomY;
		
		vt = vertexList [0];
		// With bottomY 0 and topY 100, a vertex at y 25 gets the colour a quarter of the way from
		// bottomColor to topColor.
		vt.color = Color32.Lerp(bottomColor, topColor, (vt.position.y - bottomY) / uiElementHeight);
		vertexList[0] = vt;
		
		vt = vertexList [1];
		vt.color = Color32.Lerp(bottomColor, topColor, (vt.position.y - bottomY) / uiElementHeight);
		vertexList[1] = vt;
		
		vt = vertexList [2];
		vt.color = Color32.Lerp(bottomColor, topColor, (vt.position.y - bottomY) / uiElementHeight);
		vertexList[2] = vt;
		
		vt = vertexList [3];
		vt.color = Color32.Lerp(bottomColor, topColor, (vt.position.y - bottomY) / uiElementHeight);
		vertexList[3] = vt;
		
		for (i = 4; i < count; i++) {
			vt = vertexList [i];
			vt.color = Color32.Lerp(bottomColor, topColor, (vt.position.y - bottomY) / uiElementHeight);
			vertexList[i] = vt;
		}
		Debug.LogWarning(vertexList.Count);
	}

	/// <summary>
	/// The colour at p along _colorPoints, p held to 0..1; for example, with three points 0.75 is
	/// half way between the second and the third.
	/// </summary>
	public Color32 getColorAt(float p) {
		p = Mathf.Clamp01(p) * (_colorPoints.Length - 1);
		// Min keeps i at the second-to-last index or below: with three points and p at 1, p
		// becomes 2 and i stays 1, giving the last colour at weight 1.
		int i = (int)Mathf.Min(Mathf.Floor(p), _colorPoints.Length - 2);
		return Color32.Lerp(_colorPoints[i], _colorPoints[i + 1], p - i);
	}

	/// <summary>
	/// The locked panel takes lockedColor from bottom to top.
	/// </summary>
	public void LockLevel() {
		// The new colours appear only when ModifyVertices next runs, since nothing here requests a
		// rebuild.
		topColor = lockedColor;
		bottomColor = lockedColor;
	}


	
	

	
}

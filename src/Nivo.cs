/*
 * Sets the shader float _max to nl plus 2 on the shared material of each direct child that has a
 * renderer.
 */
using UnityEngine;

public class Nivo : MonoBehaviour {
	public bool ignoreMouse;
	public int nivoIndex;
	public int colorIndex;
	public Color baseColor;
	public Color toColor;

	public void SetUpShader( float nl = 0) {
		foreach(Transform child in transform) {
			if (child.renderer != null)
				child.renderer.sharedMaterial.SetFloat("_max",nl +2);

		}
	}
}

/*
 * Paints every vertex of this object's mesh green once at start, writing the colours back through
 * the mesh's colours array.
 */
using UnityEngine;

public class MeshColor: MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;
		Color[] colors = new Color[vertices.Length];
		
		for(int i=0; i < vertices.Length; i++) {
			colors[i] = Color.Lerp(Color.green, Color.green, vertices[i].y);
		}
		mesh.colors = colors;
	}
	
}

/*
 * Merges several MeshFilters into one skinned mesh on this object. Each source becomes a bone with
 * an identity bind pose, and every one of its vertices is weighted fully to that bone. The source
 * renderers are then hidden. Start first sums the array sizes, then copies the data using running
 * offsets.
 */
using UnityEngine;

public class MeshMerger : MonoBehaviour {
	
	public MeshFilter[] meshFilters ;
	public Material material;
	
	// Use this for initialization
	void Start () {
		// With no filters assigned in the Inspector, every MeshFilter on this object and its
		// children is gathered instead.
		if(meshFilters.Length == 0)
		{
			var filters = GetComponentsInChildren(typeof(MeshFilter));
			meshFilters = new MeshFilter[filters.Length];
			int j = 0;
			foreach(Component filter in filters)
			{
				meshFilters[j++] = (MeshFilter)filter;
			}
			
		}
		
		int vertCount = 0;
		int normalCount = 0;
		int trianglesCount = 0;
		int uvCount = 0;
		foreach(MeshFilter filter in meshFilters)
		{
			vertCount += filter.mesh.vertices.Length;
			normalCount += filter.mesh.normals.Length;
			trianglesCount += filter.mesh.triangles.Length;
			uvCount += filter.mesh.uv.Length;
			// The first source's material is used for the merged mesh when none is assigned.
			if(material == null)
			{	
				material = filter.gameObject.renderer.material;
			}
		}
		
		Vector3[] vertices = new Vector3[vertCount];
		Vector3[] normals = new Vector3[normalCount];
		
		Transform[] bones = new Transform[meshFilters.Length];
		Matrix4x4[] bindPoses = new Matrix4x4[meshFilters.Length];
	    BoneWeight[] weights = new BoneWeight[vertCount];
		
		
		int[] triangles = new int[trianglesCount];
		Vector2[] uvs = new Vector2[uvCount];
		
		
		int vertOffset = 0;
		int normalOffset = 0;
		int trianglesOffset = 0;
		int uvOffset = 0;
		int boneOffset = 0;
		
		foreach(MeshFilter filter in meshFilters)
		{
			foreach(int i in filter.mesh.triangles)
			{
				// Indices are shifted past the vertices already copied: if a 4-vertex mesh came
				// first, index 2 of the next mesh becomes 6.
				triangles[trianglesOffset++] = i + vertOffset;
			}
			bones[boneOffset] = filter.transform;
			bindPoses[boneOffset] = Matrix4x4.identity;
			foreach(Vector3 vert in filter.mesh.vertices)
			{
				weights[vertOffset].weight0 = 1.0f; 
				weights[vertOffset].boneIndex0 = boneOffset;
				vertices[vertOffset++] = vert;
			}
			foreach(Vector3 normal in filter.mesh.normals)
			{
				normals[normalOffset++] = normal;
			}
			foreach(Vector2 uv in filter.mesh.uv)
			{
				uvs[uvOffset++] = uv;
			}
			
			++boneOffset;
			
			MeshRenderer found = filter.gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
			if(found)
			{
				found.enabled = false;//disable the mesh renderers of the mesh
			}
		}
		Mesh newMesh = new Mesh();
		newMesh.name = gameObject.name;
		newMesh.vertices = vertices;
		newMesh.normals = normals;
		newMesh.boneWeights = weights;
		newMesh.uv = uvs;
		newMesh.triangles = triangles;
		newMesh.bindposes = bindPoses;
		
		SkinnedMeshRenderer smr = gameObject.AddComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		smr.sharedMesh = newMesh;
		smr.bones = bones;
		renderer.material = material;
	}
}

/*
 * Once updateMaterials is set, moves every grandchild of this object to a random point within 50
 * units and clears the first material slot of each.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class Importer: MonoBehaviour {
	
	public bool updateMaterials = false;
	private bool updatedMaterials = false;

	void OnGUI () { 	
		
		if(updateMaterials && !updatedMaterials)
		{
			Debug.Log("ok");
			foreach(Transform child in transform)
			{
				foreach (Transform mycar in child)
				{
					mycar.position = Random.insideUnitSphere * 50;
					Material[] materials = mycar.gameObject.renderer.materials;
					materials[0] = null;
					mycar.gameObject.renderer.materials = materials;
				}
			}
			// This latch keeps the pass from repeating on later OnGUI calls.
			updatedMaterials = true;
		}

	
	}
	
	
}

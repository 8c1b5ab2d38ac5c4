/*
 * On a left click, disables this object's collider and spawns four particle prefabs within one
 * unit of it. Each one is pushed outward by an explosion force centred here, and this object is
 * deactivated.
 */
using UnityEngine;

public class TestExplosion : MonoBehaviour {

    public GameObject _particle;
    Rigidbody _rb;

	void Start () {
        _rb = gameObject.GetComponent<Rigidbody>();
        }

    // Update is called once per frame
    void Update () {
        if (Input.GetMouseButtonDown(0))
        {
            ExplodeIt();
        }
	}

    void ExplodeIt()
    {
        gameObject.GetComponent<Collider>().enabled = false;

        for (int i = 0; i < 4; i++)
        {
            GameObject temp = Instantiate(_particle) as GameObject;
            temp.transform.position = transform.position + Random.insideUnitSphere;
            temp.GetComponent<Rigidbody>().AddExplosionForce(100, transform.position, 2, 0);
            gameObject.SetActive(false);
            }
    }
}

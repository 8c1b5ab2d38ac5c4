/*
 * A collectible that turns to face away from the wall it sits against and copies the ball's
 * material onto its first child. When the ball hits it, the ball is hidden, the monolith
 * controller awards a gift, and the gift's animation starts. Awake looks up both controllers by
 * object name, so Start and collisions rely on those objects existing.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Gift : MonoBehaviour {
	Animator _animator;
	MonolithController _mc;
	PopupController _puc;
	string[] gifts;

	void Awake () {
		gifts = new string[] {"FREEZE", "REWIND", "INSTANT", "LIVES"};
		_animator = gameObject.GetComponent<Animator>();
		// The animator stays off until a ball collides, so the gift stays still until then.
		_animator.enabled = false;
		_mc = GameObject.Find("monolith").GetComponent<MonolithController>();
		_puc = GameObject.Find("PopUp").GetComponent<PopupController>();
	}

	void Start () {
		// POSITION GIFT NEXT TO WALL - REROTATE IT CORRECTLY
		float x = transform.localPosition.x;
		float z = transform.localPosition.z;

		// A local x or z of exactly 1.5 or -1.5 marks a wall slot; if both axes match, the z
		// checks run last and set the final rotation.
		if (Mathf.Abs(x) == 1.5f || Mathf.Abs(z) == 1.5f) {
			if (x == 1.5f) {
				transform.localRotation = Quaternion.Euler(0f, 180f ,0f);
			}
			if (x == -1.5f) {
				transform.localRotation = Quaternion.Euler(0f, 0f ,0f);
			}
			if (z == 1.5f) {
				transform.localRotation = Quaternion.Euler(0f, 90f ,0f);
			}
			if (z == -1.5f) {
				transform.localRotation = Quaternion.Euler(0f, 270f ,0f);
			}
		}

		var ball = gameObject.transform.GetChild(0).gameObject;
		ball.renderer.material = _mc.ball.renderer.material;
	}

	void OnCollisionEnter(Collision col) {
		if (col.collider.gameObject.name == "ball") {
			col.collider.gameObject.SetActive(false);
			_mc.GiveGift();
			_animator.enabled = true;
		}
	}
}

/*
 * Makes a block clickable so that it slides one step along moveDirection, turned by its parent
 * level's rotation. On start it finds the time, sound and monolith controllers by object name,
 * registers itself in the monolith's dynamicBlocks and attaches itself to a level through
 * ParentMe. A finger-up on the block moves it only when the monolith is idle, in play and has its
 * rotator enabled, and only if hit_block finds nothing ahead. MoveMe then records a rewind entry,
 * spends a move and tweens the block, calling SetDynamicParents on the monolith when the tween is
 * done.
 */
using UnityEngine;

public class MovableBlock : MonoBehaviour {
	
	public LayerMask checkLayer;
	public LayerMask checkHitlayer;
	private MonolithController _mc;
	private GameObject arrow;
	public Vector3 moveDirection;
	
	private SoundControll _sc;
	private TimeRewind _tr;

	void Start () {
		_tr = GameObject.Find("TimeController").GetComponent<TimeRewind>();
		_sc = GameObject.Find("MusicController").GetComponent<SoundControll>();
		_mc = GameObject.Find("monolith").GetComponent<MonolithController>();
		_mc.dynamicBlocks.Add(this.gameObject);
		arrow = transform.GetChild(0).gameObject;
		if (moveDirection == Vector3.zero)
			Debug.LogError(this.gameObject.name + " direction vectopr not set");
		// Any mask set in the inspector is replaced here, so the path check always looks at the
		// Block, Danger and Default layers.
		checkHitlayer = (1 << LayerMask.NameToLayer("Block") |1 << LayerMask.NameToLayer("Danger") | 1 << LayerMask.NameToLayer("Default"));
		ParentMe();
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 dir = transform.parent.rotation * moveDirection;
		Debug.DrawRay (transform.position,dir,Color.red);
		
		Vector3 transformedDir = transform.InverseTransformDirection(moveDirection);
		
		Debug.DrawRay (transform.position + Vector3.Normalize(transformedDir)/1.9f,moveDirection ,Color.green);
		
	}
	
	void OnCollisionEnter(Collision col) {
		if (col.gameObject.gameObject.name == "ball") {
			Vector3 dir = transform.parent.rotation * moveDirection;
			Vector3 transformedDir = transform.InverseTransformDirection(moveDirection);
			GameObject ball = col.gameObject;
			// The ball is exploded only if it is rising, the block pushes upward in world space
			// and the two centres are less than one unit apart.
			if (col.gameObject.gameObject.rigidbody.velocity.y > 0 && dir.y > 0f && Vector3.Distance(ball.transform.position,transform.position) < 1.0f) {
				col.gameObject.gameObject.GetComponent<Ball>().ExternalExplode();
			}
		}
	}
	
	void OnFingerUp(FingerUpEvent e) {
		if (_mc.moving == false && _mc.GameOn && _mc._rotator.enabled == true) {
			Ray ray = Camera.main.ScreenPointToRay(e.Position);
			RaycastHit hit;
			bool hitSomething = Physics.Raycast(ray, out hit,100,checkLayer);
		

			if (hitSomething && hit.collider.gameObject == this.gameObject) {
				if (hit_block() == false) {
					_mc.dragging = false;
					_mc.target = null;
					MoveMe();
				}
			}
		}
	}
	
	bool hit_block() {
		RaycastHit hit;
		Vector3 dir = transform.parent.rotation * moveDirection;
		Ray ray = new Ray(transform.position,dir);
		// The block counts as blocked if anything on checkHitlayer lies within 1.25 units along
		// its world move direction.
		if (Physics.Raycast(ray,out hit,1.25f,checkHitlayer)) return true;
		return false;
	}
	
	void MoveMe () {
		// Get scene parent obj
		Transform parentZeroMovable = transform.parent.parent;
		Vector3 parentZeroMovablePosition = new Vector3(parentZeroMovable.position.x,transform.position.y,parentZeroMovable.transform.position.z);
		
		// Compute scene object move direction
		Vector3 moveMe = transform.parent.rotation * moveDirection;
		
		// Y is taken from the block itself, so this is the horizontal distance from the
		// grandparent's position.
		float distToCore = Vector3.Distance(parentZeroMovablePosition,transform.position);
		
		if (distToCore < 2.5f ) {
			if (transform.position.y < _mc.nivoji[0].transform.position.y+1) {
				_mc.dragging = false;
				_mc.target = null;
				_mc.GameOn = false;
				_tr.AddElement(this.gameObject,Quaternion.identity,Quaternion.identity,_mc.ball.transform.position,_mc.ball.transform.position,true,transform.position,transform.position + moveMe,_mc.movesLeft);
				_mc.TakeMove();
				_mc.canRewind = true;
				_mc.movable_moving = true;
				iTween.MoveTo(this.gameObject,iTween.Hash("position",transform.position + moveMe,"time",0.2f,"isLocal",false,"OnComplete","SetDynamicParents","OnCompleteTarget",_mc.gameObject));
				_sc.PlayMovableMenuSound(this.gameObject);
				return;
			}
		}
		Debug.LogWarning(distToCore);
	}
	
	public void ParentMe() {
		// For example, with four levels and y = 1.3, the floor is 1, and 1 minus 3 gives -2, so
		// the index is 2. Any block at or above one unit over level 0 is sent to index 0.
		float parentZero =  Mathf.Abs(Mathf.Floor(transform.position.y) - (_mc.nivoji.Length-1));
		int nivoIndex = (int) parentZero;
		if (transform.position.y >= _mc.nivoji[0].transform.position.y+1) nivoIndex = 0;
		
		if (_mc.nivoji[nivoIndex]) {
			this.transform.parent = _mc.nivoji[nivoIndex].transform;
		}
	}
}

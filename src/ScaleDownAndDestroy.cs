/*
 * Animates its GameObject away and then destroys it. KillMe punches the scale, and after one
 * second shrinks it to zero while rotating about y; the shrink's OnComplete calls DestroyMe.
 */
using UnityEngine;

public class ScaleDownAndDestroy : MonoBehaviour {
	
public void KillMe(){
	
	iTween.PunchScale(this.gameObject, iTween.Hash("amount", Vector3.one, "time", 1.5f, "EaseType", "EaseOutQuad"));
	iTween.ScaleTo(this.gameObject, iTween.Hash("scale", Vector3.zero, "time", 2f, "EaseType", "EaseOutElastic" , "OnComplete" , "DestroyMe", "OnCompletTarget",this.gameObject, "delay" , 1f));
	iTween.RotateBy(this.gameObject, iTween.Hash("y", 3, "time", 2f, "delay" , 1f));
		
	}

private void DestroyMe(){
	
	Destroy(this.gameObject);
}
}

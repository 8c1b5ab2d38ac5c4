/*
 * Keeps the button, its image and the text hidden until the animation calls AnimationFinnished,
 * which reveals them and deactivates the ball.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuBall : MonoBehaviour {

	public GameObject _btn;
	public GameObject _btnImage;
	public GameObject textAnim;


	void Start () 
	{
		_btn.SetActive(false);
		textAnim.SetActive(false);
		_btnImage.GetComponent<Image>().enabled = false;
	}

	public void AnimationFinnished()
	{
		_btn.SetActive(true);
		_btnImage.GetComponent<Image>().enabled = true;
		textAnim.SetActive(true);
		this.gameObject.SetActive(false);

	}


}

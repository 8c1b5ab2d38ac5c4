/*
 * Receives pointer enter and exit events for a UI element; both handlers have empty bodies.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class eventButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public Text _targetText;
	public bool switched = false;

	public void OnPointerEnter(PointerEventData eventData)
	{
	}
	public void OnPointerExit(PointerEventData eventData)
	{
	}
}

/*
 * At startup, scales the EventSystem drag threshold by screen DPI with integer maths: 6 at 210
 * DPI, 12 at 420 DPI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragCorrector : MonoBehaviour {

	public int dragTH;
	public int baseTH = 6;
	public int basePPI = 210;
	
	// Use this for initialization
	void Start () {
        dragTH = baseTH * (int)Screen.dpi/basePPI;
		EventSystem ev = GetComponent<EventSystem>();
        if(ev)
        ev.pixelDragThreshold = dragTH;
	}
}

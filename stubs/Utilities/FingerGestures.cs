// Replacement for the FingerGestures input library: each frame it reads the engine's pointer and
// sends OnFingerDown, OnDrag, OnSwipe and OnFingerUp to the active objects. A drag starts once
// the finger moves past the DragRecognizer's tolerance; a swipe is judged on release by the
// SwipeRecognizer's distance, velocity and deviation, in inches through Screen.dpi. Both
// recognizers sit on the same object as this component.
using System;
using System.Linq;
using UnityEngine;

public class FingerGestures : MonoBehaviour {
	public enum SwipeDirection { Right, Left, Up, Down }

	Vector2 start, last;
	float startTime;
	bool down, dragging;

	void Update() {
		Vector2 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0)) {
			down = true;
			dragging = false;
			start = last = pos;
			startTime = Time.unscaledTime;
			Broadcast("OnFingerDown", new FingerDownEvent { Position = pos });
		} else if (down && Input.GetMouseButton(0)) {
			DragRecognizer drag = GetComponent<DragRecognizer>();
			if (drag && (pos - start).magnitude > drag.MoveTolerance * Screen.dpi) dragging = true;
			if (dragging && (pos - last).magnitude > 0) Broadcast("OnDrag", new DragGesture { Position = pos, DeltaMove = pos - last });
			last = pos;
		}
		if (down && Input.GetMouseButtonUp(0)) {
			down = false;
			SwipeRecognizer swipe = GetComponent<SwipeRecognizer>();
			Vector2 move = pos - start;
			float inches = move.magnitude / Screen.dpi, seconds = Math.Max(Time.unscaledTime - startTime, 1e-4f);
			float angle = (float)(Math.Atan2(move.y, move.x) * 180 / Math.PI);
			int quarter = (int)Math.Round(angle / 90);
			SwipeDirection dir = quarter == 0 ? SwipeDirection.Right : quarter == 1 ? SwipeDirection.Up : quarter == -1 ? SwipeDirection.Down : SwipeDirection.Left;
			if (swipe && inches >= swipe.MinDistance && (swipe.MaxDistance <= 0 || inches <= swipe.MaxDistance)
				&& inches / seconds >= swipe.MinVelocity && Math.Abs(angle - quarter * 90) <= swipe.MaxDeviation)
				Broadcast("OnSwipe", new SwipeGesture { Direction = dir });
			Broadcast("OnFingerUp", new FingerUpEvent { Position = pos });
		}
	}

	static void Broadcast(string message, object gesture) {
		foreach (GameObject go in Host.objects.ToArray()) go.SendMessage(message, gesture);
	}
}

public class FingerDownEvent {
	public Vector2 Position;
}

public class FingerUpEvent {
	public Vector2 Position;
}

public class DragGesture {
	public Vector2 Position, DeltaMove;
}

public class SwipeGesture {
	public FingerGestures.SwipeDirection Direction;
}

public class DragRecognizer : MonoBehaviour {
	public int RequiredFingerCount = 1;
	public bool IsExclusive;
	public float MoveTolerance = 0.5f;
}

public class SwipeRecognizer : MonoBehaviour {
	public int RequiredFingerCount = 1;
	public float MinDistance = 1, MaxDistance, MinVelocity = 2, MaxDeviation = 25;
}

using System;
using UnityEngine;

/// <summary>The player's finger on the screen, one engine frame per step.</summary>
public static class Finger {
	/// <summary>Where a world point shows on the screen through the main camera.</summary>
	public static Vector3 ScreenOf(Vector3 world) {
		Transform cam = Camera.main.transform;
		Vector3 local = Quaternion.Inverse(cam.rotation) * (world - cam.position);
		float h = (float)Math.Tan(Camera.main.fieldOfView * Math.PI / 360), aspect = (float)Screen.width / Screen.height;
		return new Vector3((local.x / (local.z * h * aspect) + 1) * Screen.width / 2, (local.y / (local.z * h) + 1) * Screen.height / 2, 0);
	}

	public static void Drag(Vector3 from, Vector3 to, int steps = 20) {
		Host.Pointer(from, true);
		Host.Frame();
		for (int i = 1; i <= steps; i++) {
			Host.Pointer(Vector3.Lerp(from, to, (float)i / steps), true);
			Host.Frame();
		}
		Host.Pointer(to, false);
		Host.Frame();
	}

	public static void Tap(Vector3 at) => Drag(at, at, 0);
}

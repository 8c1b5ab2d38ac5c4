// Stand-ins for outside components with nothing to compute here: GoogleAnalyticsV4 (analytics,
// LogScreen writes the line to the log and the component stays across scenes) and the image
// effects Kino.AnalogGlitch, ScreenOverlay and ColorCorrectionCurves, which hold their values.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour {
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
	public void LogScreen(string title) {
		Debug.Log("[analytics] " + title);
	}
}

public class ScreenOverlay : MonoBehaviour {
	public float intensity;
}

public class ColorCorrectionCurves : MonoBehaviour {
	public float saturation = 1;
}

namespace Kino {
	public class AnalogGlitch : MonoBehaviour { }
}

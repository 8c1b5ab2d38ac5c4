using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game as the player does, from scene 0, and plays level 1 once: picks it in the
/// menu (a first run opens it without the level-start popup), turns the top ring a quarter turn
/// and, as physics would, lets the ball drop below the tower; then restarts the level and
/// presses start.
/// </summary>
public static class Program {
	public static void Main() {
		Scenes.Register();
		Host.Load(0);
		Host.Run(1);
		MarchMenuButton[] buttons = GameObject.Find("Canvas/content").transform.Cast<Transform>()
			.Select(t => t.GetComponent<MarchMenuButton>()).Where(b => b != null).ToArray();
		Report("menu", buttons.Length + " level buttons, open: " + string.Join(", ", buttons.Where(b => b.transform.GetChild(0).gameObject.activeSelf)
			.Select(b => b.transform.GetChild(0).GetChild(2).GetComponent<Text>().text)) + "; lives " + GameObject.Find("Lives_Header/lives_txt").GetComponent<Text>().text);

		buttons[0].GetComponent<Button>().onClick.Invoke();
		Host.Run(4);
		MonolithController level = GameObject.Find("monolith").GetComponent<MonolithController>();
		Report("level " + level.currentLevel, "popup open " + level.popupPannel.activeSelf + ", moves " + level.movesLeft + ", stars shown " + GameObject.Find("DefaultCanvas/header/Stars").transform.childCount);

		Transform ring = level.nivoji[0];
		Vector3 front = Finger.ScreenOf(ring.position + new Vector3(0, 0.5f, -2));
		float before = ring.localEulerAngles.y;
		Finger.Drag(front + new Vector3(160, 0, 0), front - new Vector3(180, 0, 0), 17);
		Host.Run(2);
		Report("turn", "top ring from " + before + " to " + ring.localEulerAngles.y + " degrees, moves left " + level.movesLeft);

		level.ball.transform.position = new Vector3(0.5f, -1, 0.5f);
		Host.Run(2);
		PopupController popup = level.puc;
		Report("win", "popup " + popup._cState + ", stars won " + popup.stars.Count(s => s.activeSelf)
			+ ", completed_levels [" + string.Join(", ", PlayerPrefsX.GetIntArray("completed_levels")) + "]"
			+ ", levels_started [" + string.Join(", ", PlayerPrefsX.GetIntArray("levels_started").Take(3)) + ", ...]");

		popup.restart_btn.GetComponent<Button>().onClick.Invoke();
		Host.Run(2);
		level = GameObject.Find("monolith").GetComponent<MonolithController>();
		Report("restart", "popup " + level.puc._cState + ", instructions shown " + level.puc._instructionsField.gameObject.activeSelf);
		level.puc.startGame_btn.GetComponent<Button>().onClick.Invoke();
		Host.Run(4);
		Report("start", "popup open " + level.popupPannel.activeSelf + ", ball shown " + level.ball.activeSelf + ", errors " + Host.Errors.Count);
	}

	static void Report(string what, string text) {
		Console.WriteLine("==> " + what + ": " + text);
	}
}

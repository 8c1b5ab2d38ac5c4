using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh player with the example's scenes; what the scripts throw fails it.
/// </summary>
public abstract class GameTest : IDisposable {
	protected GameTest() {
		Host.Reset();
		Scenes.Register();
	}

	public void Dispose() {
		Assert.Empty(Host.Errors);
	}

	/// <summary>Starts from scene 0 and runs until the menu is up.</summary>
	protected MainMenuController StartGame() {
		Host.Load(0);
		Host.Run(0.5f);
		return GameObject.Find("Canvas").GetComponent<MainMenuController>();
	}

	protected MarchMenuButton[] MenuButtons() => GameObject.Find("Canvas/content").transform.Cast<Transform>()
		.Select(t => t.GetComponent<MarchMenuButton>()).Where(b => b != null).ToArray();

	/// <summary>Starts the game, then loads the level's scene (level = scene - 1) past its first run.</summary>
	protected MonolithController OpenLevel(int level = 1) {
		StartGame();
		PlayerPrefsX.SetBool("firstRuned", true);
		Application.LoadLevel(level + 1);
		Host.Run(0.5f);
		return GameObject.Find("monolith").GetComponent<MonolithController>();
	}

	/// <summary>Presses the level-start button and waits for the ball to be handed to physics.</summary>
	protected MonolithController PlayLevel(int level = 1) {
		MonolithController mc = OpenLevel(level);
		Press(mc.puc.startGame_btn);
		Host.Run(4);
		return mc;
	}

	protected static void Press(GameObject button) => button.GetComponent<Button>().onClick.Invoke();

	/// <summary>Presses the button that the scene put under the object by that name, shown or hidden.</summary>
	protected static void Press(GameObject parent, string name) =>
		Press(parent.transform.Cast<Transform>().Single(t => t.gameObject.name == name).gameObject);

	protected static int[] Ints(string key) => PlayerPrefsX.GetIntArray(key);
}

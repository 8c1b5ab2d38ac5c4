/*
 * Checks SoundControll through its singleton: each event's clip, volume, pitch and delay, muting
 * by the SoundsOn and MusicOn prefs, the random drag, ball and particle picks, the looped music
 * prefabs, of which at most one clone runs, and the shuffled music queue. Loops counts the live
 * loop clones by name, and Turn drags the top ring like a finger without waiting for it to settle.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests : GameTest {
	static SoundControll Sc => SoundControll.Instance;
	static int Loops() => new[] { "0_20", "20_40", "40_60" }.Count(n => GameObject.Find("loops_" + n + "(Clone)"));

	/// <summary>Turns the top ring a quarter as the player's finger does.</summary>
	internal static void Turn(MonolithController mc) {
		Vector3 front = Finger.ScreenOf(mc.nivoji[0].position + new Vector3(0, 0.5f, -2));
		Finger.Drag(front + new Vector3(160, 0, 0), front - new Vector3(180, 0, 0), 17);
	}

	[Fact]
	public void ALevelSoundsItsMovesAndTheMusicToggleSwapsItsLoop() {
		MonolithController mc = PlayLevel();
		Assert.Equal(1, Loops());
		Turn(mc);
		Host.Run(1);
		Assert.StartsWith("drag_sounds", mc.nivoji[0].GetComponent<AudioSource>().plays.Single().clip.name);
		Assert.Equal("take_star_sound", GameObject.Find("Stars").GetComponent<AudioSource>().plays.Single().clip.name);
		Press(GameObject.Find("DefaultCanvas/settings_btn"));
		Host.Frame();
		GameObject music = mc.settings_go.GetComponent<Settings>().musicOn_btn.gameObject;
		Press(music);
		Assert.Equal(0, Loops());
		Assert.False(Sc._as.enabled);
		Press(music);
		Assert.Equal(1, Loops());
	}

	[Theory]
	[InlineData("PlayAttentionSound", "attention_sound", 2f, 1f, .2f)]
	[InlineData("PlayLooseSound", "popdown_sound", 1f, 1f, .2f)]
	[InlineData("PlayPopupSound", "popup_sound", .4f, .6f, 0f)]
	[InlineData("PlayStarSound", "take_star_sound", 1f, 2f, 0f)]
	[InlineData("PlaySpinSound", "spinSound", .6f, 1f, 0f)]
	[InlineData("PlayFreezeSound", "freeze_sound", 1f, 1f, 0f)]
	[InlineData("PlayUnFreezeSound", "freeze_sound", 1f, 2f, 0f)]
	[InlineData("PlayRewindSound", "rewind_sound", 1f, 1.4f, 0f)]
	[InlineData("PlayBallFallSound", "ball_fall_sound", 1f, 1f, 0f)]
	[InlineData("PlayMovableMenuSound", "menu_movable_sound", 1f, 1f, 0f)]
	[InlineData("PlayMenuUnlockSound", "menu_unlock_sound", 1f, 1f, 0f)]
	[InlineData("PlayWinSound", "menu_unlock_sound", 1f, 1.4f, 0f)]
	[InlineData("PlayGiftSound", "_giftSound", 1f, 1f, 0f)]
	public void EachSoundIsSilentWithSoundsOffElseStabsItsClip(string play, string clip, float volume, float pitch, float delay) {
		StartGame();
		GameObject go = new GameObject("target");
		// PlayWinSound takes a pitch argument, so it is called directly; the others are sent by
		// name with the target object.
		void Play() { if (play == "PlayWinSound") Sc.PlayWinSound(go, pitch); else Sc.SendMessage(play, go); }
		PlayerPrefsX.SetBool("SoundsOn", false);
		Play();
		Host.Run(0.5f);
		// With sounds off no AudioSource is even added to the target.
		Assert.Null(go.GetComponent<AudioSource>());
		PlayerPrefsX.SetBool("SoundsOn", true);
		double start = AudioSettings.dspTime;
		Play();
		Host.Run(0.5f);
		var p = go.GetComponent<AudioSource>().plays.Single();
		Assert.Equal((clip, volume, pitch), (p.clip.name, p.volume, p.pitch));
		// Start is read on the DSP clock, and each play must begin at its delay within 0.04 s.
		Assert.InRange(p.at - start - delay, 0, 0.04);
	}

	[Fact]
	public void DragAndBallSoundsArePickedAtRandomAndParticlesSkipTheFirstClip() {
		StartGame();
		GameObject drag = new GameObject("drag"), ball = new GameObject("ball"), particle = new GameObject("particle");
		double start = AudioSettings.dspTime;
		// Twenty calls each are expected to hit all three drag and ball clips.
		for (int i = 0; i < 20; i++) { Sc.PlayDragSound(drag); Sc.PlayBallSound(ball); Sc.PlayBallParticleSound(particle); }
		Host.Run(0.5f);
		Assert.Equal(3, drag.GetComponent<AudioSource>().plays.Select(p => p.clip).Distinct().Count());
		Assert.Equal(3, ball.GetComponent<AudioSource>().plays.Select(p => p.clip).Distinct().Count());
		var sparks = particle.GetComponent<AudioSource>().plays;
		Assert.Equal(2, sparks.Select(p => p.clip).Distinct().Count());
		foreach (var p in sparks) {
			// A particle sound at ball_sounds index x plays at pitch 1 + x and x/10 s late; only
			// two distinct clips appear.
			int x = System.Array.IndexOf(Sc.ball_sounds, p.clip);
			Assert.Equal(1 + x, p.pitch);
			Assert.InRange(p.at - start - x / 10.0, 0, 0.04);
		}
	}

	[Fact]
	public void LoopsKeepOneAndTheMenuLoopFollowsMusicOn() {
		StartGame();
		Assert.True(Sc._as.enabled);
		// A new loop replaces a running one, so only the 40-60 clone remains; the menu loop
		// removes loops, and with MusicOn off it leaves the music source disabled.
		Sc.PlayLoops_0_20();
		Sc.PlayLoops_40_60();
		Assert.Equal(1, Loops());
		Assert.True(GameObject.Find("loops_40_60(Clone)"));
		Sc.StartMenuLoop();
		Assert.Equal(0, Loops());
		Sc.StopMenuLoop();
		PlayerPrefsX.SetBool("MusicOn", false);
		Sc.StartMenuLoop();
		Assert.False(Sc._as.enabled);
		Sc.PlayLoops_20_40();
		Sc.DissableMusic();
		Assert.Equal(0, Loops());
	}

	[Fact]
	public void TheFirstSoundControllIsKeptAndALaterCopyDestroysItself() {
		StartGame();
		SoundControll first = Sc;
		// A copy of the controller is gone within a frame, and the first survives a scene load as
		// both the found component and Instance.
		GameObject copy = Object.Instantiate(first.gameObject);
		Host.Frame();
		Assert.False(copy);
		Application.LoadLevel(2);
		Host.Run(0.5f);
		Assert.Same(first, GameObject.Find("MusicController").GetComponent<SoundControll>());
		Assert.Same(first, Sc);
	}

	[Fact]
	public void MusicQueuePlaysItsShuffledClipsBackToBackOnTwoSources() {
		StartGame();
		Sc.PlayLoops_0_20();
		Transform loop = GameObject.Find("loops_0_20(Clone)").transform;
		var plays = () => loop.GetComponentsInChildren(typeof(AudioSource)).Cast<AudioSource>()
			.SelectMany(s => s.plays.Select(p => (s, p.clip.name, p.at))).OrderBy(p => p.at).ToArray();
		// In 0.1 s steps the first clip starts, nothing else starts until 28.8 s after it, and the
		// second has started by 29.1 s.
		Host.Run(3, 0.1f);
		double first = plays().Single().at;
		Host.Run((float)(first + 28.8 - AudioSettings.dspTime), 0.1f);
		Assert.Single(plays());
		Host.Run(0.3f, 0.1f);
		Assert.Equal(2, plays().Length);
		Host.Run(60, 1);
		var all = plays();
		// Clips start 30 s apart and alternate between two sources; the first three are distinct
		// and not in name order, and the fourth repeats the first.
		Assert.Equal(new[] { 0, 30, 60, 90.0 }, all.Select(p => p.at - first));
		Assert.Equal(all[0].s, all[2].s);
		Assert.NotEqual(all[0].s, all[1].s);
		Assert.Equal(3, all.Take(3).Select(p => p.name).Distinct().Count());
		Assert.NotEqual(new[] { "clips0", "clips1", "clips2" }, all.Take(3).Select(p => p.name));
		Assert.Equal(all[0].name, all[3].name);
	}
}

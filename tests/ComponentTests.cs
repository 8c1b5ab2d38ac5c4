/*
 * Tests game components one at a time: each test first starts the game or a level through
 * GameTest, builds bare objects with Obj or Scenes, then drives them with Host frames, timed runs,
 * pointer presses, keys or SendMessage and asserts the state they leave. Destroyed objects are
 * checked with Assert.False(go), which relies on the Unity-style bool conversion that turns false
 * once an object is destroyed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : GameTest {
	static GameObject Obj(string name, Transform parent = null, params Type[] c) => Scenes.Obj(name, parent, c);

	[Fact]
	public void AMoveTakesTheLastStarAndTheBarDropsBackToTen() {
		MonolithController mc = PlayLevel(7);
		Transform stars = GameObject.Find("DefaultCanvas/header/Stars").transform;
		// Eleven stars need a second row, and the bar then sits at y 26; ten or fewer keep it at
		// 0, as the end of this test and the start of the next one show. Partway through the
		// one-second run the last star (index 10) has left scale one, so it is animated out before
		// it is removed.
		Assert.Equal(11, stars.childCount);
		Assert.Equal(26, stars.localPosition.y);
		SoundTests.Turn(mc);
		Host.Run(0.4f);
		Assert.NotEqual(Vector3.one, stars.GetChild(10).localScale);
		Host.Run(0.6f);
		Assert.Equal(10, stars.childCount);
		Assert.Equal(0, stars.localPosition.y);
	}

	[Fact]
	public void SetStarsAddsTheMissingStarsInRowsOfTen() {
		OpenLevel(1);
		Transform stars = GameObject.Find("Stars").transform;
		Assert.Equal(0, stars.localPosition.y);
		stars.GetComponent<StarManager>().SetStars(13);
		Assert.Equal(13, stars.childCount);
		// Stars are laid 34 apart in rows of ten: index 12 is column 2 of row 1, so x = 2 × 34 =
		// 68 and y = −10 − 34 = −44, in line with star 9 of the first row at (306, −10) = 9 × 34
		// in LevelTests.
		Assert.Equal(new Vector3(68, -44, 0), stars.GetChild(12).localPosition);
		Assert.Equal(26, stars.localPosition.y);
		Assert.Equal(new Color32(236, 156, 126, 255), (Color32)stars.GetChild(2).GetComponent<Image>().color);
		// The third star (index 2) has its full colour while the fourth is dimmed to alpha .35.
		Assert.Equal(.35f, stars.GetChild(3).GetComponent<Image>().color.a);
	}

	[Fact]
	public void KillMePunchesThenShrinksSpinningAndDestroys() {
		StartGame();
		GameObject go = Obj("go");
		go.AddComponent<ScaleDownAndDestroy>().KillMe();
		Host.Run(0.3f);
		// At 0.3 s the punch has pushed the scale above 1; at 2 s the shrink has begun but not
		// ended and the object has turned about y; by 3.1 s it is destroyed.
		Assert.True(go.transform.localScale.x > 1);
		Host.Run(1.7f);
		Assert.InRange(go.transform.localScale.x, 0.01f, 0.99f);
		Assert.NotEqual(0, go.transform.localEulerAngles.y);
		Host.Run(1.1f);
		Assert.False(go);
	}

	[Fact]
	public void SelfDestructGoesAfterTwoSeconds() {
		StartGame();
		GameObject go = Obj("go", null, typeof(SelfDestruct));
		Host.Run(1.9f);
		Assert.True(go);
		Host.Run(0.2f);
		Assert.False(go);
	}

	[Fact]
	public void AClickExplodesTheObjectIntoFourPieces() {
		StartGame();
		GameObject go = Obj("go", null, typeof(BoxCollider), typeof(Rigidbody), typeof(TestExplosion));
		go.GetComponent<TestExplosion>()._particle = Scenes.Prefab("piece", typeof(Rigidbody));
		Host.Frame();
		Host.Pointer(new Vector3(10, 10, 0), true);
		Host.Frame();
		// One press at (10, 10) deactivates the clicked object and disables its collider within
		// the same frame.
		Assert.False(go.activeSelf);
		Assert.False(go.GetComponent<Collider>().enabled);
		int n = 0;
		// GameObject.Find keeps returning the first object with the clone name, so each found
		// piece is renamed "done" after its check; the loop stops when Find gives null, and n then
		// counts the pieces, each pushed by a single force of magnitude 100.
		for (GameObject p; p = GameObject.Find("piece(Clone)"); n++, p.name = "done")
			Assert.Equal(100, p.GetComponent<Rigidbody>().forces.Single().magnitude, 3);
		Assert.Equal(4, n);
	}

	[Fact]
	public void EachArrowKeyPressGivesOneImpulse() {
		StartGame();
		Rigidbody rb = Obj("go", null, typeof(Rigidbody), typeof(Testjajc)).GetComponent<Rigidbody>();
		foreach (KeyCode k in new[] { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow }) {
			Host.Key(k, true);
			Host.Run(0.05f);
			Host.Key(k, false);
		}
		// Each key is held for 0.05 s yet leaves exactly one force, in the order pressed, so a
		// push is given per press and none is added while a key stays down.
		Assert.Equal(new[] { Vector3.forward, Vector3.back, Vector3.left, Vector3.right }, rb.forces);
	}

	[Fact]
	public void TileLightsTestButtonFadesTheTileIn() {
		StartGame();
		GameObject tile = Obj("tile", null, typeof(MeshRenderer), typeof(TileLight));
		Host.Frame();
		// The press lands 100 pixels from the left and 20 below the top edge; just after it the
		// tile's alpha is 0, and 1.1 s later it is fully opaque.
		Host.Pointer(new Vector3(100, Screen.height - 20, 0), true);
		Host.Frame();
		Assert.Equal(0, tile.renderer.material.color.a);
		Host.Pointer(Vector3.zero, false);
		Host.Run(1.1f);
		Assert.Equal(1, tile.renderer.material.color.a);
	}

	[Fact]
	public void MenuBallsAnimationEndRevealsTheButton() {
		StartGame();
		MenuBall ball = Obj("ball", null, typeof(MenuBall)).GetComponent<MenuBall>();
		ball._btn = Obj("btn");
		ball._btnImage = Obj("img", null, typeof(Image));
		ball.textAnim = Obj("text");
		Host.Frame();
		Assert.False(ball._btn.activeSelf || ball.textAnim.activeSelf || ball._btnImage.GetComponent<Image>().enabled);
		// The message name is spelled as the component spells it; sending it shows the button, its
		// image and the text and hides the ball's own object.
		ball.SendMessage("AnimationFinnished");
		Assert.True(ball._btn.activeSelf && ball.textAnim.activeSelf && ball._btnImage.GetComponent<Image>().enabled);
		Assert.False(ball.gameObject.activeSelf);
	}

	[Fact]
	public void DisplayLivesColoursTheFillsAndTheTweenFillsTheSixth() {
		StartGame();
		GameObject go = Obj("lives");
		// The object stays inactive until both arrays are set, so DisplayLives only becomes active
		// once lives and lives_colors are in place. Each entry of lives is a "life" transform
		// whose first child holds the fill Image, and colour i has red channel i.
		go.SetActive(false);
		DisplayLives dl = go.AddComponent<DisplayLives>();
		dl.lives = Enumerable.Range(0, 6).Select(i => Obj("fill", Obj("life", go.transform).transform, typeof(Image)).transform.parent).ToArray();
		dl.lives_colors = Enumerable.Range(0, 6).Select(i => new Color32((byte)i, 0, 0, 255)).ToArray();
		go.SetActive(true);
		Host.Frame();
		Image[] fills = dl.lives.Select(l => l.GetChild(0).GetComponent<Image>()).ToArray();
		Assert.Equal(dl.lives_colors, fills.Select(f => (Color32)f.color));
		// ValueTo sends tweenOnUpdateCallBack to the lives object with values from 0 to .5; after
		// 1.1 s it has ended on exactly .5, which shows on the sixth fill while the first five
		// stay at 1.
		iTween.ValueTo(go, iTween.Hash("from", 0f, "to", .5f, "time", 1f, "onupdate", "tweenOnUpdateCallBack"));
		Host.Run(1.1f);
		Assert.Equal(new[] { 1, 1, 1, 1, 1, .5f }, fills.Select(f => f.fillAmount));
	}

	[Fact]
	public void WaitForLifeCountsDownFromFourMinutes() {
		StartGame();
		WaitForLife w = Obj("wait", null, typeof(WaitForLife)).GetComponent<WaitForLife>();
		w.timeRemaining = Obj("text", w.transform, typeof(Text)).GetComponent<Text>();
		w.fillImage = Obj("fill", w.transform, typeof(Image)).GetComponent<Image>();
		Host.Frame();
		Assert.Equal(("4:00", .1f), (w.timeRemaining.text, w.fillImage.fillAmount));
		w.StartCountDown();
		Host.Run(0.95f);
		Assert.Equal("4:00", w.timeRemaining.text);
		Host.Run(30.1f);
		// 0.95 + 30.1 = 31.05 s have run, so 240 − 31 = 209 seconds remain, shown as 3:29, and the
		// fill is the share already spent, 1 − 209/240.
		Assert.Equal("3:29", w.timeRemaining.text);
		Assert.Equal(1 - 209 / 240f, w.fillImage.fillAmount);
		// About 246 s in all have now run, yet the clock stops at 0:00 with a full bar.
		Host.Run(215, 0.5f);
		Assert.Equal(("0:00", 1f), (w.timeRemaining.text, w.fillImage.fillAmount));
	}

	[Fact]
	public void TimeDifferencePrintsTheSecondsOfTwoMinutesLeft() {
		StartGame();
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		// Console output goes into log during the 0.03 s run and is put back before the assertion,
		// which needs the last printed line to end in 59.
		Console.SetOut(log);
		Obj("clock", null, typeof(TimeDifference));
		Host.Run(0.03f);
		Console.SetOut(console);
		Assert.EndsWith("59", log.ToString().Trim());
	}

	[Fact]
	public void MeshMergerSkinsTheChildMeshesIntoOne() {
		StartGame();
		GameObject go = Obj("merged");
		for (int i = 0; i < 2; i++)
			Obj("part", go.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>().mesh =
				new Mesh { vertices = new Vector3[3], normals = new Vector3[3], uv = new Vector2[3], triangles = new[] { 0, 1, 2 } };
		// meshFilters is an empty array, yet both child parts are merged below, so the merge takes
		// its meshes from the children.
		go.AddComponent<MeshMerger>().meshFilters = new MeshFilter[0];
		Host.Frame();
		SkinnedMeshRenderer skin = go.GetComponent<SkinnedMeshRenderer>();
		Transform[] parts = go.transform.Cast<Transform>().ToArray();
		// Two triangles of three vertices merge into indices 0 to 5, the second part's indices
		// shifted by the first part's vertex count, 3; each vertex is weighted to its own part's
		// bone, and the bones are the two children in order.
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, skin.sharedMesh.triangles);
		Assert.Equal(new[] { 0, 0, 0, 1, 1, 1 }, skin.sharedMesh.boneWeights.Select(w => w.boneIndex0));
		Assert.Equal(parts, skin.bones);
		Assert.Same(parts[0].renderer.material, skin.material);
		Assert.All(parts, p => Assert.False(p.renderer.enabled));
	}

	[Fact]
	public void MeshColorPaintsTheVerticesGreen() {
		StartGame();
		GameObject go = Obj("mesh", null, typeof(MeshFilter));
		go.GetComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up } };
		go.AddComponent<MeshColor>();
		Host.Frame();
		Assert.Equal(new[] { Color.green, Color.green }, go.GetComponent<MeshFilter>().mesh.colors);
	}

	[Fact]
	public void GradientColoursTheVerticesByHeight() {
		StartGame();
		MultiGradient g = Obj("panel", null, typeof(MultiGradient)).GetComponent<MultiGradient>();
		List<UIVertex> verts = new[] { 0, 10, 5, 0, 10, 5 }.Select(y => new UIVertex { position = new Vector3(0, y, 0) }).ToList();
		g.ModifyVertices(verts);
		Color32 mid = new Color32(127, 127, 127, 255);
		// Vertices at y 0, the lowest, take bottomColor and those at y 10, the highest, take
		// topColor; y 5 lies halfway and gets the colour midway between them, grey 127 with the
		// component's defaults.
		Assert.Equal(new[] { g.bottomColor, g.topColor, mid, g.bottomColor, g.topColor, mid }, verts.Select(v => v.color));
	}

	[Fact]
	public void TracerDrawsDownToTheBlockThenAlongTheUpperNormal() {
		StartGame();
		foreach (float y in new[] { 0f, 5 }) {
			GameObject block = Obj("block", null, typeof(BoxCollider));
			block.layer = Scenes.Block;
			block.transform.position = new Vector3(0, y, 0);
			block.GetComponent<BoxCollider>().size = new Vector3(10, 1, 10);
		}
		MeshNormalFinder finder = Obj("finder", null, typeof(MeshNormalFinder)).GetComponent<MeshNormalFinder>();
		finder.transform.position = new Vector3(0, 1, 0);
		Assert.Equal(Vector3.up, finder.GetUpperNormal());
		finder.SendMessage("OnDrawGizmos");
		// Blocks are 1 high, so the lower block's top is at y 0.5; the finder at y 1 draws one
		// line from that top up one unit along the normal, to 1.5.
		Assert.Equal((new Vector3(0, .5f, 0), new Vector3(0, 1.5f, 0)), Debug.lines.Single());
		GameObject tracer = Obj("tracer", null, typeof(MainTracer));
		tracer.GetComponent<MainTracer>().meshNormalFinder = finder;
		tracer.transform.position = new Vector3(0, 3, 0);
		Host.Frame();
		tracer.SendMessage("OnDrawGizmos");
		// The finder's earlier line is gone; the tracer at y 3 draws from y 2 down to the finder
		// at y 1, then from the finder along the upper normal to y 5, the upper block's centre.
		Assert.Equal(new[] { (new Vector3(0, 2, 0), Vector3.up), (Vector3.up, new Vector3(0, 5, 0)) }, Debug.lines);
		finder.transform.position = new Vector3(0, 2, 0);
		Obj("crate", null, typeof(BoxCollider)).transform.position = new Vector3(0, 1.2f, 0);
		// With the finder at y 2 and a crate at y 1.2, which is not on the Block layer, between it
		// and the lower block, GetUpperNormal returns zero instead of up.
		Assert.Equal(Vector3.zero, finder.GetUpperNormal());
	}

	[Fact]
	public void ImporterScattersTheGrandchildrenOnce() {
		StartGame();
		Importer importer = Obj("importer", null, typeof(Importer)).GetComponent<Importer>();
		importer.updateMaterials = true;
		Transform car = Obj("car", Obj("group", importer.transform).transform, typeof(MeshRenderer)).transform;
		Host.Frame();
		Vector3 at = car.position;
		Assert.InRange(at.magnitude, 0.001f, 50);
		Host.Frame();
		// The car, a grandchild of the importer, is moved off the origin but within 50 units on
		// the first frame, and a second frame leaves it where it was.
		Assert.Equal(at, car.position);
	}
}

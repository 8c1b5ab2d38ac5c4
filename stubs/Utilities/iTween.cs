// Replacement for the iTween tween library, with the calls the game makes. Each tween is a
// component on the tweened object that runs over the engine's frames (delay, time, local or
// world space, scaled or unscaled time), ends on the exact target value (a punch back where it
// began) and then sends oncomplete with oncompleteparams to oncompletetarget, or to the tweened
// object. Keys are read in any letter case; easing is linear.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour {
	/// <summary>
	/// Only linear exists and easetype is never read, whereas iTween eases with easeOutExpo when no
	/// easetype is given.
	/// </summary>
	public enum EaseType { linear }

	Hashtable args;
	string type, method;
	float delay, time, elapsed;
	bool running, stopped;
	Func<Vector3> get;
	Action<Vector3> set;
	Vector3 from, to;

	public static Hashtable Hash(params object[] args) {
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[((string)args[i]).ToLower()] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, "move", "to");
	public static void MoveFrom(GameObject target, Hashtable args) => Launch(target, args, "move", "from");
	public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, "scale", "to");
	public static void ScaleFrom(GameObject target, Hashtable args) => Launch(target, args, "scale", "from");
	public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, "rotate", "to");
	/// <summary>Turns by the amounts given in whole turns (times 360 degrees).</summary>
	public static void RotateBy(GameObject target, Hashtable args) => Launch(target, args, "rotate", "by");
	public static void RotateAdd(GameObject target, Hashtable args) => Launch(target, args, "rotate", "add");
	public static void PunchScale(GameObject target, Hashtable args) => Launch(target, args, "scale", "punch");
	public static void PunchRotation(GameObject target, Hashtable args) => Launch(target, args, "rotate", "punch");
	public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, "value", "to");
	public static void FadeTo(GameObject target, Hashtable args) => Launch(target, args, "fade", "to");
	public static void FadeFrom(GameObject target, Hashtable args) => Launch(target, args, "fade", "from");
	/// <summary>Plays the clip on the object's audio source, after the delay.</summary>
	public static void Stab(GameObject target, Hashtable args) => Launch(target, args, "stab", "to");

	public static void Stop() {
		foreach (iTween t in Host.objects.SelectMany(g => g.components).OfType<iTween>().ToArray()) t.Kill();
	}
	public static void Stop(GameObject target) {
		foreach (iTween t in target.components.OfType<iTween>().ToArray()) t.Kill();
	}

	void Kill() {
		stopped = true;
		Destroy(this);
	}

	static void Launch(GameObject target, Hashtable args, string type, string method) {
		iTween t = target.AddComponent<iTween>();
		t.args = args;
		t.type = type;
		t.method = method;
		t.delay = Num(args, "delay", 0);
		// Of the timing keys only delay and time are read; iTween's speed and looptype keys have
		// no effect in this stub.
		t.time = Num(args, "time", type == "stab" ? 0 : 1);
		if (method == "from") t.Begin();
	}

	static float Num(Hashtable args, string key, float fallback) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;

	void Begin() {
		// As iTween's conflict check: a tween starting ends one of its kind running on the object.
		foreach (iTween t in gameObject.components.OfType<iTween>().ToArray())
			if (t != this && t.running && !t.stopped && t.type == type && t.method == method && type != "value") t.Kill();
		running = true;
		Transform tr = transform;
		bool local = args["islocal"] is bool b && b || method != "to" && type == "rotate";
		Renderer[] renderers = GetComponentsInChildren(typeof(Renderer)).Cast<Renderer>().Where(r => r.material != null).ToArray();
		string key = type == "move" ? "position" : type == "scale" ? method == "punch" ? "amount" : "scale" : method == "to" ? "rotation" : "amount";
		switch (type) {
		case "move":
			get = () => local ? tr.localPosition : tr.position;
			set = v => { if (local) tr.localPosition = v; else tr.position = v; };
			break;
		case "scale":
			get = () => tr.localScale;
			set = v => tr.localScale = v;
			break;
		case "rotate":
			get = () => local ? tr.localEulerAngles : tr.eulerAngles;
			set = v => { if (local) tr.localRotation = Quaternion.Euler(v); else tr.rotation = Quaternion.Euler(v); };
			break;
		case "value":
			get = () => new Vector3(Num(args, "from", 0), 0, 0);
			set = v => (args["onupdatetarget"] as GameObject ?? gameObject).SendMessage((string)args["onupdate"], v.x);
			key = "to";
			break;
		case "fade":
			get = () => new Vector3(renderers.Length > 0 ? renderers[0].material.color.a : 1, 0, 0);
			set = v => { foreach (Renderer r in renderers) r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b, v.x); };
			key = "alpha";
			break;
		case "stab":
			AudioSource source = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
			source.volume = Num(args, "volume", 1);
			source.pitch = Num(args, "pitch", 1);
			source.PlayOneShot((AudioClip)args["audioclip"], 1);
			return;
		}
		Vector3 now = get();
		Vector3 given = method == "to" || method == "from" ? now : Vector3.zero;
		if (args[key] is Vector3 v3) given = v3;
		else if (type == "value" || type == "fade") given.x = Num(args, key, given.x);
		string[] axes = { "x", "y", "z" };
		for (int i = 0; i < 3 && type != "value" && type != "fade"; i++)
			if (args.ContainsKey(axes[i])) given[i] = Num(args, axes[i], 0);
		from = now;
		to = method == "by" ? now + given * 360 : method == "add" ? now + given : given;
		if (method == "from") {
			from = given;
			to = now;
			set(from);
		}
		if (type == "rotate" && method == "to")
			for (int i = 0; i < 3; i++) to[i] = from[i] + ((to[i] - from[i]) % 360 + 540) % 360 - 180;
	}

	void Update() {
		if (stopped) return;
		elapsed += args["ignoretimescale"] is bool b && b ? Time.unscaledDeltaTime : Time.deltaTime;
		if (elapsed < delay) return;
		if (!running) Begin();
		float t = time <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / time);
		// A punch moves by the amount times sin(4πt)·(1 − t), a damped sine of two full swings,
		// whereas iTween's punch follows its own elastic curve, so values mid-punch differ, though
		// both end where they began.
		if (set != null) set(method == "punch" ? from + to * (Mathf.Sin(t * Mathf.PI * 4) * (1 - t)) : t >= 1 ? to : Vector3.Lerp(from, to, t));
		if (t < 1) return;
		Kill();
		if (args["oncomplete"] is string message) (args["oncompletetarget"] as GameObject ?? gameObject).SendMessage(message, args["oncompleteparams"]);
	}
}

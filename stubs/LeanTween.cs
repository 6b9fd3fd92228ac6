// Replacement for the LeanTween tweening library: value, scale, rotateZ, moveX/Y and
// moveLocalX/Y tweens with the easings the scripts name, delay, update and complete callbacks and
// ping-pong loops, advanced every frame by an object of its own.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only these seven easings exist here, while LeanTween's own LeanTweenType has many more, such as
/// easeOutBounce; an easing not handled in Ease runs linear.
/// </summary>
public enum LeanTweenType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInOutCubic, easeOutBack, easeOutElastic }

public class LTDescr {
	internal GameObject target;
	internal Func<Vector3> read;
	internal Action<Vector3> write;
	internal Vector3 from, to;
	internal float time, delay, passed;
	internal bool started, pingPong, done;
	private LeanTweenType ease = LeanTweenType.linear;
	private Action<float> onUpdate;
	private Action onComplete;

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setDelay(float seconds) { delay = seconds; return this; }
	public LTDescr setOnUpdate(Action<float> action) { onUpdate = action; return this; }
	public LTDescr setOnComplete(Action action) { onComplete = action; return this; }
	public LTDescr setLoopPingPong() { pingPong = true; return this; }

	/// <summary>Starts from the value at the end of the delay; a ping-pong turns back at each end for good.</summary>
	internal void Update(float dt) {
		if (delay > 0) {
			delay -= dt;
			return;
		}
		if (!started) {
			started = true;
			if (read != null) {
				from = read();
			}
		}
		passed = Math.Min(passed + dt, time);
		float t = time > 0 ? Ease(passed / time) : 1;
		Vector3 value = from + (to - from) * t;
		write?.Invoke(value);
		onUpdate?.Invoke(value.x);
		if (passed >= time) {
			if (pingPong) {
				passed = 0;
				(from, to) = (to, from);
			} else {
				done = true;
				onComplete?.Invoke();
			}
		}
	}

	private float Ease(float t) {
		switch (ease) {
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeOutQuad: return t * (2 - t);
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 + 4 * (t - 1) * (t - 1) * (t - 1);
			case LeanTweenType.easeOutBack: return 1 + 2.70158f * (t - 1) * (t - 1) * (t - 1) + 1.70158f * (t - 1) * (t - 1);
			case LeanTweenType.easeOutElastic: return t == 0 || t == 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
			default: return t;
		}
	}
}

public class LeanTween : MonoBehaviour {
	private static List<LTDescr> tweens = new List<LTDescr>();
	private static LeanTween runner;

	void Update() {
		foreach (LTDescr tween in tweens.ToArray()) {
			tween.done |= !tween.target;
			if (!tween.done) {
				tween.Update(Time.deltaTime);
			}
		}
		tweens.RemoveAll(t => t.done);
	}

	private static LTDescr Add(GameObject target, float time, Func<Vector3> read, Action<Vector3> write, Vector3 to) {
		if (!runner) {
			runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
			DontDestroyOnLoad(runner);
		}
		LTDescr tween = new LTDescr { target = target, time = time, read = read, write = write, to = to };
		tweens.Add(tween);
		return tween;
	}

	public static LTDescr value(GameObject target, float from, float to, float time) {
		LTDescr tween = Add(target, time, null, null, new Vector3(to, 0, 0));
		tween.from = new Vector3(from, 0, 0);
		return tween;
	}

	public static LTDescr scale(GameObject target, Vector3 to, float time) {
		Transform t = target.transform;
		return Add(target, time, () => t.localScale, v => t.localScale = v, to);
	}

	/// <summary>A tween of one number that read gives and write sets.</summary>
	private static LTDescr Single(GameObject target, float to, float time, Func<float> read, Action<float> write) {
		return Add(target, time, () => new Vector3(read(), 0, 0), v => write(v.x), new Vector3(to, 0, 0));
	}

	public static LTDescr rotateZ(GameObject target, float to, float time) {
		Transform t = target.transform;
		return Single(target, to, time, () => t.eulerAngles.z, z => t.eulerAngles = new Vector3(t.eulerAngles.x, t.eulerAngles.y, z));
	}

	public static LTDescr moveX(GameObject target, float to, float time) {
		Transform t = target.transform;
		return Single(target, to, time, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z));
	}

	public static LTDescr moveY(GameObject target, float to, float time) {
		Transform t = target.transform;
		return Single(target, to, time, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z));
	}

	public static LTDescr moveLocalX(GameObject target, float to, float time) {
		Transform t = target.transform;
		return Single(target, to, time, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z));
	}

	public static LTDescr moveLocalY(GameObject target, float to, float time) {
		Transform t = target.transform;
		return Single(target, to, time, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z));
	}

	/// <summary>Stops every tween of the object where it stands, with no complete callback.</summary>
	public static void cancel(GameObject target) {
		tweens.ForEach(t => t.done |= t.target == target);
	}
}

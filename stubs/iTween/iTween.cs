// Stand-in for iTween, not iTween itself: Hash, Init and MoveTo with x, y, time, easeType, isLocal
// and onComplete, moving the object on scaled time; a new move of an object replaces the old one.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {

	public enum EaseType {
		linear,
		easeOutQuart,
		easeOutCirc
	}

	private Hashtable args;
	private Vector3 start;
	private float elapsed;

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		for(int i = 0; i + 1 < args.Length; i += 2) {
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void Init(GameObject target) {
		if(target.GetComponent<iTween>() == null) {
			target.AddComponent<iTween>().enabled = false;
		}
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		Init(target);
		iTween tween = target.GetComponent<iTween>();
		tween.args = args;
		tween.start = tween.Position;
		tween.elapsed = 0.0f;
		tween.enabled = true;
	}

	private bool IsLocal {
		get { return args.ContainsKey("isLocal") && (bool)args["isLocal"]; }
	}

	private Vector3 Position {
		get { return IsLocal ? transform.localPosition : transform.position; }
		set {
			if(IsLocal) transform.localPosition = value;
			else transform.position = value;
		}
	}

	private float Ease(float t) {
		// With no easeType the move is linear here, unlike iTween, whose default ease is
		// easeOutExpo.
		EaseType type = args.ContainsKey("easeType") ? (EaseType)args["easeType"] : EaseType.linear;
		if(type == EaseType.easeOutQuart) return 1.0f - (float)Math.Pow(1.0f - t, 4);
		if(type == EaseType.easeOutCirc) return (float)Math.Sqrt(1.0f - (t - 1.0f) * (t - 1.0f));
		return t;
	}

	private void Update() {
		elapsed += Time.deltaTime;
		float time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1.0f;
		float t = time > 0.0f ? Mathf.Min(elapsed / time, 1.0f) : 1.0f;
		Vector3 position = Position;
		if(args.ContainsKey("x")) position.x = start.x + (Convert.ToSingle(args["x"]) - start.x) * Ease(t);
		if(args.ContainsKey("y")) position.y = start.y + (Convert.ToSingle(args["y"]) - start.y) * Ease(t);
		Position = position;
		if(t >= 1.0f) {
			enabled = false;
			if(args.ContainsKey("onComplete")) gameObject.SendMessage((string)args["onComplete"]);
		}
	}
}

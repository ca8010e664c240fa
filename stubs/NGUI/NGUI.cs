// Stand-in for NGUI, not NGUI itself: UILabel's text, and TweenPosition sliding its object from
// `from` to `to` over `duration` on unscaled time while enabled.
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text = "";
}

public class TweenPosition : MonoBehaviour {
	public Vector3 from;
	public Vector3 to;
	public float duration = 1.0f;
	private float factor;

	public Vector3 position {
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	public void Reset() {
		factor = 0.0f;
	}

	private void Update() {
		factor = Mathf.Min(factor + Time.unscaledDeltaTime / duration, 1.0f);
		position = from + (to - from) * factor;
	}
}

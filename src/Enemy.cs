/*
 * An enemy with a facing flag. Dead disables its collider, turns the sprite upside down, tweens it
 * 40 units down over 2 seconds and then destroys it.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Enemy : MonoBehaviour {

	// 左右どっち向いてるか
	private bool left;

	public GameObject textureObject;

	public void SetDirection(bool left) {
		this.left = left;

		// Facing left is a 180° turn around y. Dead keeps the same y turn when it also flips the
		// sprite 180° around x.
		textureObject.transform.localEulerAngles = new Vector3(0.0f, 180 * (left ? 1 : 0), 0.0f);
	}

	public bool IsLeft() {
		return left;
	}

	public void Dead() {
		collider.enabled = false;

		textureObject.transform.localEulerAngles = new Vector3(180.0f, 180 * (left ? 1 : 0), 0.0f);

		// iTween calls DeadComplete by name on this object when the tween finishes.
		iTween.MoveTo(gameObject, iTween.Hash("y", gameObject.transform.position.y - 40.0f, "time", 2.0f, "easeType", iTween.EaseType.linear, "onComplete", "DeadComplete"));
	}

	private void DeadComplete() {
		Destroy(gameObject);
	}

}

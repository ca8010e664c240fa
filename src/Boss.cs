/*
 * Falls downward at a speed that grows with the current floor, and is pulled back whenever it lags
 * too far above the camera. It stops completely once the stage is cleared.
 */
using UnityEngine;

public class Boss : MonoBehaviour {

	public GameManager manager;

	public float startSpeed = 1.0f;
	public float addSpeed = 0.005f;
	public float maxSpeed = 3.0f;

	public float maxDistance = 12.0f;


	private void Update() {
		if(manager.IsClearFlag()) {
			return;
		}

		// ボスの移動
		float speed = Mathf.Min(startSpeed + addSpeed * manager.GetCurrentFloorId(), maxSpeed);
		// For example, floor 100 gives 1 + 0.5 = 1.5 units per second, and the 3.0 cap is reached
		// at floor 400.
		transform.position += Vector3.down * speed * Time.deltaTime;
	}

	private void LateUpdate() {
		if(manager.IsClearFlag()) {
			return;
		}

		// カメラとの距離を一定に保つ
		if(transform.position.y > manager.transform.position.y + maxDistance) {
			transform.position = Vector3.up * (manager.transform.position.y + maxDistance);
		}
	}

}

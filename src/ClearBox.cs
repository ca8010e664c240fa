/*
 * Goal marker that GameManager places at the target floor. It starts by showing the off object,
 * and SetClearFlag switches it to the on object with its effect.
 */
using UnityEngine;

public class ClearBox : MonoBehaviour {

	public GameObject clearOff;
	public GameObject clearOn;
	public GameObject clearFX;

	private bool clearFlag;


	private void Start() {
		clearOff.SetActive (true);
		clearOn.SetActive (false);
		clearFX.SetActive (false);
	}

	public void SetClearFlag() {
		clearOff.SetActive (false);
		clearOn.SetActive (true);
		clearFX.SetActive (true);
	}

}

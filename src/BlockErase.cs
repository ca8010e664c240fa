/*
 * Destroys any Block- or Enemy-tagged object that enters this trigger.
 */
using UnityEngine;

public class BlockErase : MonoBehaviour {

	private void OnTriggerEnter(Collider other) {
		if(other.tag == "Block" || other.tag == "Enemy") {
			Destroy(other.gameObject);
		}
	}

}

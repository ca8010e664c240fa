/*
 * Tags a spawned block with its floor number, which Character passes to GameManager.LandFloor on
 * landing.
 */
using UnityEngine;

public class Blocks : MonoBehaviour {

	public int floorId;

}

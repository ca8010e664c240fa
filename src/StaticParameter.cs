/*
 * Scene-persistent settings holder, created on first access and filled from saved preferences.
 * selectId and selectFloor carry the chosen mode from the title scene to the game scene. clear
 * holds best records: ids 0 to 2 store rescued counts and id 3 stores the deepest endless floor.
 * isSound holds the sound toggle.
 */
using UnityEngine;
using PreviewLabs;

public class StaticParameter : MonoBehaviour {

	private static StaticParameter instance;


	public int selectId;
	/// <summary>
	/// A value of 0 or less means there is no clear floor (endless play).
	/// </summary>
	public int selectFloor = 50;

	public int[] clear = new int[4];

	public bool isSound = true;


	public static StaticParameter Instance {
		get {
			if(instance == null) {
				GameObject obj = new GameObject("StaticParameter");
				instance = obj.AddComponent<StaticParameter>();
				DontDestroyOnLoad(obj);

				instance.Load();
			}
			return instance;
		}
	}


	public void Load() {
		for(int i = 0; i < clear.Length; i++) {
			clear[i] = PlayerPrefs.GetInt("CLEAR_VALUE_" + i, 0);
		}

		// GetBool and SetBool come from the PreviewLabs PlayerPrefs brought in by the using
		// directive.
		isSound = PlayerPrefs.GetBool("SOUND_VALUE", true);
	}

	public void Save() {
		for(int i = 0; i < clear.Length; i++) {
			PlayerPrefs.SetInt("CLEAR_VALUE_" + i, clear[i]);
		}

		PlayerPrefs.SetBool("SOUND_VALUE", isSound);

		// Flush writes the stored values out to storage.
		PlayerPrefs.Flush();
	}
}

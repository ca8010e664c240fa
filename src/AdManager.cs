/*
 * Lazily created ad helper that survives scene loads. The title screen uses it to show an icon
 * view once and a cut-in on Escape, and both scenes use it to open a more-apps screen through an
 * Android Java call.
 */
using UnityEngine;

public class AdManager : MonoBehaviour {

	private static AdManager instance;

	private bool isIconView;

	public static AdManager Instance {
		get {
			// The first access builds a new GameObject, keeps it across scene loads and attaches
			// this component, so no scene has to contain one.
			if(instance == null) {
				GameObject obj = new GameObject("AdManager");
				DontDestroyOnLoad(obj);
				instance = obj.AddComponent<AdManager>();
			}
			return instance;
		}
	}

	private void Start() {
		AppC.SetupMediaKey_iOS("YOUR_APPC_MEDIA_KEY");
	}

	public void ShowMoveIconView() {
		// The flag stops the icon view from being shown again on later visits to the title scene.
		if(!isIconView) {
			isIconView = true;
			AppC.ShowMoveIconView(AppC.Horizon.Right, AppC.Vertical.Bottom);
		}
	}

	public void ShowCutinViewFinish() {
		AppC.ShowCutinViewFinish_Android(AppC.CutinView.Finish);
	}

	public void ShowGameFeat() {
		// Calls a static show method on a Java controller class and passes it Unity's current
		// Android activity.
		AndroidJavaClass gamefeatController = new AndroidJavaClass("jp.basicinc.gamefeat.android.sdk.controller.GameFeatAppController");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		gamefeatController.CallStatic("show", activity);
	}

}

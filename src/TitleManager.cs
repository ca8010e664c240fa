/*
 * Title screen. It shows best records from StaticParameter and slides a menu panel between centre,
 * mode-select and help positions. A mode button stores the mode and target floor and then loads
 * GameScene. isCenter decides what Escape does, and the sound button flips and saves the setting
 * before applying it to SoundManager.
 */
using UnityEngine;

public class TitleManager : MonoBehaviour {

	// メニューオブジェ
	public GameObject menu;

	// ベスト記録表示関連
	public UILabel easyScore;
	public UILabel normalScore;
	public UILabel hardScore;
	public UILabel endlessScore;

	public UILabel soundLabel;

	private bool isCenter;


	private void Start() {
		// Leaving the game scene from pause or game over keeps timeScale at 0, so it is reset here
		// for the menu tweens.
		Time.timeScale = 1.0f;

		// ベスト記録表示
		easyScore.text = GetScoreString(StaticParameter.Instance.clear[0]);
		normalScore.text = GetScoreString(StaticParameter.Instance.clear[1]);
		hardScore.text = GetScoreString(StaticParameter.Instance.clear[2]);
		// The endless best is a floor count such as "37F"; the difficulties show one star per
		// rescued character.
		endlessScore.text = StaticParameter.Instance.clear[3] + "F";

		iTween.Init(menu);
		isCenter = true;

		// アイコン表示
		AdManager.Instance.ShowMoveIconView();
		
		SetSoundLabel();
	}

	private string GetScoreString(int score) {
		string str = string.Empty;
		// A score of 3 gives three stars, and 0 gives an empty string.
		for(int i = 0; i < score; i++) {
			str += "★";
		}
		return str;
	}

	private void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			// From the centred menu, Escape shows the closing cut-in; from a side panel, it slides
			// the menu back.
			if(isCenter) {
				AdManager.Instance.ShowCutinViewFinish();
			} else {
				OnPressBack();
			}
		}
	}

	// かんたんボタン
	public void OnPressEasy() {
		SoundManager.PlaySE(SoundManager.SE.CLICK);

		// The mode id indexes clear. The target floors are 250, 500 and 1000, and endless passes
		// -1 so no clear block is built.
		StaticParameter.Instance.selectId = 0;
		StaticParameter.Instance.selectFloor = 250;

		Application.LoadLevel("GameScene");
	}

	// ふつうボタン
	public void OnPressNormal() {
		SoundManager.PlaySE(SoundManager.SE.CLICK);

		StaticParameter.Instance.selectId = 1;
		StaticParameter.Instance.selectFloor = 500;

		Application.LoadLevel("GameScene");
	}

	// むずかしいボタン
	public void OnPressHard() {
		SoundManager.PlaySE(SoundManager.SE.CLICK);

		StaticParameter.Instance.selectId = 2;
		StaticParameter.Instance.selectFloor = 1000;

		Application.LoadLevel("GameScene");
	}

	// チャレンジボタン
	public void OnPressEndless() {
		SoundManager.PlaySE(SoundManager.SE.CLICK);

		StaticParameter.Instance.selectId = 3;
		StaticParameter.Instance.selectFloor = -1;

		Application.LoadLevel("GameScene");
	}


	// あそぶボタン
	public void OnPressStart() {
		SoundManager.PlaySE(SoundManager.SE.CLICK);

		// Slides the menu 320 local units left to show the mode buttons; help slides it the other
		// way.
		iTween.MoveTo(menu, iTween.Hash("x", -320, "time", 0.2f, "isLocal", true, "easeType", iTween.EaseType.easeOutCirc));
		isCenter = false;
	}

	// あそびかたボタン
	public void OnPressHelp() {
		SoundManager.PlaySE(SoundManager.SE.CLICK);

		iTween.MoveTo(menu, iTween.Hash("x", 320, "time", 0.2f, "isLocal", true, "easeType", iTween.EaseType.easeOutCirc));
		isCenter = false;
	}

	// もどるボタン
	public void OnPressBack() {
		SoundManager.PlaySE(SoundManager.SE.CLICK);

		iTween.MoveTo(menu, iTween.Hash("x", 0, "time", 0.2f, "isLocal", true, "easeType", iTween.EaseType.easeOutCirc));
		isCenter = true;
	}

	// もっとみる
	public void OnPressMoreApps() {
		SoundManager.PlaySE(SoundManager.SE.CLICK);

		AdManager.Instance.ShowGameFeat();
	}


	// サウンドボタン
	public void OnPressSound() {
		StaticParameter.Instance.isSound = !StaticParameter.Instance.isSound;

		SetSoundLabel();

		StaticParameter.Instance.Save();

		SoundManager.SetSoundPlay(StaticParameter.Instance.isSound);

		// The click plays after the new setting is applied, so it is heard only when sound has
		// just been turned on.
		SoundManager.PlaySE(SoundManager.SE.CLICK);
	}

	private void SetSoundLabel() {
		soundLabel.text = "Sound " + (StaticParameter.Instance.isSound ? "ON" : "OFF");
	}

}

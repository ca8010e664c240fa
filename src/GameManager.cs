/*
 * Runs a stage. It pre-builds floors of blocks, enemies and rescue targets, moves the camera and
 * floor counter forward as characters land on higher floors, and shows the game-over, pause and
 * clear dialogs. Time.timeScale acts as the shared pause switch: it is 0 from Start until one
 * frame has passed and while game over or pause is shown, which freezes Character and Boss
 * movement. StaticParameter supplies the mode and target floor and receives best records; a
 * selectFloor of 0 or less means endless play with no clear floor. dialogFlag marks any open
 * dialog and decides what Escape does.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour {

	// ブロック生成間隔
	public float blockInterval;

	// 生成個数
	public int precreateBlockNum;

	// 各ブロック
	public Blocks[] blockPrefabs;

	// 現在のフロア
	private int currentFloorId;

	// 作成したフロアのID
	private int createdFloorId;

	// 高さ
	public float wallHeight = 20.0f;

	// 壁
	public GameObject[] walls;

	// 敵出現頻度
	public int enemyFrequency = 3;
	public Enemy[] enemyPrefabs;

	// 仲間キャラ
	public int characterFrequency = 30;

	// 表示ラベル
	public UILabel floorLabel;

	public Character[] characters;

	// ゲームオーバー表示
	public TweenPosition gameOverTween;

	// ポーズ表示
	public TweenPosition pauseTween;

	// クリア表示
	public TweenPosition gameClearTween;


	// クリア関連
	public ClearBox clearBoxPrefab;
	private ClearBox clearBox;
	private bool clearFlag;


	// たまにGCをスタートさせる
	public float nextGCTime;
	

	// カメラ最低値
	private float minCameraY;


	// ダイアログ表示中
	private bool pauseFlag;
	/// <summary>
	/// dialogFlag is set by game over, pause and clear; pauseFlag is set only by pause.
	/// </summary>
	private bool dialogFlag;


	private void Start() {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// Held at 0 until LateStart, so characters skip their Update while the floors are being
		// built.
		Time.timeScale = 0.0f;

		iTween.Init(gameObject);

		// ブロック生成
		for(int i = 1; i < precreateBlockNum; i++) {
			CreateBlock(i);
		}

		// クリアブロック
		if(StaticParameter.Instance.selectFloor > 0) {
			CreateClearBlock();

			// For example, selectFloor 250 gives -(248 × blockInterval), the y of floor 248; the
			// camera target never goes below it.
			minCameraY = -((StaticParameter.Instance.selectFloor - 2) * blockInterval);
		}

		StartCoroutine("LateStart");
	}

	private IEnumerator LateStart() {
		// One frame passes with time stopped before play starts.
		yield return null;

		Time.timeScale = 1.0f;

		SoundManager.PlayBGM(SoundManager.BGM.GAME, true);
	}

	private void Update() {
		// Forces a collection every 10 seconds of level time.
		if(Time.timeSinceLevelLoad > nextGCTime) {
			System.GC.Collect();

			nextGCTime = Time.timeSinceLevelLoad + 10.0f;
		}
	}
	

	// 更新終了後に処理
	private void LateUpdate () {
		// 壁をずらす
		foreach(GameObject wall in walls) {
			// A wall more than wallHeight above the camera jumps down by two wall heights, so the
			// walls keep covering the view as it descends.
			if(wall.transform.position.y > transform.position.y + wallHeight) {
				wall.transform.position += Vector3.down * wallHeight * 2;
			}
		}

		// 死んでるか
		bool deathFlag = true;
		// Game over requires every character to be out of the living states; one living character
		// is enough to keep playing.
		foreach(Character character in characters) {
			if(character.IsLiving()) {
				deathFlag = false;
			}
		}

		// 死んでた場合
		if(deathFlag) {
			// ゲームオーバー表示

			if(!dialogFlag) {
				// dialogFlag makes these game-over steps run only once. After that, Escape goes to
				// the title scene.
				Time.timeScale = 0.0f;

				gameOverTween.enabled = true;
				dialogFlag = true;

				// 記録更新
				if(StaticParameter.Instance.selectId == 3) {
					// Endless mode (id 3) records the floor number shown on screen, currentFloorId
					// + 1, and keeps the best one.
					StaticParameter.Instance.clear[3] = Mathf.Max(StaticParameter.Instance.clear[3], currentFloorId + 1);
					StaticParameter.Instance.Save();
				}

				SoundManager.PlayBGM(SoundManager.BGM.GAMEOVER, false);
			} else if(Input.GetKeyDown(KeyCode.Escape)) {
				OnPressTitle();
			}
		} else {
			if(Input.GetKeyDown(KeyCode.Escape)) {
				// Escape toggles pause. While another dialog such as clear is open, it leaves for
				// the title scene instead.
				if(pauseFlag) {
					OnPressContinue();
				} else {
					if(!dialogFlag) {
						pauseTween.Reset();

						Time.timeScale = 0.0f;

						pauseTween.enabled = true;
						pauseFlag = true;
						dialogFlag = true;

						SoundManager.PauseBGM();

						SoundManager.PlaySE(SoundManager.SE.CLICK);
					} else {
						OnPressTitle();
					}
				}
			}
		}
	}


	// ブロックの上に乗った時
	public void LandFloor(int floorId, float y) {
		// 現在の高さを更新
		if(floorId > currentFloorId) {
			// 一つ上のフロアに行った場合のみ更新する

			currentFloorId = floorId;

			// The clamp applies only in clear mode and keeps the camera target from going below
			// minCameraY.
			if(minCameraY < 0.0f && y < minCameraY) {
				y = minCameraY;
			}

			// 一定フロアごとにブロックを作成
			for(int i = createdFloorId + 1; i < currentFloorId + precreateBlockNum; i++) {
				CreateBlock(i);
			}

			// カメラを移動
			iTween.MoveTo(gameObject, iTween.Hash("y", y, "time", 1.0f, "easeType", iTween.EaseType.easeOutQuart));

			// ラベル表示
			floorLabel.text = "" + (floorId + 1) + "F";
		}

		// クリア判定
		if(StaticParameter.Instance.selectFloor > 0 && floorId >= StaticParameter.Instance.selectFloor - 1 && !clearFlag) {
			// This check runs on every landing, not only on new floors, and clearFlag makes it
			// fire once. The clear block carries floorId selectFloor - 1, so landing on it clears
			// the stage.
			gameClearTween.enabled = true;
			dialogFlag = true;

			clearFlag = true;

			clearBox.SetClearFlag();

			// The score is the number of characters still living at clear time. It is kept as a
			// best value per difficulty, and the title screen shows it as stars.
			int helpCount = 0;
			foreach(Character character in characters) {
				if(character.IsLiving()) {
					helpCount++;
				}
			}

			// 記録更新
			StaticParameter.Instance.clear[StaticParameter.Instance.selectId] = Mathf.Max(StaticParameter.Instance.clear[StaticParameter.Instance.selectId], helpCount);
			StaticParameter.Instance.Save();

			SoundManager.PlayBGM(SoundManager.BGM.CLEAR, false);
		}
	}


	// フロアのブロック作成
	private void CreateBlock(int floorId) {
		// In clear mode, floors from selectFloor - 1 onward are left to CreateClearBlock.
		if(StaticParameter.Instance.selectFloor > 0 && floorId >= StaticParameter.Instance.selectFloor - 1) {
			// クリア後はブロックを作らない
			return;
		}

		int pattern = 1;
		// pattern picks the block prefab and shrinks with depth. Random.Range's upper bound is
		// exclusive, so floors below 100 get 4 to 7 and floors from 800 on get 1 or 2.
		if(floorId < 100) pattern = Random.Range(4, 8);
		else if(floorId < 200) pattern = Random.Range(4, 7);
		else if(floorId < 300) pattern = Random.Range(4, 6);
		else if(floorId < 400) pattern = Random.Range(3, 6);
		else if(floorId < 500) pattern = Random.Range(3, 5);
		else if(floorId < 600) pattern = Random.Range(2, 5);
		else if(floorId < 700) pattern = Random.Range(2, 4);
		else if(floorId < 800) pattern = Random.Range(1, 4);
		else pattern = Random.Range(1, 3);

		// location is 1 to 8, and x = location - 5. Together with the % 10 wraps below, this spans
		// ten positions, from -5 to 4.
		int location = Random.Range(0, 8) + 1;
		// When pattern + location reaches 10, location moves one step right and the piece is split
		// in two, with the overflow placed at the left edge, x = -5. For example, pattern 6 and
		// location 6 give location 7 and patternRest 3: prefab 3 at x = 2 and prefab 3 at x = -5.
		if(pattern + location >= 10) {
			location++;
			int patternRest = pattern + location - 10;
			Blocks blocks1 = Instantiate(blockPrefabs[pattern - patternRest]
				, new Vector3(location - 5, -floorId * blockInterval, 0.0f), Quaternion.identity) as Blocks;
			blocks1.floorId = floorId;
			Blocks blocks2 = Instantiate(blockPrefabs[patternRest]
				, new Vector3(0 - 5, -floorId * blockInterval, 0.0f), Quaternion.identity) as Blocks;
			blocks2.floorId = floorId;
		} else {
			Blocks blocks = Instantiate(blockPrefabs[pattern]
				, new Vector3(location - 5, -floorId * blockInterval, 0.0f), Quaternion.identity) as Blocks;
			blocks.floorId = floorId;
		}


		// This is checked before enemies, so a floor that is a multiple of both (30 with the
		// defaults) gets only a rescue target, and gets nothing at all if no character is waiting.
		if(floorId % characterFrequency == 0) {
			// 仲間キャラ生成チェック

			int characterId = -1;
			// The search starts at a random index and wraps around, taking the first character in
			// wait.
			int offset = Random.Range(0, characters.Length);
			for(int i = 0; i < characters.Length; i++) {
				if(characters[(offset + i) % characters.Length].IsWait()) {
					characterId = (offset + i) % characters.Length;
					break;
				}
			}

			// 生成
			if(characterId >= 0) {
				// Picks a random position from location to location + pattern - 1, wrapped into 0
				// to 9 and then shifted to x = -5 to 4.
				int charaLocation = (Random.Range(0, pattern) + location) % 10;
				characters[characterId].SetHelp(charaLocation - 5, -floorId * blockInterval);
			}
		} else if(floorId % enemyFrequency == 0) {
			// 敵生成チェック

			int enemyLocation = (Random.Range(0, pattern) + location) % 10;
			Enemy enemy = Instantiate(enemyPrefabs[0]
				, new Vector3(enemyLocation - 5, -floorId * blockInterval, 0.0f), Quaternion.identity) as Enemy;
			// Random facing, which decides the side from which touching this enemy is fatal.
			enemy.SetDirection(Random.Range(0, 2) == 0);
		}

		// Max keeps this value from going down when floors are built out of order.
		createdFloorId = Mathf.Max(createdFloorId, floorId);
	}


	// クリア時のブロック作成
	private void CreateClearBlock() {
		int floorId = StaticParameter.Instance.selectFloor - 1;

		// Places prefab 10 at the left edge, at the y a regular floor numbered selectFloor would
		// have, tagged with floorId selectFloor - 1 so that landing on it triggers the clear.
		Blocks blocks = Instantiate(blockPrefabs[10]
			, new Vector3(-5, -(floorId + 1) * blockInterval, 0.0f), Quaternion.identity) as Blocks;
		blocks.floorId = floorId;

		// クリアオブジェクト生成
		clearBox = Instantiate(clearBoxPrefab
			, new Vector3(0, -(floorId + 1) * blockInterval, 0.0f), Quaternion.identity) as ClearBox;
	}


	// リトライボタン押下
	public void OnPressRetry() {
		SoundManager.PlaySE(SoundManager.SE.CLICK);

		Application.LoadLevel("GameScene");
	}

	// タイトルボタン押下
	public void OnPressTitle() {
		SoundManager.PlaySE(SoundManager.SE.CLICK);

		Application.LoadLevel("TitleScene");
	}

	// 続ける押下
	public void OnPressContinue() {
		SoundManager.PlaySE(SoundManager.SE.CLICK);

		pauseTween.enabled = false;
		// Moves the pause panel back to its start position so the next pause slides it in again.
		pauseTween.position = pauseTween.from;

		Time.timeScale = 1.0f;
		pauseFlag = false;
		dialogFlag = false;

		SoundManager.ResumeBGM();
	}

	// もっとみる
	public void OnPressMoreApps() {
		SoundManager.PlaySE(SoundManager.SE.CLICK);

		AdManager.Instance.ShowGameFeat();
	}

	// レビューする
	public void OnPressReview() {
		SoundManager.PlaySE(SoundManager.SE.CLICK);

		Application.OpenURL("market://details?id=jp.quanovan.games.fivefallers");
	}


	// 現在のフロアを取得
	public int GetCurrentFloorId() {
		return currentFloorId;
	}

	// クリアしたかどうか
	public bool IsClearFlag() {
		return clearFlag;
	}

}

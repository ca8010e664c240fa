/*
 * Drives one player character as a small state machine. In walk and jump it moves by device tilt
 * under gravity; down plays a fall animation and then becomes wait; help parks it on a block until
 * it is rescued; wait hides it. Collision callbacks only write nextState, and Update applies that
 * on its next run, resets the animation counter when the state changes, and picks a sprite-sheet
 * cell from the current state's frame list. GameManager reads IsLiving and IsWait to decide game
 * over, rescue spawning and clear scores.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class Character : MonoBehaviour {

	/// <summary>
	/// walk, jump and down count as living. wait is hidden, and GameManager can place a character
	/// in wait as a new rescue target.
	/// </summary>
	public enum STATE {
		walk,
		jump,
		down,
		help,
		wait
	}

	// 移動速度
	public float speed = 5.0f;

	// 重力
	public float gravity = 10.0f;

	// 画像分割数
	public int textureSplitX = 4;
	public int textureSplitY = 2;

	// アニメーションスピード
	public float animationSpeed = 0.1f;

	// アニメーションコマ
	public int[] walkAnimation = { 4, 5, 6, 5 };
	/// <summary>
	/// Frame values are cell indices counted row by row across textureSplitX columns.
	/// </summary>
	public int[] jumpAnimation = { 7 };
	public int[] downAnimation = { 0, 1, 2 };
	public int[] helpAnimation = { 3 };


	// ゲームマネージャ
	public GameManager manager;

	// コントローラ
	private CharacterController controller;

	// Y軸の値
	private float moveY;

	// テクスチャ反転
	public GameObject textureObject;
	private Material textureMaterial;

	// テクスチャタイリング計算用
	private float textureTilingX;
	private float textureTilingY;

	// アニメーション用カウンタ
	private float animationCount;

	// 状態
	private STATE state;
	private STATE nextState;
	
	// ヘルプ処理時のコライダー
	public Collider helpCollider;


	// 初期化
	private void Start () {
		controller = GetComponent<CharacterController>();

		textureMaterial = textureObject.renderer.material;

		// Each cell's size as a UV fraction: a 4 by 2 sheet gives cells of 0.25 by 0.5.
		textureTilingX = 1.0f / textureSplitX;
		textureTilingY = 1.0f / textureSplitY;

		textureMaterial.mainTextureScale = new Vector2(textureTilingX, textureTilingY);
	}


	// 更新
	private void Update () {
		// GameManager holds timeScale at 0 until its first frame has passed and while game over or
		// pause is shown. During that time nothing here moves or animates.
		if(Time.timeScale < 0.01f) {
			// ゲーム開始前
			return;
		}

		STATE pastState = state;

		// This collider is switched back on only in the help branch, so the rescue trigger exists
		// only while the character waits for help.
		helpCollider.enabled = false;

		if(state == STATE.walk || state == STATE.jump) {
			// 通常動作

			// X方向移動
			float moveX = 0.0f;

			// iPhoneでの移動
			moveX = Input.acceleration.x;

			// Tilt has a dead zone of 0.1 and reaches full speed at 0.2. For example, x = 0.15
			// gives 0.05 × 10 = 0.5, and x = 0.25 is clamped to 1.
			if(Mathf.Abs(moveX) < 0.1f) {
				moveX = 0.0f;
			} else if(moveX > 0.0f) {
				moveX = Mathf.Clamp( (moveX - 0.1f) * 10.0f, 0.0f, 1.0f ) ;
			} else {
				moveX = Mathf.Clamp( (moveX + 0.1f) * 10.0f, -1.0f, 0.0f ) ;
			}

			// 地面との接触によるY方向移動リセット
			if(controller.isGrounded) {
				// Fall speed restarts from zero on each grounded frame, so gravity does not build
				// up while standing.
				moveY = 0.0f;
			}

			// Y方向移動計算
			moveY -= gravity * Time.deltaTime;

			// 移動
			controller.Move( (Vector3.right * moveX * speed + Vector3.up * moveY) * Time.deltaTime );

			// 2D設定なので移動の仕方により僅かにずれるため位置修正
			Vector3 position = transform.position;
			position.z = 0.0f;
			transform.position = position;

			// ジャンプ処理
			if(nextState == STATE.walk || nextState == STATE.jump) {
				// Only walk and jump are rewritten here. A down state set by
				// OnControllerColliderHit during the Move above is therefore kept.
				if(controller.isGrounded) {
					nextState = STATE.walk;
				} else {
					nextState = STATE.jump;
				}
			}

			// テクスチャ反転
			if(moveX > 0.0f) {
				// Turns the sprite to face the tilt direction. With no tilt it keeps its last
				// facing.
				textureObject.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
			} else if(moveX < 0.0f) {
				textureObject.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
			}
		
		} else if(state == STATE.down) {
			// やられてる処理

			// 当たらなくする
			controller.enabled = false;

			// With 3 down frames at 0.1 s each, wait starts once more than 0.2 s has been counted,
			// after the last frame has been shown.
			if(animationCount > animationSpeed * (downAnimation.Length - 1)) {
				nextState = STATE.wait;
			}

		} else if(state == STATE.help) {
			// 救助待ち処理
			controller.enabled = true;

			// The controller is re-enabled so the parked character takes part in collisions again.
			helpCollider.enabled = true;

		} else {
			// 待ち処理

			// 当たらなくする
			controller.enabled = false;
		}

		// 次の状態に移行
		state = nextState;

		// 状態が変化したらアニメーションカウンタをリセット
		if(state != pastState) {
			animationCount = 0.0f;
		}


		// Clears any pending change, so the next frame keeps this state unless a callback asks for
		// another.
		nextState = state;

		// アニメーション処理
		animationCount += Time.deltaTime;

		int pattern = 0;
		// Frame step index. For example, 0.35 s at 0.1 s per frame gives 3, which selects
		// walkAnimation[3] = 5.
		int animationId = (int)(animationCount / animationSpeed);

		switch(state) {
			case STATE.walk :
				pattern = walkAnimation[animationId % walkAnimation.Length];
				break;
			case STATE.jump :
				pattern = jumpAnimation[animationId % jumpAnimation.Length];
				break;
			case STATE.down :
				pattern = downAnimation[animationId % downAnimation.Length];
				break;
			case STATE.help :
				pattern = helpAnimation[animationId % helpAnimation.Length];
				break;
			case STATE.wait :
				// wait has no frames; the value -1 hides the sprite below.
				pattern = -1;
				break;
		}

		// コマが負の値なら非表示
		if(pattern < 0) {
			textureObject.renderer.enabled = false;
		} else {
			textureObject.renderer.enabled = true;
			// The column is pattern % columns and the row is pattern / columns. Pattern 6 on a
			// 4-column sheet gives an offset of (0.5, 0.5).
			textureMaterial.mainTextureOffset = new Vector2(textureTilingX * ( pattern % textureSplitX ), textureTilingY * ( pattern / textureSplitX ));
		}

	}


	// 何かとぶつかった時
	private void OnControllerColliderHit(ControllerColliderHit hit) {
		// ぶつかった時の方向
		float hitX = hit.moveDirection.x;
		float hitY = hit.moveDirection.y;

		// A hit counts as landing from above only when the character is moving down and the
		// vertical part of the motion is at least as large as the horizontal part.
		bool hitByTop = hitY < 0.0f && Mathf.Abs(hitY) >= Mathf.Abs(hitX);
		// True when the character was moving right, that is, touching the other object from its
		// left side.
		bool hitByLeft = hitX > 0.0f;

		// Floors are reported only while walking or jumping, so a character in down or help cannot
		// move the camera forward.
		if(hit.collider.gameObject.tag == "Block") {
			if(hitByTop) {
				// ブロックに乗る
				if(state == STATE.walk || state == STATE.jump) {
					Blocks blocks = hit.collider.gameObject.GetComponent<Blocks>();
					if(blocks != null) {
						manager.LandFloor(blocks.floorId, blocks.transform.position.y);
					}
				}
			}
		} else if(hit.collider.gameObject.tag == "Enemy") {
			// 敵に当たる

			Enemy enemy = hit.collider.gameObject.GetComponent<Enemy>();
			if(enemy != null) {
				// Every enemy that is touched is killed, whatever the direction of contact.
				enemy.Dead();
			}

			// A hit that is not from above is fatal only when the enemy's facing flag matches the
			// side of contact. Any other contact just plays the hit sound.
			if(!hitByTop && enemy.IsLeft() == hitByLeft) {
				// 横から当たった場合はやられる
				nextState = STATE.down;

				SoundManager.PlaySE(SoundManager.SE.DOWN);
			} else {
				SoundManager.PlaySE(SoundManager.SE.HIT);
			}
		} else if(hit.collider.gameObject.tag == "Help") {
			// なかまに当たる

			Character character = hit.collider.gameObject.transform.parent.GetComponent<Character>();
			if(character != null) {
				character.WakeUp();
			}
		}
	}

	private void OnTriggerEnter(Collider other) {
		// 基本的にやられる
		if(other.tag == "Boss" || other.tag == "Top" || other.tag == "Bottom") {
			// A character still waiting for rescue goes straight to the hidden wait state, without
			// sound, instead of playing the down animation.
			if(state == STATE.help) {
				nextState = STATE.wait;
			} else {
				nextState = STATE.down;

				SoundManager.PlaySE(SoundManager.SE.DOWN);
			}
		}
	}


	// 生きてるか？
	public bool IsLiving() {
		// down still counts as living until its animation ends and it turns into wait, so game
		// over waits for the fall to finish.
		return state == STATE.walk || state == STATE.jump || state == STATE.down;
	}

	// 救助待ちか？
	public bool IsWait() {
		return state == STATE.wait;
	}

	// 救助待ちにする
	public void SetHelp(float x, float y) {
		// Takes effect on this character's next Update.
		nextState = STATE.help;

		// 位置変更
		transform.position = new Vector3(x + 0.5f, y + 0.7f, 0.0f);
	}

	// 救出される
	public void WakeUp() {
		// On its next Update the walk branch turns movement back on.
		nextState = STATE.walk;

		SoundManager.PlaySE(SoundManager.SE.HELP);
	}


	// 状態取得
	public STATE GetState() {
		return state;
	}

}

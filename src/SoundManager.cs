/*
 * Lazily loaded, scene-persistent audio singleton with one BGM source and a ring of SE sources.
 * Its static wrappers go through Instance, so callers need no reference to it. Muting works
 * through volume: while isPlay is false both volumes are 0 but playback continues, and the stored
 * volumes come back on unmute.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	// BGMのID
	public enum BGM {
		GAME,
		CLEAR,
		GAMEOVER,
		NONE
	};

	// SEのID
	public enum SE {
		CLICK,
		FOOT,
		HIT,
		HELP,
		DOWN
	};

	private static SoundManager instance;
	
	// プレイヤー
	public AudioSource bgmPlayer;
	public AudioSource[] sePlayers;
	
	// 音源
	public AudioClip[] bgmClips;
	public AudioClip[] seClips;
	
	// SEプレーヤーの循環用
	private int currentSEPlayer;
	
	// 今再生してるBGM
	private BGM currentBGM = BGM.NONE;
	
	// 音出すかどうか
	public bool isPlay = true;
	
	// ボリューム
	public float bgmVolume = 0.5f;
	public float seVolume = 0.5f;


	public static SoundManager Instance {
		get {
			if(instance == null) {
				// Requires a prefab named SoundManager in a Resources folder that carries this
				// component.
				Object prefab = Resources.Load("SoundManager", typeof(GameObject));
				GameObject obj = Instantiate(prefab) as GameObject;
				DontDestroyOnLoad(obj);
				instance = obj.GetComponent<SoundManager>();
			}
			return instance;
		}
	}

	private void Start () {
		// Reads the saved sound setting at start-up, so a mute setting applies from the first
		// sound.
		isPlay = StaticParameter.Instance.isSound;

		SetBGMVolume(bgmVolume);
		SetSEVolume(seVolume);
	}


	// BGMの再生
	public static void PlayBGM(BGM id, bool loop) {
		Instance.PlayBGMInstance(id, loop);
	}
	
	private void PlayBGMInstance(BGM id, bool loop) {
		// The same BGM is left running if it is still playing; a non-looping one that has finished
		// is started again.
		if(id == currentBGM && bgmPlayer.isPlaying) {
			// 同じBGMなら何もしない
			return;
		}
		
		currentBGM = id;
		
		bgmPlayer.Stop();
		
		// Passing NONE just stops the current BGM.
		if(currentBGM != BGM.NONE) {
			// BGM再生
			bgmPlayer.clip = bgmClips[(int)id];
			bgmPlayer.loop = loop;
			
			bgmPlayer.Play();
		}
	}
	
	// BGMの停止
	public static void StopBGM() {
		Instance.bgmPlayer.Stop();
		Instance.currentBGM = BGM.NONE;
	}

	public static void PauseBGM() {
		Instance.bgmPlayer.Pause();
	}

	public static void ResumeBGM() {
		Instance.bgmPlayer.Play();
	}

	// SEの再生
	public static void PlaySE(SE id) {
		Instance.PlaySEInstance(id);
	}
	
	private void PlaySEInstance(SE id) {
		// 次のプレイヤー
		currentSEPlayer = (currentSEPlayer + 1) % sePlayers.Length;
		AudioSource player = sePlayers[currentSEPlayer];
		
		// 再生
		player.Stop();
		player.clip = seClips[(int)id];
		player.Play();
	}


	// 音のON/OFF
	public bool ToggleSoundInstance() {
		isPlay = !isPlay;

		SetBGMVolume(bgmVolume);
		SetSEVolume(seVolume);

		// A BGM that is playing starts again from the beginning.
		if(bgmPlayer.isPlaying) {
			bgmPlayer.Stop();
			bgmPlayer.Play();
		}

		return isPlay;
	}

	public static void SetSoundPlay(bool play) {
		Instance.SetSoundPlayInstance(play);
	}
	
	public void SetSoundPlayInstance(bool play) {
		isPlay = play;

		SetBGMVolume(bgmVolume);
		SetSEVolume(seVolume);

		if(bgmPlayer.isPlaying) {
			bgmPlayer.Stop();
			bgmPlayer.Play();
		}
	}
	
	
	
	// BGM再生中？
	public bool IsBGMPlaying() {
		return bgmPlayer.isPlaying;
	}
	
	// ヴォリュームアップ(BGM)
	public void SetBGMVolume(float volume) {
		bgmVolume = volume;

		if(isPlay) {
			bgmPlayer.volume = bgmVolume;
		} else {
			bgmPlayer.volume = 0.0f;
		}
	}
	
	// ヴォリュームアップ(SE)
	public void SetSEVolume(float volume) {
		seVolume = volume;

		if(isPlay) {
			foreach(AudioSource p in sePlayers) {
				p.volume = seVolume;
			}
		} else {
			foreach(AudioSource p in sePlayers) {
				p.volume = 0.0f;
			}
		}
	}
}

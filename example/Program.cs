// Plays the Unity player's part: builds in code what TitleScene, GameScene and the SoundManager
// prefab would hold, loads TitleScene and runs it from commands typed one a line.
using System;
using System.Globalization;
using System.Linq;
using Object = UnityEngine.Object;
using UnityEngine;

public static class Program {

	/// <summary>
	/// Printed after any line that Command rejects; each button name is turned into an OnPress
	/// method name by a tap.
	/// </summary>
	const string Commands = "commands: tap NAME (a button: Start Help Back Easy Normal Hard Endless Sound MoreApps Retry Title Continue Review), tilt X, back, wait SECONDS";

	/// <summary>
	/// The scene builders set these; a later scene load destroys the old objects, and the stub's ==
	/// then reads them as null, so title != null is true only while TitleScene is loaded.
	/// </summary>
	public static TitleManager title;
	public static GameManager game;
	public static Boss boss;

	/// <summary>
	/// Two arguments set the screen size in pixels, and int.Parse throws if either is not a number;
	/// otherwise the stub's 640 by 960 stays.
	/// </summary>
	public static void Main(string[] args) {
		if(args.Length == 2) {
			Screen.width = int.Parse(args[0]);
			Screen.height = int.Parse(args[1]);
		}
		// Registering must come first: LoadLevel only records the name, and the first Frame looks
		// it up in Host.scenes, builds TitleScene and runs Start and Update once.
		Register();
		Application.LoadLevel("TitleScene");
		Host.Frame();
		Show();
		string line;
		// The loop ends when input ends and ReadLine gives null.
		while((line = Console.ReadLine()) != null) {
			if(Command(line)) {
				Show();
			} else {
				Console.WriteLine(Commands);
			}
		}
	}

	public static void Register() {
		Host.scenes["TitleScene"] = BuildTitle;
		Host.scenes["GameScene"] = BuildGame;
		Resources.assets["SoundManager"] = SoundManagerPrefab();
	}

	public static bool Command(string line) {
		// Empty entries are dropped so that repeated spaces still give two words; tabs are not
		// separators.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float value = 0.0f;
		// True only for exactly two words whose second is an invariant-culture number: "wait 1.5"
		// gives 1.5 in any locale, while "wait 1,5" is rejected and prints the usage.
		bool number = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		// A tap or back gets a second frame, so that a scene it loads is on screen.
		if(words.Length == 1 && words[0] == "back") {
			// Input.Next in the next Frame moves the press into GetKeyDown, so Escape reads as
			// down for that one frame only.
			Input.Press(KeyCode.Escape);
			Host.Frame();
			Host.Frame();
		} else if(words.Length == 2 && words[0] == "tap") {
			(title != null ? title.gameObject : game.gameObject).SendMessage("OnPress" + words[1]);
			Host.Frame();
			Host.Frame();
		} else if(number && words[0] == "tilt") {
			// The tilt stays until the next tilt, and no frame runs here, so nothing reacts to it
			// before a later wait, tap or back.
			Input.acceleration = new Vector3(value, 0, 0);
		} else if(number && words[0] == "wait") {
			// Runs seconds * 60 frames, counting up while i is below that product: "wait 0.5"
			// gives 30 frames, "wait 0.01" gives 1 and a negative value gives none.
			Host.Run(value);
		} else {
			return false;
		}
		return true;
	}

	// Prints the screen as text.
	static void Show() {
		Console.Write(title != null ? "[TitleScene] menu x " + title.menu.transform.localPosition.x : "[GameScene]");
		// Only live objects are listed, so prefabs and labels under inactive or destroyed objects
		// are not printed.
		foreach(UILabel label in Object.FindObjectsOfType<UILabel>()) {
			Console.Write(" | " + label.name + ": " + label.text);
		}
		// Panels start disabled, so only the ones that have been enabled are listed.
		foreach(TweenPosition panel in Object.FindObjectsOfType<TweenPosition>().Where(p => p.enabled)) {
			Console.Write(" | panel " + panel.name);
		}
		Console.WriteLine();
		if(title == null) {
			// GameManager sits on the camera object, so its transform is the camera's.
			Console.WriteLine("  camera y " + game.transform.position.y.ToString("0.0", CultureInfo.InvariantCulture) + ", boss y " + boss.transform.position.y.ToString("0.0", CultureInfo.InvariantCulture));
			Console.WriteLine("  " + string.Join("  ", game.characters.Select(c => c.name + " " + c.GetState() + " " + c.transform.position)));
		}
	}

	/// <summary>
	/// The position is set after parenting, so x and y are taken relative to the parent.
	/// </summary>
	static GameObject Make(string name, float x, float y, GameObject parent = null, string tag = "Untagged") {
		GameObject obj = new GameObject(name) { tag = tag };
		if(parent != null) obj.transform.parent = parent.transform;
		obj.transform.localPosition = new Vector3(x, y, 0);
		return obj;
	}

	/// <summary>
	/// The stub's physics uses only x and y, so the depth of 1 has no effect.
	/// </summary>
	static BoxCollider Box(GameObject obj, float x, float y, float width, float height, bool trigger = false) {
		BoxCollider box = obj.AddComponent<BoxCollider>();
		box.center = new Vector3(x, y, 0);
		box.size = new Vector3(width, height, 1);
		box.isTrigger = trigger;
		return box;
	}

	static UILabel Label(string name, string text) {
		UILabel label = Make(name, 0, 0).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	// A dialog that slides in from above the screen when enabled.
	static TweenPosition Panel(string name) {
		// Starting at y 480 and copied into from; to keeps its zero default, so the panel slides
		// to the origin.
		TweenPosition tween = Make(name, 0, 480).AddComponent<TweenPosition>();
		tween.from = tween.position;
		tween.duration = 0.3f;
		tween.enabled = false;
		return tween;
	}

	static GameObject Camera() {
		GameObject camera = Make("Camera", 0, 0);
		camera.AddComponent<Camera>();
		camera.AddComponent<ResizeCamera>();
		return camera;
	}

	static void BuildTitle() {
		Camera();
		title = Make("TitleManager", 0, 0).AddComponent<TitleManager>();
		title.menu = Make("Menu", 0, 0);
		title.easyScore = Label("Easy", "");
		title.normalScore = Label("Normal", "");
		title.hardScore = Label("Hard", "");
		title.endlessScore = Label("Endless", "");
		title.soundLabel = Label("Sound", "");
	}

	// One unit a column, ten columns from x = -5; the screen shows 7.5 above and below the camera, the
	// triggers start 9 off it, and floors are made no further below than the screen shows.
	static void BuildGame() {
		GameObject camera = Camera();
		game = camera.AddComponent<GameManager>();
		// A scene builder runs inside Frame before the Start calls, so these values are already in
		// place when GameManager starts.
		game.blockInterval = 2.0f;
		game.precreateBlockNum = 4;
		// As children of the camera these triggers move with it; centred at ±11 with height 4,
		// they span from 9 to 13 off the camera.
		Box(Make("Top", 0, 11, camera, "Top"), 0, 0, 20, 4, true);
		Box(Make("Bottom", 0, -11, camera, "Bottom"), 0, 0, 20, 4, true);
		Box(Make("BlockErase", 0, 11, camera), 0, 0, 20, 4, true).gameObject.AddComponent<BlockErase>();

		// Blocks of 1 to 7 columns and the whole-width clear floor, pivot at the left end, top face at y.
		game.blockPrefabs = new Blocks[11];
		foreach(int width in new[] { 1, 2, 3, 4, 5, 6, 7, 10 }) {
			GameObject block = Make("Block" + width, 0, 0, null, "Block");
			// The centre at width / 2 puts the pivot at the left end: width 4 spans x 0 to 4 and y
			// -0.5 to 0.
			Box(block, width / 2.0f, -0.25f, width, 0.5f);
			// Indexed by width, so slots 0, 8 and 9 stay null.
			game.blockPrefabs[width] = Host.Prefab(block).AddComponent<Blocks>();
		}
		GameObject enemy = Make("Enemy", 0, 0, null, "Enemy");
		Box(enemy, 0.5f, 0.4f, 0.8f, 0.8f);
		game.enemyPrefabs = new[] { enemy.AddComponent<Enemy>() };
		game.enemyPrefabs[0].textureObject = Make("Texture", 0.5f, 0.4f, enemy);
		game.enemyPrefabs[0].textureObject.AddComponent<Renderer>();
		// The script is added before Prefab takes the object out of the scene; no frame runs in
		// between, so it never starts.
		Host.Prefab(enemy);
		game.clearBoxPrefab = Make("ClearBox", 0, 0).AddComponent<ClearBox>();
		game.clearBoxPrefab.clearOff = Make("Off", 0, 0.5f, game.clearBoxPrefab.gameObject);
		game.clearBoxPrefab.clearOn = Make("On", 0, 0.5f, game.clearBoxPrefab.gameObject);
		game.clearBoxPrefab.clearFX = Make("FX", 0, 0.5f, game.clearBoxPrefab.gameObject);
		Host.Prefab(game.clearBoxPrefab.gameObject);

		game.floorLabel = Label("Floor", "1F");
		game.gameOverTween = Panel("GameOver");
		game.pauseTween = Panel("Pause");
		game.gameClearTween = Panel("Clear");
		game.walls = new GameObject[2];
		for(int i = 0; i < 2; i++) {
			// Two wall pieces, the second one wallHeight lower; wallHeight is GameManager's own
			// default because it is not set here.
			game.walls[i] = Make("Wall", 0, -i * game.wallHeight);
			// The boxes span x -6 to -5 and 5 to 6, just outside the ten columns from -5 to 5.
			Box(Make("Left", -5.5f, 0, game.walls[i]), 0, 0, 1, game.wallHeight);
			Box(Make("Right", 5.5f, 0, game.walls[i]), 0, 0, 1, game.wallHeight);
		}
		boss = Make("Boss", 0, 12, null, "Boss").AddComponent<Boss>();
		boss.manager = game;
		Box(boss.gameObject, 0, 0, 20, 1, true);

		// The player stands on a floor-0 block; the companions wait in the Top trigger until CreateBlock places them.
		((Blocks)Object.Instantiate(game.blockPrefabs[4], new Vector3(-2, 0, 0), Quaternion.identity)).floorId = 0;
		game.characters = new Character[5];
		for(int i = 0; i < 5; i++) {
			// The player's half-height of 0.7 puts its feet on y 0. Friends 1 to 4 stand at x
			// -3.5, -1.5, 0.5 and 2.5 at y 11, inside the Top trigger.
			GameObject obj = Make(i == 0 ? "Player" : "Friend" + i, i == 0 ? 0.5f : i * 2 - 5.5f, i == 0 ? 0.7f : 11);
			CharacterController controller = obj.AddComponent<CharacterController>();
			controller.radius = 0.4f;
			controller.height = 1.4f;
			Character character = game.characters[i] = obj.AddComponent<Character>();
			character.manager = game;
			character.textureObject = Make("Texture", 0, 0, obj);
			character.textureObject.AddComponent<Renderer>();
			// As a child of the character, this box is skipped by the character's own Move sweeps.
			character.helpCollider = Box(Make("Help", 0, 0, obj, "Help"), 0, 0, 1, 1.6f);
		}
	}

	// One BGM source, four SE sources, blank clips named after the BGM and SE values.
	static GameObject SoundManagerPrefab() {
		SoundManager sound = Make("SoundManager", 0, 0).AddComponent<SoundManager>();
		sound.bgmPlayer = Make("BGM", 0, 0, sound.gameObject).AddComponent<AudioSource>();
		sound.sePlayers = Enumerable.Range(0, 4).Select(i => Make("SE" + i, 0, 0, sound.gameObject).AddComponent<AudioSource>()).ToArray();
		// Enum.GetNames lists names in order of their values, so each clip sits at the index of
		// its value when the values run from 0 upward.
		sound.bgmClips = Enum.GetNames(typeof(SoundManager.BGM)).Select(name => new AudioClip(name)).ToArray();
		sound.seClips = Enum.GetNames(typeof(SoundManager.SE)).Select(name => new AudioClip(name)).ToArray();
		return Host.Prefab(sound.gameObject);
	}
}

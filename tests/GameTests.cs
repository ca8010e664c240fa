// One test a job the game does, then the rules the jobs rest on; the scenes come from the example's builders.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable {
	/// <summary>
	/// The path is shared by every test and launch. The constructor deletes the file, so each test
	/// starts with no saved records, while Launch reopens the same file, so anything saved survives
	/// a relaunch within one test.
	/// </summary>
	static readonly string prefs = Path.Combine(Path.GetTempPath(), "game-tests-prefs.txt");
	/// <summary>
	/// Holds the real console writer so Dispose can put it back after the constructor redirects
	/// output into printed.
	/// </summary>
	readonly TextWriter console = Console.Out;
	/// <summary>
	/// Collects everything the game prints, such as "[sound] HIT" or "[ad] icon ad" lines, which
	/// tests read back through TakePrinted.
	/// </summary>
	readonly StringWriter printed = new StringWriter();

	/// <summary>
	/// Screen size, random seed and console are process-wide, so this setup runs before each test
	/// and tests cannot run side by side. A fixed 640 by 960 screen and seed 1 make layouts repeat
	/// from run to run.
	/// </summary>
	public GameTests() {
		File.Delete(prefs);
		Screen.width = 640;
		Screen.height = 960;
		UnityEngine.Random.seed = 1;
		Console.SetOut(printed);
		Launch();
	}

	/// <summary>
	/// Only the console is restored; the prefs file is left until the next constructor deletes it.
	/// </summary>
	public void Dispose() {
		Console.SetOut(console);
	}

	// A new launch of the app on the same prefs file.
	static void Launch() {
		Host.Reset();
		// The prefs are opened before the title loads, so the title can show what an earlier
		// launch saved, as TitleShowsTheBestRecordsOfAnEarlierRun checks.
		PreviewLabs.PlayerPrefs.Open(prefs);
		Program.Register();
		Application.LoadLevel("TitleScene");
		Host.Frame();
	}

	static void Play(params string[] commands) {
		// A rejected command fails the test, with the command text as the message, so a mistyped
		// command names itself.
		foreach(string command in commands) Assert.True(Program.Command(command), command);
	}

	static GameManager Game { get { return Program.game; } }
	/// <summary>
	/// The player is the first character. Companions follow it in the same list, and one of them is
	/// used as characters[1] further down.
	/// </summary>
	static Character Player { get { return Program.game.characters[0]; } }
	static AudioSource Music { get { return SoundManager.Instance.bgmPlayer; } }

	static string Text(string label) {
		// Single throws unless exactly one label has the name, so a missing or duplicated label
		// fails the test.
		return Object.FindObjectsOfType<UILabel>().Single(l => l.name == label).text;
	}

	static Blocks[] Floor(int floorId) {
		// A floor can hold one or two blocks, as BlocksNarrowWithDepth checks, so callers get an
		// array.
		return Object.FindObjectsOfType<Blocks>().Where(b => b.floorId == floorId).ToArray();
	}

	// Drops the player just above a block of the floor and plays a second, as a fall onto it would.
	static void LandOn(int floorId) {
		Player.transform.position = Floor(floorId)[0].transform.position + new Vector3(0.5f, 0.75f, 0);
		Host.Run(1.0f);
	}

	// A short tower of the given floors in easy mode.
	static void PlayShortEasy(int floors) {
		Program.title.OnPressEasy();
		// This must come after OnPressEasy, which sets 250 floors, and before the frame, so
		// PlayShortEasy(3) clears on landing at floor 2.
		StaticParameter.Instance.selectFloor = floors;
		Host.Frame();
	}

	static Enemy PlaceEnemy(float x, bool left) {
		Enemy enemy = (Enemy)Object.Instantiate(Game.enemyPrefabs[0], new Vector3(x, 0, 0), Quaternion.identity);
		// The facing decides whether a walking character meets the enemy's back or its face.
		enemy.SetDirection(left);
		return enemy;
	}

	/// <summary>
	/// Returns the output printed so far and then empties it, so a check sees only what one step
	/// printed. Calling it and ignoring the result drops earlier output.
	/// </summary>
	string TakePrinted() {
		string text = printed.ToString();
		printed.GetStringBuilder().Clear();
		return text;
	}

	[Fact]
	public void TitleShowsTheBestRecordsOfAnEarlierRun() {
		// The indexes are Easy, Normal, Hard and Endless. The first three hold star counts and the
		// last a floor, so 2 becomes "★★", 0 an empty label and 42 "42F".
		StaticParameter.Instance.clear = new[] { 2, 0, 5, 42 };
		StaticParameter.Instance.Save();
		Launch();
		Assert.Equal(new[] { "★★", "", "★★★★★", "42F" }, new[] { Text("Easy"), Text("Normal"), Text("Hard"), Text("Endless") });
	}

	[Fact]
	public void MenuSlidesAndBackReturnsFromSidePanelsOrShowsTheFinishAd() {
		Transform menu = Program.title.menu.transform;
		// Start slides the menu 320 left, half the 640 screen; Help slides it 320 right.
		Play("tap Start", "wait 0.25");
		Assert.Equal(-320, menu.localPosition.x, 3);
		Play("back", "wait 0.25");
		Assert.Equal(0, menu.localPosition.x, 3);
		Play("tap Help", "wait 0.25");
		Assert.Equal(320, menu.localPosition.x, 3);
		Play("tap Back", "wait 0.25");
		Assert.Equal(0, menu.localPosition.x, 3);
		Assert.DoesNotContain("cut-in", TakePrinted());
		// Only back pressed at the top level shows the finish cut-in ad.
		Play("back");
		Assert.Contains("[ad] Finish cut-in ad", TakePrinted());
	}

	[Fact]
	public void SoundGoesOffAndOnKeepingItsVolumeAndHoldsOnTheNextStart() {
		Play("tap Sound");
		Assert.Equal("Sound OFF", Text("Sound"));
		Launch();
		Assert.Equal("Sound OFF", Text("Sound"));
		Play("tap Easy", "wait 0.1");
		Assert.Equal("GAME", Music.clip.name);
		// With sound off the music still starts, but at volume 0; turning it on restores 0.5.
		Assert.Equal(0.0f, Music.volume);
		Assert.All(SoundManager.Instance.sePlayers, p => Assert.Equal(0.0f, p.volume));
		Play("tap Title", "tap Sound");
		Assert.Equal("Sound ON", Text("Sound"));
		Assert.Equal(0.5f, Music.volume);
		Assert.All(SoundManager.Instance.sePlayers, p => Assert.Equal(0.5f, p.volume));
	}

	[Fact]
	public void EachModeOpensTheGameWithItsClearFloor() {
		// The second item is the expected floor count, with -1 for Endless. Normal with 500 gives
		// a top floor id of 499 and a lowest block at -1000. Endless builds only floors 0 to 3,
		// with its lowest block at -6.
		foreach(var mode in new[] { ("Easy", 250), ("Normal", 500), ("Hard", 1000), ("Endless", -1) }) {
			Launch();
			Play("tap " + mode.Item1);
			Assert.Equal(mode.Item2, StaticParameter.Instance.selectFloor);
			Assert.Equal(mode.Item2 > 0 ? mode.Item2 - 1 : 3, Object.FindObjectsOfType<Blocks>().Max(b => b.floorId));
			Assert.Equal(-2.0f * Math.Max(mode.Item2, 3), Object.FindObjectsOfType<Blocks>().Min(b => b.transform.position.y));
		}
	}

	[Fact]
	public void FloorsAreBuiltAheadAndRemovedAboveWhileTheWallsLeapfrog() {
		Play("tap Endless");
		Assert.Equal(new[] { 0, 1, 2, 3 }, Object.FindObjectsOfType<Blocks>().Select(b => b.floorId).Distinct().OrderBy(f => f));
		// The one enemy stands on floor 3, two units down per floor.
		Assert.Equal(-6.0f, Object.FindObjectsOfType<Enemy>().Single().transform.position.y);
		for(int floorId = 1; floorId <= 11; floorId++) LandOn(floorId);
		// After landing on floor 11 the game sits 2 per floor lower, at -22. Floors are built
		// three ahead, to 14, and those up to 6 are gone.
		Assert.Equal(-22.0f, Game.transform.position.y, 2);
		Assert.Equal(14, Object.FindObjectsOfType<Blocks>().Max(b => b.floorId));
		Assert.True(Object.FindObjectsOfType<Blocks>().All(b => b.floorId > 6));
		Assert.True(Object.FindObjectsOfType<Enemy>().All(e => e.transform.position.y < -12.0f));
		// The two walls keep 20 apart and move down past each other as play descends.
		Assert.Equal(new[] { -40.0f, -20.0f }, Game.walls.Select(w => w.transform.position.y));
	}

	[Fact]
	public void TiltingWalksThePlayerOffItsBlockOntoALowerFloor() {
		Play("tap Easy", "tilt 0.3", "wait 1.5", "tilt 0", "wait 1");
		int floorId = Game.GetCurrentFloorId();
		Assert.True(floorId > 0);
		Assert.Equal(Character.STATE.walk, Player.GetState());
		// Floor ids start at 0, so floor 4 shows as "5F".
		Assert.Equal((floorId + 1) + "F", Text("Floor"));
		Assert.Equal(-2.0f * floorId, Game.transform.position.y, 2);
		// Floor 249, the last floor of Easy, is left out; otherwise building reaches three floors
		// below the current one.
		Assert.Equal(floorId + 3, Object.FindObjectsOfType<Blocks>().Where(b => b.floorId < 249).Max(b => b.floorId));
	}

	[Fact]
	public void LandingOnAnEnemyKnocksItOut() {
		Play("tap Easy", "wait 0.1");
		Enemy enemy = PlaceEnemy(1, true);
		// The player falls from 3.0 onto the enemy at x 1 and should end up standing at 0.7 on
		// floor 0.
		Player.transform.position = new Vector3(1.5f, 3.0f, 0);
		Play("wait 1");
		Assert.Contains("[sound] HIT", TakePrinted());
		Assert.Equal(Character.STATE.walk, Player.GetState());
		Assert.Equal(0.7f, Player.transform.position.y, 2);
		// The knocked-out enemy falls and is destroyed about two seconds later.
		Assert.InRange(enemy.transform.position.y, -40.0f, -5.0f);
		Play("wait 2");
		Assert.True(enemy == null);
	}

	[Fact]
	public void ACompanionWaitsOnEveryThirtiethFloorAndWakesWhenTouched() {
		Play("tap Easy", "wait 0.5");
		for(int floorId = 1; floorId <= 29; floorId++) LandOn(floorId);
		Character friend = Game.characters.Single(c => c.GetState() == Character.STATE.help);
		// The companion waits on floor 30 at 0.7 above its floor: -2 × 30 + 0.7 = -59.3.
		Assert.Equal(-59.3f, friend.transform.position.y, 2);
		Player.transform.position = friend.transform.position + new Vector3(0, 2, 0);
		TakePrinted();
		Play("wait 0.5");
		Assert.Contains("[sound] HELP", TakePrinted());
		Assert.Equal(Character.STATE.walk, friend.GetState());
	}

	[Fact]
	public void TheBossComesDownWithinTwelveOfTheCameraAndDownsThePlayer() {
		Play("tap Easy", "wait 1");
		// The boss starts 11 above, then follows the camera down and keeps 11 to 12 above it.
		Assert.Equal(11.0f, Program.boss.transform.position.y, 1);
		LandOn(1);
		LandOn(2);
		LandOn(3);
		Assert.InRange(Program.boss.transform.position.y - Game.transform.position.y, 11.0f, 12.0f);
		TakePrinted();
		Play("wait 12");
		Assert.Contains("[sound] DOWN", TakePrinted());
		Assert.Equal(Character.STATE.wait, Player.GetState());
	}

	[Fact]
	public void GameOverStopsPlaySavesTheEndlessFloorAndLeadsToRetryOrTitle() {
		Play("tap Endless", "wait 0.1");
		LandOn(1);
		LandOn(2);
		Play("wait 12");
		Assert.Equal(0.0f, Time.timeScale);
		Assert.Equal(Game.gameOverTween.to.y, Game.gameOverTween.position.y);
		Assert.Equal("GAMEOVER", Music.clip.name);
		// Reaching floor 2 in Endless is saved as 3, the floor as displayed, and the title later
		// shows "3F".
		Assert.Equal(3, StaticParameter.Instance.clear[3]);
		Play("tap Retry", "wait 0.1");
		Assert.Equal("1F", Text("Floor"));
		Assert.Equal("GAME", Music.clip.name);
		Play("wait 12", "back");
		Assert.Equal("3F", Text("Endless"));
	}

	[Fact]
	public void LandingOnTheLastFloorClearsTheModeAndSavesTheRescuedCount() {
		PlayShortEasy(3);
		LandOn(1);
		LandOn(2);
		Assert.True(Game.gameClearTween.enabled);
		Assert.True(Object.FindObjectsOfType<ClearBox>().Single().clearOn.activeSelf);
		Assert.Equal("CLEAR", Music.clip.name);
		Launch();
		// With no companion picked up, clearing saves one star.
		Assert.Equal("★", Text("Easy"));
	}

	[Fact]
	public void BackPausesAndBackOrContinueResumes() {
		Play("tap Easy", "wait 0.5", "back", "wait 1");
		float bossY = Program.boss.transform.position.y;
		Assert.Equal(Game.pauseTween.to.y, Game.pauseTween.position.y);
		Assert.False(Music.isPlaying);
		Play("wait 1");
		// The boss must not move while paused.
		Assert.Equal(bossY, Program.boss.transform.position.y);
		Play("back", "wait 1");
		Assert.False(Game.pauseTween.enabled);
		Assert.True(Music.isPlaying);
		Assert.True(Program.boss.transform.position.y < bossY);
		Play("back", "tap Continue");
		Assert.Equal(1.0f, Time.timeScale);
	}

	[Fact]
	public void LinksOpenTheAppWallAndStorePageAndTheIconAdShowsOncePerRun() {
		// MoreApps is tapped twice, on the title and in play; Review opens the store page.
		Play("tap MoreApps", "tap Easy", "tap Review", "tap MoreApps", "tap Title");
		string text = TakePrinted();
		// Splitting on the call text gives one more piece than it has occurrences, so 2 here means
		// the app wall was shown twice.
		Assert.Equal(2, text.Split("[android] jp.basicinc.gamefeat.android.sdk.controller.GameFeatAppController.show(com.unity3d.player.UnityPlayer.currentActivity)").Length - 1);
		Assert.Contains("[url] market://details?id=", text);
		// A length of 2 means the icon ad appeared exactly once across both screens.
		Assert.Equal(2, text.Split("[ad] icon ad").Length);
	}

	[Fact]
	public void TheViewKeepsItsAspectCentredOnWiderAndAtTheTopOnTallerScreens() {
		// Each tuple holds screen width, screen height, view x and view y. At 1280 by 960 the
		// 640-wide view is centred with 320 on each side. At 640 by 1136 it sits at the top, 176 =
		// 1136 − 960 up from the bottom.
		foreach(var screen in new[] { (1280, 960, 320, 0), (640, 1136, 0, 176) }) {
			Screen.width = screen.Item1;
			Screen.height = screen.Item2;
			Launch();
			Rect view = Object.FindObjectsOfType<Camera>().Single().pixelRect;
			Assert.Equal(new[] { screen.Item3, screen.Item4, 640, 960 }, new[] { view.x, view.y, view.width, view.height }.Select(v => (int)v));
		}
	}

	[Fact]
	public void OneSoundManagerPlaysTheGameMusicAndRoundRobinsTheEffects() {
		Play("tap Start", "tap Back", "tap Help", "tap Back");
		SoundManager sound = SoundManager.Instance;
		// Four clicks leave every effect player holding CLICK, which happens only if clicks rotate
		// across the players.
		Assert.All(sound.sePlayers, p => Assert.Equal("CLICK", p.clip.name));
		Play("tap Start", "tap Easy", "wait 0.1");
		Assert.Same(sound, Object.FindObjectsOfType<SoundManager>().Single());
		Assert.True(Music.isPlaying && Music.loop);
		Assert.Equal("GAME", Music.clip.name);
	}

	[Fact]
	public void TiltHasADeadZoneThenScalesTenfoldUpToFullSpeed() {
		Play("tap Easy", "wait 0.1");
		// Each pair is a tilt and the x shift expected after 0.2 s: none at 0.05, ±0.5 at ±0.15,
		// and 1.0 at 0.5.
		foreach(var tilt in new[] { (0.05f, 0.0f), (0.15f, 0.5f), (-0.15f, -0.5f), (0.5f, 1.0f) }) {
			Player.transform.position = new Vector3(0.5f, 0.7f, 0);
			Play("tilt " + tilt.Item1, "wait 0.2");
			Assert.Equal(0.5f + tilt.Item2, Player.transform.position.x, 2);
		}
	}

	[Fact]
	public void WalkingIntoAnEnemysBackKnocksItOutButIntoItsFaceDownsTheCharacter() {
		Play("tap Easy", "wait 0.1");
		// Facing right at x 1, the enemy has its back to the player walking right, so it is
		// knocked out; the next one faces left and downs the player.
		Enemy enemy = PlaceEnemy(1, false);
		Play("tilt 0.3", "wait 0.1", "tilt 0");
		Assert.Contains("[sound] HIT", TakePrinted());
		Assert.False(enemy.collider.enabled);
		Assert.Equal(Character.STATE.walk, Player.GetState());
		Player.transform.position = new Vector3(0.5f, 0.7f, 0);
		PlaceEnemy(1, true);
		Play("tilt 0.3", "wait 0.1");
		Assert.Contains("[sound] DOWN", TakePrinted());
		Assert.Equal(Character.STATE.down, Player.GetState());
	}

	[Fact]
	public void LeavingTheScreenDownsACharacterButAWaitingCompanionIsJustLost() {
		Play("tap Easy", "wait 0.5");
		// Puts the companion at y -10, off screen. It is lost silently and stays waiting, while
		// the player above the top at 9.0 is downed.
		Game.characters[1].SetHelp(0, -10);
		TakePrinted();
		Play("wait 0.1");
		Assert.DoesNotContain("DOWN", TakePrinted());
		Assert.Equal(Character.STATE.wait, Game.characters[1].GetState());
		Player.transform.position = new Vector3(0.5f, 9.0f, 0);
		Play("wait 0.1");
		Assert.Contains("[sound] DOWN", TakePrinted());
	}

	[Fact]
	public void EnemiesStandOnEveryThirdFloorAndCompanionsOnEveryThirtieth() {
		Play("tap Endless", "wait 0.5");
		Game.LandFloor(60, -120.0f);
		// Landing on 60 builds to 63, three ahead. Enemies stand on every third floor except those
		// divisible by 30, where companions stand instead; -y / 2 turns an enemy's height back
		// into its floor, so -6 gives 3.
		Assert.Equal(Enumerable.Range(1, 63).Where(f => f % 3 == 0 && f % 30 != 0), Object.FindObjectsOfType<Enemy>().Select(e => (int)Math.Round(-e.transform.position.y / 2)).OrderBy(f => f));
		Assert.Equal(new[] { -119.3f, -59.3f }, Game.characters.Select(c => (float)Math.Round(c.transform.position.y, 1)).Where(y => y < 0).OrderBy(y => y));
	}

	[Fact]
	public void BlocksNarrowWithDepthAndOnePastColumnNineWrapsRound() {
		// These are the bounds on a floor's total block width for each hundred floors, capped at
		// index 8. Floor 450 uses index 4, so its width must be 3 to 4.
		int[] least = { 4, 4, 4, 3, 3, 2, 2, 1, 1 }, most = { 7, 6, 5, 5, 4, 4, 3, 3, 2 };
		Play("tap Endless");
		Game.LandFloor(900, -1800.0f);
		foreach(IGrouping<int, Blocks> floor in Object.FindObjectsOfType<Blocks>().Where(b => b.floorId > 0).GroupBy(b => b.floorId)) {
			Blocks[] blocks = floor.OrderBy(b => b.transform.position.x).ToArray();
			float[] left = blocks.Select(b => b.transform.position.x).ToArray();
			float[] right = blocks.Select(b => b.transform.position.x + b.GetComponent<BoxCollider>().size.x).ToArray();
			float width = right.Sum() - left.Sum();
			Assert.InRange(width, least[Math.Min(floor.Key / 100, 8)], most[Math.Min(floor.Key / 100, 8)]);
			// A single block ends at x 4 or less; two blocks touch the edges at -5 and 5 with a
			// gap between them.
			Assert.True(blocks.Length == 1 ? right[0] <= 4 : left[0] == -5 && right[1] == 5 && left[1] > right[0], "floor " + floor.Key);
		}
	}

	[Fact]
	public void RecordsAreKeptAsMaximaAndTheEndlessFloorOnlyInEndlessMode() {
		StaticParameter.Instance.clear = new[] { 3, 0, 0, 0 };
		PlayShortEasy(3);
		LandOn(1);
		LandOn(2);
		// The one star from this clear does not lower the saved 3, and a game over in Easy leaves
		// the Endless record at 0.
		Assert.Equal(3, StaticParameter.Instance.clear[0]);
		Play("back", "tap Easy", "wait 12");
		Assert.True(Game.gameOverTween.enabled);
		Assert.Equal(new[] { 3, 0, 0, 0 }, StaticParameter.Instance.clear);
	}

	[Fact]
	public void PlayBGMLeavesThePlayingTrackAndRestartsAPausedOne() {
		SoundManager.PlayBGM(SoundManager.BGM.GAME, true);
		TakePrinted();
		SoundManager.PlayBGM(SoundManager.BGM.GAME, true);
		// Asking again for the track already playing prints nothing; after a pause the same
		// request starts it again.
		Assert.DoesNotContain("GAME", TakePrinted());
		SoundManager.PauseBGM();
		SoundManager.PlayBGM(SoundManager.BGM.GAME, true);
		Assert.Contains("[sound] GAME", TakePrinted());
	}
}

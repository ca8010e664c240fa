// Stand-in for the Unity 4 engine (UnityEngine), not Unity itself: plain values, time, input, screen,
// scenes, resources, camera, renderer, audio (printed: the speaker) and the Android bridge (printed).
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }

		public Vector3 normalized {
			get {
				float length = (float)Math.Sqrt(x * x + y * y + z * z);
				return length > 0.0f ? this * (1.0f / length) : new Vector3();
			}
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }

		public override string ToString() {
			// Only x and y are printed here, unlike Unity, which prints all three components.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", x, y);
		}
	}

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Quaternion {
		/// <summary>
		/// Here this is a struct with no fields, unlike Unity, whose identity has w equal to 1.
		/// </summary>
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Mathf {
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static float Abs(float f) { return Math.Abs(f); }
		/// <summary>
		/// Math.Clamp throws when min is greater than max, unlike Unity's Mathf.Clamp, which does
		/// not throw.
		/// </summary>
		public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
	}

	public static class Random {
		static System.Random random = new System.Random();

		public static int seed {
			set { random = new System.Random(value); }
		}

		public static int Range(int min, int max) {
			return random.Next(min, max);
		}
	}

	// One frame is 1/60 s; play time is scaled by timeScale.
	public static class Time {
		public static float timeScale = 1.0f;
		public static float timeSinceLevelLoad;
		public static float deltaTime { get { return timeScale / 60.0f; } }
		public static float unscaledDeltaTime { get { return 1.0f / 60.0f; } }
	}

	public enum KeyCode {
		None,
		Escape
	}

	public static class Input {
		public static Vector3 acceleration;
		static KeyCode pressed;
		static KeyCode down;

		public static bool GetKeyDown(KeyCode key) {
			return down == key;
		}

		// Host hook: the key reads as pressed during the next frame only.
		public static void Press(KeyCode key) {
			pressed = key;
		}

		internal static void Next() {
			down = pressed;
			pressed = KeyCode.None;
		}
	}

	public static class Screen {
		public static int width = 640;
		public static int height = 960;
		public static int sleepTimeout;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class Application {
		// The scene is built by the builder registered in Host.scenes before the next frame.
		public static void LoadLevel(string name) {
			Host.nextScene = name;
		}

		public static void OpenURL(string url) {
			Console.WriteLine("[url] " + url);
		}
	}

	public static class Resources {
		// Host hook: what Load finds under each path.
		public static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path, Type systemTypeInstance) {
			// A path with no registered asset throws KeyNotFoundException here and the type is
			// ignored, unlike Unity, which returns null for a missing asset.
			return assets[path];
		}
	}

	public class Camera : Behaviour {
		public Rect pixelRect;
	}

	public class Renderer : Behaviour {
		Material ownMaterial;

		public Material material {
			get { return ownMaterial ?? (ownMaterial = new Material()); }
		}
	}

	public class Material : Object {
		public Vector2 mainTextureScale;
		public Vector2 mainTextureOffset;
	}

	// A blank placeholder that has only its name.
	public class AudioClip : Object {
		public AudioClip(string name) {
			this.name = name;
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float volume = 1.0f;
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = true;
			Console.WriteLine("[sound] " + clip.name + " at volume " + volume);
		}

		public void Stop() {
			isPlaying = false;
		}

		public void Pause() {
			isPlaying = false;
		}
	}

	// The Android bridge: prints the call it was asked to make.
	public class AndroidJavaObject {
		protected string className;

		public AndroidJavaObject(string className) {
			this.className = className;
		}

		public T GetStatic<T>(string fieldName) {
			return (T)(object)new AndroidJavaObject(className + "." + fieldName);
		}

		public void CallStatic(string methodName, params object[] args) {
			Console.WriteLine("[android] " + className + "." + methodName + "(" + string.Join<object>(", ", args) + ")");
		}

		public override string ToString() {
			return className;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {
		}
	}
}

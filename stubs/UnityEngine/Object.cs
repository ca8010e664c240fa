// Stand-in for the Unity 4 engine (UnityEngine), not Unity itself: objects, components, Instantiate,
// scenes and frames, with the host hooks (Host) by which the example and the tests play the player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		private string objectName;
		internal bool destroyed;

		// A component has the name of its object, as in Unity.
		public string name {
			get { return this is Component ? ((Component)this).gameObject.name : objectName; }
			set { objectName = value; }
		}

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		/// <summary>
		/// Equals only compares references here, so a destroyed object's Equals(null) is false,
		/// unlike Unity, whose Equals treats a destroyed object as null, as == does.
		/// </summary>
		public override bool Equals(object other) {
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode() {
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		internal static GameObject Owner(Object obj) {
			return obj as GameObject ?? ((Component)obj).gameObject;
		}

		// Copies the object with its children and components; references inside the copy point at the copies.
		public static Object Instantiate(Object original) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Copy(Owner(original), null, map);
			foreach(Object copy in map.Values) {
				for(Type type = copy.GetType(); copy is Component && type != typeof(Component); type = type.BaseType) {
					foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						object value = field.GetValue(copy);
						Object found;
						if(value is Object && map.TryGetValue((Object)value, out found)) {
							field.SetValue(copy, found);
						} else if(value is Object[]) {
							Array array = (Array)((Object[])value).Clone();
							for(int i = 0; i < array.Length; i++) {
								if(array.GetValue(i) is Object && map.TryGetValue((Object)array.GetValue(i), out found)) {
									array.SetValue(found, i);
								}
							}
							field.SetValue(copy, array);
						}
					}
				}
			}
			return map[original];
		}

		/// <summary>
		/// The rotation argument is ignored here, unlike Unity, which applies it to the copy.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object copy = Instantiate(original);
			Owner(copy).transform.position = position;
			return copy;
		}

		static void Copy(GameObject original, Transform parent, Dictionary<Object, Object> map) {
			// The copy keeps the original's name, unlike Unity, which appends "(Clone)".
			GameObject copy = new GameObject(original.name) { tag = original.tag, active = original.active };
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.parent = parent;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localEulerAngles = original.transform.localEulerAngles;
			foreach(Component component in original.components) {
				if(!(component is Transform)) {
					map[component] = copy.Add((Component)component.MemberwiseClone());
				}
			}
			foreach(Transform child in original.transform.children) {
				Copy(child.gameObject, copy.transform, map);
			}
		}

		public static void Destroy(Object obj) {
			Host.doomed.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			Owner(target).keep = true;
		}

		// Host hook: the live components of a type, as Unity's FindObjectsOfType.
		public static T[] FindObjectsOfType<T>() where T : Component {
			return GameObject.scene.Where(g => g.Live).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool keep;
		public string tag = "Untagged";
		public Transform transform;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		internal bool Live {
			get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.Live); }
		}

		internal Component Add(Component component) {
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component, new() {
			return (T)Add(new T());
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public Renderer renderer {
			get { return GetComponent<Renderer>(); }
		}

		public bool activeSelf {
			get { return active; }
		}

		public void SetActive(bool value) {
			active = value;
		}

		public void SendMessage(string methodName) {
			if(!Send(methodName, null)) {
				Console.WriteLine("SendMessage " + methodName + " has no receiver!");
			}
		}

		// Calls the named method, private or public, on every script of the object.
		internal bool Send(string methodName, object argument) {
			bool found = false;
			foreach(MonoBehaviour script in components.OfType<MonoBehaviour>().ToList()) {
				MethodInfo method = script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(method != null) {
					found = true;
					method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { argument }, null);
				}
			}
			return found;
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}

		public string tag {
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		public Collider collider {
			get { return GetComponent<Collider>(); }
		}

		public Renderer renderer {
			get { return GetComponent<Renderer>(); }
		}

		public Camera camera {
			get { return GetComponent<Camera>(); }
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public void StartCoroutine(string methodName) {
			IEnumerator routine = (IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
			// Here each later step waits one frame whatever it yields, unlike Unity, where a
			// yielded WaitForSeconds waits that long.
			if(routine.MoveNext()) {
				Host.routines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		/// <summary>
		/// The attribute does nothing in this stub, unlike Unity, which adds the named component
		/// along with the script.
		/// </summary>
		public RequireComponent(Type type) {
		}
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localEulerAngles;

		public Transform parent {
			get { return parentTransform; }
			set {
				// The local position is kept, so the world position moves with the new parent,
				// unlike Unity's setter, which keeps the world position.
				if(parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if(value != null) value.children.Add(this);
			}
		}

		public Vector3 position {
			// Only parent positions add up here; parent rotation and scale are ignored, unlike
			// Unity.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}
	}

	// Host hooks: what the Unity player does around the scripts.
	public static class Host {
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string nextScene;
		internal static List<Object> doomed = new List<Object>();
		internal static List<KeyValuePair<MonoBehaviour, IEnumerator>> routines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// Takes an object and its children out of the scene: a prefab that never runs and outlives scene loads.
		public static GameObject Prefab(GameObject obj) {
			GameObject.scene.Remove(obj);
			foreach(Transform child in obj.transform.children) Prefab(child.gameObject);
			return obj;
		}

		// Starts afresh, as a new launch of the app: no objects, no scene, time and input at rest.
		public static void Reset() {
			GameObject.scene.ForEach(Kill);
			GameObject.scene.Clear();
			routines.Clear();
			touching.Clear();
			nextScene = null;
			Time.timeScale = 1.0f;
			Input.acceleration = new Vector3();
		}

		public static void Run(float seconds) {
			for(int i = 0; i < seconds * 60; i++) Frame();
		}

		/// <summary>
		/// A frame here runs only Start, Update, coroutine steps, LateUpdate and OnTriggerEnter;
		/// Unity also calls Awake, OnEnable, FixedUpdate and trigger stay and exit messages.
		/// </summary>
		public static void Frame() {
			if(nextScene != null) {
				foreach(GameObject obj in GameObject.scene.ToList()) if(!Kept(obj)) Kill(obj);
				GameObject.scene.RemoveAll(g => g.destroyed);
				Time.timeSinceLevelLoad = 0.0f;
				string name = nextScene;
				nextScene = null;
				scenes[name]();
			}
			Time.timeSinceLevelLoad += Time.deltaTime;
			Input.Next();
			foreach(MonoBehaviour script in Scripts()) {
				if(!script.started) {
					script.started = true;
					Call(script, "Start");
				}
			}
			Triggers();
			foreach(MonoBehaviour script in Scripts()) Call(script, "Update");
			foreach(KeyValuePair<MonoBehaviour, IEnumerator> routine in routines.ToList()) {
				if(routine.Key.destroyed || !routine.Value.MoveNext()) routines.Remove(routine);
			}
			foreach(MonoBehaviour script in Scripts()) Call(script, "LateUpdate");
			doomed.ForEach(obj => Kill(Object.Owner(obj)));
			doomed.Clear();
			GameObject.scene.RemoveAll(g => g.destroyed);
		}

		static List<MonoBehaviour> Scripts() {
			return Object.FindObjectsOfType<MonoBehaviour>().ToList();
		}

		static void Call(MonoBehaviour script, string methodName) {
			if(script.started && script.enabled && script.gameObject.Live) {
				MethodInfo method = script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(method != null) method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}

		static bool Kept(GameObject obj) {
			return obj.keep || obj.transform.parent != null && Kept(obj.transform.parent.gameObject);
		}

		static void Kill(GameObject obj) {
			obj.destroyed = true;
			obj.components.ForEach(c => c.destroyed = true);
			obj.transform.children.ForEach(child => Kill(child.gameObject));
		}

		internal static List<Collider> Colliders() {
			return Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();
		}

		// Sends OnTriggerEnter to both objects of each pair with a trigger that overlaps now and did not at the last check.
		static void Triggers() {
			List<Collider> colliders = Colliders();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for(int i = 0; i < colliders.Count; i++) {
				for(int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					if((a.isTrigger || b.isTrigger) && a.Touches(b) && now.Add((a, b)) && !touching.Contains((a, b))) {
						a.gameObject.Send("OnTriggerEnter", b);
						b.gameObject.Send("OnTriggerEnter", a);
					}
				}
			}
			touching = now;
		}
	}
}

// Stand-in for the Unity engine (UnityEngine.dll), which these machines lack. It holds only the
// types and members that the game's scripts call, doing just enough for them to run: a world of
// game objects, frames, coroutines, taps. `Engine` is the host's part (example/ and tests/); the
// game never calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
	public class SerializeField : Attribute { }

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	}

	public struct Quaternion { public static Quaternion identity; }
	public struct Color { public Color(float r, float g, float b, float a) { } }
	public struct Bounds { public Vector3 size; }

	public struct Rect
	{
		public float width, height;
		public Rect(float x, float y, float width, float height) { this.width = width; this.height = height; }
	}

	public class Object
	{
		public string name;

		/// <summary>
		/// Only a GameObject can be copied here, the rotation is ignored and the copy has no
		/// parent; Unity's Instantiate accepts any object and applies the rotation.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = ((GameObject)original).Clone(null);
			copy.transform.position = position;
			return copy;
		}

		/// <summary>
		/// The object and all its descendants leave the world at once, whereas Unity defers
		/// destruction to the end of the current frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject go = (GameObject)obj;
			go.transform.parent?.children.Remove(go.transform);
			go.Collect(new List<GameObject>(), false).ForEach(g => GameObject.world.Remove(g));
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> world = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public int layer;
		public Transform transform;
		public bool activeSelf { get; private set; } = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) { this.name = name; world.Add(this); components.Add(transform = new Transform { gameObject = this }); }

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			if (activeInHierarchy) (component as MonoBehaviour)?.Activate();
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		internal List<GameObject> Collect(List<GameObject> list, bool activeOnly)
		{
			list.Add(this);
			foreach (Transform child in transform.children)
				if (child.gameObject.activeSelf || !activeOnly) child.gameObject.Collect(list, activeOnly);
			return list;
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
			activeSelf = value;
			if (!parentActive) return;
			foreach (GameObject go in Collect(new List<GameObject>(), true))
				foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToList())
					if (go.activeInHierarchy == value) { if (value) behaviour.Activate(); else behaviour.Deactivate(); }
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = new GameObject(name) { layer = layer, activeSelf = activeSelf };
			copy.transform.parent = parent;
			copy.transform.position = transform.position;
			copy.transform.localScale = transform.localScale;
			foreach (Component component in components.Where(c => !(c is Transform)))
				copy.components.Add(component.CopyTo(copy));
			foreach (Transform child in transform.children) child.gameObject.Clone(copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal Component CopyTo(GameObject owner)
		{
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}

		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 world = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = world;
			}
		}

		public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);
		public Transform GetChild(int index) => children[index];
	}

	public class MonoBehaviour : Component
	{
		bool awoken;
		internal bool started;
		List<IEnumerator> routines = new List<IEnumerator>();
		Dictionary<IEnumerator, float> wakeTimes = new Dictionary<IEnumerator, float>();

		internal object Call(string method, object argument = null)
		{
			MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return info?.Invoke(this, info.GetParameters().Length == 0 ? null : new[] { argument });
		}

		internal void Activate()
		{
			if (!awoken) { awoken = true; Call("Awake"); }
			Call("OnEnable");
		}

		internal void Deactivate()
		{
			routines.Clear();
			if (awoken) Call("OnDisable");
		}

		public void StartCoroutine(string methodName, object value = null) => StartCoroutine((IEnumerator)Call(methodName, value));

		public void StartCoroutine(IEnumerator routine)
		{
			if (Step(routine)) routines.Add(routine);
		}

		bool Step(IEnumerator routine)
		{
			if (!routine.MoveNext()) return false;
			wakeTimes[routine] = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f);
			return true;
		}

		internal void RunCoroutines()
		{
			foreach (IEnumerator routine in routines.ToList())
				if (routines.Contains(routine) && wakeTimes[routine] < Time.time && !Step(routine)) routines.Remove(routine);
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Renderer : Component { }
	public class SpriteRenderer : Renderer { public Sprite sprite; }
	public class TextMesh : Component { public string text = ""; }
	public class Collider2D : Component { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);

		internal bool Contains(Vector2 point)
		{
			Vector3 center = transform.position, scale = transform.localScale;
			return Math.Abs(point.x - center.x) <= size.x * scale.x / 2 && Math.Abs(point.y - center.y) <= size.y * scale.y / 2;
		}
	}

	// The clips are art, which is missing: a trigger moves the object to where the scene says.
	public class Animator : Component
	{
		public Dictionary<string, Vector3> triggerPositions = new Dictionary<string, Vector3>();

		public void SetTrigger(string name)
		{
			if (triggerPositions.TryGetValue(name, out Vector3 position)) transform.position = position;
		}
	}

	public class Texture2D : Object
	{
		public int width, height;
		byte[] png;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// Here SetPixel and Apply do nothing, and EncodeToPNG returns the bytes last loaded, or
		/// null. In Unity they write, upload and encode the texture's pixels.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
		public byte[] EncodeToPNG() => png;

		/// <summary>
		/// Only the width and height are read, from the big-endian fields at offsets 16 and 20 of a
		/// PNG header; the bytes stay undecoded and true is returned. Unity decodes PNG or JPG data
		/// into pixels and returns false on data it cannot read.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			png = data;
			width = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
			height = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
			return true;
		}
	}

	public class Sprite : Object
	{
		Rect rect;
		float pixelsPerUnit;

		public Bounds bounds => new Bounds { size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f) };

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
			=> new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit };
	}

	public class Camera : Component
	{
		/// <summary>
		/// Each read builds a new camera, and ScreenToWorldPoint hands the point back unchanged, so
		/// screen and world coordinates are the same here. Unity's main camera is the first enabled
		/// camera tagged MainCamera, and the call maps pixels to world units.
		/// </summary>
		public static Camera main => new Camera();
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point) => GameObject.world.Where(go => go.activeInHierarchy)
			.SelectMany(go => go.components.OfType<BoxCollider2D>()).FirstOrDefault(box => box.Contains(point));
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		public static Vector3 mousePosition;
		internal static bool held, down, up, back;
		/// <summary>
		/// The button number is ignored, so every button reports the one state the host sets; Unity
		/// tracks each mouse button on its own.
		/// </summary>
		public static bool GetMouseButton(int button) => held;
		public static bool GetMouseButtonDown(int button) => down;
		public static bool GetMouseButtonUp(int button) => up;
		public static bool GetKeyDown(KeyCode key) => back && key == KeyCode.Escape;
	}

	public static class Time
	{
		public static float time;
		/// <summary>
		/// Every frame here lasts exactly 1/60 s, and smoothDeltaTime equals it; Unity measures the
		/// real time between frames.
		/// </summary>
		public static float deltaTime => 1f / 60f;
		public static float smoothDeltaTime => deltaTime;
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static void InitState(int seed) => random = new System.Random(seed);
		public static int Range(int min, int max) => min < max ? random.Next(min, max) : min;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Application
	{
		static string dataPath = Path.Combine(Path.GetTempPath(), "s7b-persistent");

		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			// A setter exists here, while Unity's persistentDataPath is read-only.
			set => dataPath = value;
		}

		public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Preferences live in memory only and vanish when the process ends, whereas Unity saves
		/// them to disk.
		/// </summary>
		internal static Dictionary<string, object> prefs = new Dictionary<string, object>();
		static T Get<T>(string key, T defaultValue) => prefs.TryGetValue(key, out object value) ? (T)value : defaultValue;
		public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
		public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
		public static void SetFloat(string key, float value) => prefs[key] = value;
		public static void SetString(string key, string value) => prefs[key] = value;
		public static void SetInt(string key, int value) => prefs[key] = value;
	}

	public class WWWForm
	{
		internal Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) => fields[fieldName] = value;
	}

	// A real HTTP request; it completes before the constructor returns, so `yield return www` waits one frame.
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string error;
		public byte[] bytes;
		public string text => bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes);

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = form == null ? client.GetAsync(url).Result
					: client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
				if (response.IsSuccessStatusCode) bytes = response.Content.ReadAsByteArrayAsync().Result;
				else error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) { error = e.GetBaseException().Message; }
		}
	}

	// Google Play Games is not here: sign-in always succeeds, the leaderboard prints what it is given.
	public static class Social
	{
		class LocalUser : SocialPlatforms.ILocalUser
		{
			public bool authenticated { get; set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Debug.Log("Social: signed in");
				callback(true);
			}
		}

		static LocalUser user = new LocalUser();
		internal static void SignOut() => user = new LocalUser();
		public static SocialPlatforms.ILocalUser localUser => user;

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("Social.ReportScore " + score + " on " + board);
			callback(true);
		}

		public static void ShowLeaderboardUI() => Debug.Log("Social.ShowLeaderboardUI");
	}

	// The host's part, never called by the game: frames, the mouse, the back key, a fresh world.
	public static class Engine
	{
		public static IEnumerable<GameObject> Objects => GameObject.world.ToList();

		public static void Frame()
		{
			Time.time += Time.deltaTime;
			List<MonoBehaviour> behaviours = GameObject.world.Where(go => go.activeInHierarchy)
				.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
			{
				behaviour.started = true;
				behaviour.Call("Start");
			}
			foreach (string method in new[] { "Update", "LateUpdate" })
				foreach (MonoBehaviour behaviour in behaviours)
					if (behaviour.gameObject.activeInHierarchy) behaviour.Call(method);
			behaviours.ForEach(behaviour => behaviour.RunCoroutines());
		}

		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds; t += Time.deltaTime) Frame();
		}

		public static void Press(float x, float y)
		{
			Input.mousePosition = new Vector3(x, y, 0f);
			Input.held = Input.down = true;
			Frame();
			Input.down = false;
		}

		public static void Release(float x, float y)
		{
			Input.mousePosition = new Vector3(x, y, 0f);
			Input.held = false;
			Input.up = true;
			Frame();
			Input.up = false;
		}

		public static void Back()
		{
			Input.back = true;
			Frame();
			Input.back = false;
		}

		public static void Reset()
		{
			GameObject.world.Clear();
			PlayerPrefs.prefs.Clear();
			Social.SignOut();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine.UI
{
	public class Text { }
}

// Unity Ads is not here: an ad is always ready and plays to the end.
namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions { public Action<ShowResult> resultCallback; }

	public static class Advertisement
	{
		public static bool IsReady(string placementId) => true;

		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("Advertisement.Show " + placementId + ": Finished");
			options.resultCallback(ShowResult.Finished);
		}
	}
}

// A stand-in for the Unity engine, not Unity: only the members that src/DebugManager.cs calls, and the
// engine's part that makes them run (the frame loop, OnEnable on AddComponent, destroyed objects
// comparing equal to null). No rendering, layout or real input.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class SerializeField : System.Attribute
	{
	}

	public class Object
	{
		public string name;
		internal bool _destroyed;

		public static T FindObjectOfType<T>() where T : Object
		{
			return GameObject._all.Where(go => go.activeSelf).Select(go => go.GetComponent<T>()).FirstOrDefault(found => found != null);
		}

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a._destroyed;
			bool bNull = (object)b == null || b._destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object o && this == o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> _all = new List<GameObject>();
		internal List<Component> _components = new List<Component>();
		internal GameObject _parent;
		public bool activeSelf = true;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			AddComponent<Transform>();
			_all.Add(this);
		}

		public Transform transform
		{
			get
			{
				return GetComponent<Transform>();
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			// A RectTransform replaces the Transform; the parent lives on the GameObject, so it stays.
			if (component is Transform)
			{
				_components.Remove(transform);
			}
			_components.Add(component);
			if (activeSelf)
			{
				Send(component, "OnEnable");
			}
			return component;
		}

		public T GetComponent<T>()
		{
			return _components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>()
		{
			T found = GetComponent<T>();
			foreach (GameObject child in _all.Where(go => go._parent == this))
			{
				if (found == null)
				{
					found = child.GetComponentInChildren<T>();
				}
			}
			return found;
		}

		/// <summary>
		/// Deactivating sends nothing here, unlike Unity, which calls OnDisable on each enabled
		/// behaviour.
		/// </summary>
		public void SetActive(bool value)
		{
			bool enabling = value && !activeSelf;
			activeSelf = value;
			if (enabling)
			{
				_components.ToList().ForEach(component => Send(component, "OnEnable"));
			}
		}

		// Calls a MonoBehaviour's own message, private or public, found by reflection as Unity does.
		internal static void Send(Component component, string message)
		{
			if (component is MonoBehaviour behaviour && behaviour.enabled && behaviour != null)
			{
				behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get
			{
				return gameObject.transform;
			}
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			gameObject._parent = parent?.gameObject;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin;
		public Vector2 anchorMax;
		public Vector2 offsetMin;
		public Vector2 offsetMax;
		public Vector2 pivot;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay,
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public int sortingOrder;
	}

	public class CanvasRenderer : Component
	{
	}

	public class Font : Object
	{
	}

	public static class Resources
	{
		/// <summary>
		/// This stub always builds a new object named by the path and never returns null, unlike
		/// Unity, which returns its built-in asset.
		/// </summary>
		public static Object GetBuiltinResource(System.Type type, string path)
		{
			Object resource = (Object)System.Activator.CreateInstance(type);
			resource.name = path;
			return resource;
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;
		public static Vector2 zero = new Vector2(0, 0);
		public static Vector2 one = new Vector2(1, 1);
		public static Vector2 right = new Vector2(1, 0);

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	// Writes to the process's output; the host sets isDebugBuild and Application.isEditor.
	public static class Debug
	{
		/// <summary>
		/// Settable here so the host can choose, unlike Unity, where isDebugBuild and
		/// Application.isEditor are read-only.
		/// </summary>
		public static bool isDebugBuild { get; set; }

		public static void Log(string message)
		{
			System.Console.WriteLine(message);
		}

		public static void LogWarning(string message)
		{
			System.Console.WriteLine("Warning: " + message);
		}

		public static void LogError(string message)
		{
			System.Console.WriteLine("Error: " + message);
		}
	}

	public static class Application
	{
		public static bool isEditor { get; set; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Input
	{
		internal static bool _tap;

		public static bool GetMouseButtonDown(int button)
		{
			return _tap && button == 0;
		}
	}

	// The stand-in's frame loop: the host calls it once a frame.
	public static class PlayerLoop
	{
		public static void RunFrame(float deltaTime, bool tap = false)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input._tap = tap;
			foreach (GameObject go in GameObject._all.ToArray().Where(go => go.activeSelf))
			{
				go._components.ToList().ForEach(component => GameObject.Send(component, "Update"));
			}
			Input._tap = false;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values = new Dictionary<string, string>();

		public static void SetString(string key, string value)
		{
			// Values live only in memory for the process, unlike Unity, which saves them between
			// runs.
			_values[key] = value;
		}

		public static bool HasKey(string key)
		{
			return _values.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			_values.Clear();
		}
	}

	public static class Caching
	{
		// The app's cache folder.
		public static string path = Path.Combine(Path.GetTempPath(), "UnityCache");

		public static bool CleanCache()
		{
			try
			{
				if (Directory.Exists(path))
				{
					Directory.Delete(path, true);
				}
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static int loadedSceneIndex { get; private set; }

		// Destroys every object of the current scene, so that they compare equal to null.
		public static void LoadScene(int sceneBuildIndex)
		{
			// Every object is destroyed at once, unlike Unity, which completes the load in the
			// next frame and spares objects marked DontDestroyOnLoad.
			foreach (GameObject go in GameObject._all)
			{
				go._destroyed = true;
				go._components.ForEach(component => component._destroyed = true);
			}
			GameObject._all.Clear();
			loadedSceneIndex = sceneBuildIndex;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text;
		public int fontSize;
		public Font font;
		public bool raycastTarget = true;
	}

	public class CanvasScaler : MonoBehaviour
	{
		public float scaleFactor = 1;
	}

	public class RectMask2D : MonoBehaviour
	{
	}

	public class ContentSizeFitter : MonoBehaviour
	{
		public enum FitMode
		{
			Unconstrained,
			PreferredSize,
		}

		public FitMode verticalFit;
	}
}

/*
 * Provides an in-game debug console. The static Log, LogWarning and LogError calls write to
 * Unity's log and also append to a capped text buffer shown on an overlay canvas. Instance finds
 * or builds the single component, and in debug builds or the editor it also creates the canvas, a
 * masked scroll area and a Text child that resizes to fit its content. While debug mode is on,
 * Update counts quick mouse taps and, once the tap window lapses, toggles or clears the on-screen
 * log. The component also tracks frames per second for an optional label and can wipe saved data
 * and reload the first scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DebugManager : MonoBehaviour
{
	/// <summary>
	/// Cached single instance, filled lazily by Instance.
	/// </summary>
	static DebugManager _instance;

	/// <summary>
	/// The tap window grows with each tap: at 0.3 s and two taps, the next tap must land within 0.6
	/// s of the first.
	/// </summary>
	[SerializeField] float _tapDuration = 0.3f;
	[SerializeField] int _tapsToToggle = 3;
	[SerializeField] int _tapsToClear = 4;
	/// <summary>
	/// InternalLog trims the oldest lines once the count exceeds this value.
	/// </summary>
	[SerializeField] int _maxLogLines = 100;
	[SerializeField] Text _onScreenFPS;
	[SerializeField] Text _onScreenLog;
	[SerializeField] bool _enableOnStartup;

	[System.NonSerialized] public Canvas _canvas;
	[System.NonSerialized] public float _timeOfFirstTap = 0f;
	[System.NonSerialized] public int _tapCount = 0;
	[System.NonSerialized] public bool _debugModeEnabled = false;
	[System.NonSerialized] public bool _onScreenLogEnabled = false;
	[System.NonSerialized] public bool _toggleLog = false;
	[System.NonSerialized] public bool _clearLog = false;

	int _frameCount;
	float _dt;
	float _fps;
	float _updateRate = 4;
	string _logText = string.Empty;
	int _logLines = 0;

	static DebugManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// A DebugManager already in the scene is preferred, and one is built only if none
				// is found.
				_instance = FindObjectOfType<DebugManager>();
				if (_instance == null)
				{
					GameObject go = new GameObject();
					go.name = "[DebugManager]";

					// Release player builds get a bare object with no canvas or Text, so on-screen
					// output stays inert there.
					if (Debug.isDebugBuild || Application.isEditor)
					{
						Canvas canvas = go.AddComponent<Canvas>();
						canvas.renderMode = RenderMode.ScreenSpaceOverlay;
						canvas.sortingOrder = 200;

						CanvasScaler scaler = go.AddComponent<CanvasScaler>();
						scaler.scaleFactor = 2;

						GameObject go_scrollrect = new GameObject("ScrollRect");
						go_scrollrect.transform.SetParent(go.transform, false);
						// A plain new GameObject has only a Transform, so this normally adds a
						// RectTransform.
						RectTransform rt_scrollrect = go_scrollrect.GetComponent<RectTransform>() != null
							? go_scrollrect.GetComponent<RectTransform>()
							: go_scrollrect.AddComponent<RectTransform>();

						rt_scrollrect.anchorMin = Vector2.zero;
						rt_scrollrect.anchorMax = Vector2.one;
						// Stretches the scroll area to full width, inset 116 units from the bottom
						// and 98 from the top.
						rt_scrollrect.offsetMin = new Vector2(0, 116);
						rt_scrollrect.offsetMax = new Vector2(0, -98);

						GameObject go_log = new GameObject("Log");
						go_log.transform.SetParent(go_scrollrect.transform, false);
						RectTransform rt_log = go_log.GetComponent<RectTransform>() != null
							? go_log.GetComponent<RectTransform>()
							: go_log.AddComponent<RectTransform>();

						rt_log.anchorMin = Vector2.zero;
						// Anchored to the bottom edge with a bottom pivot, the Text grows upward
						// as ContentSizeFitter enlarges it, and RectMask2D clips the oldest lines
						// at the top.
						rt_log.anchorMax = Vector2.right;
						rt_log.offsetMin = Vector2.zero;
						rt_log.offsetMax = Vector2.zero;
						rt_log.pivot = new Vector2(0.5f, 0);

						go_scrollrect.AddComponent<RectMask2D>();

						go_log.AddComponent<CanvasRenderer>();

						Text text = go_log.AddComponent<Text>();
						text.raycastTarget = false;
						text.fontSize = 20;
						text.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
						text.text = "<b>DEBUG CONSOLE</b>";

						ContentSizeFitter fitter = go_log.AddComponent<ContentSizeFitter>();
						fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
					}

					_instance = go.AddComponent<DebugManager>();
					// Picks up the Text built above, or null when no canvas was created.
					_instance._onScreenLog = go.GetComponentInChildren<Text>();
				}
			}
			return _instance;
		}
	}

	public static bool DebugModeEnabled
	{
		get
		{
			return Instance._debugModeEnabled;
		}
		set
		{
			// Enabling through this property always shows the on-screen log as well.
			Instance.EnableDebugLog(value, true);
		}
	}

	#region STATIC METHODS
	public static void Log(string message)
	{
		Debug.Log(message);
		Instance.InternalLog(message);
	}
	public static void LogWarning(string message)
	{
		Debug.LogWarning(message);
		Instance.InternalLogWarning(message);
	}
	public static void LogError(string message)
	{
		Debug.LogError(message);
		Instance.InternalLogError(message);
	}

	public static void EnableDebugMode(bool showLog)
	{
		Instance.EnableDebugLog(true, showLog);
	}

	public static void EnableDebugMode(bool enable, bool showLog)
	{
		Instance.EnableDebugLog(enable, showLog);
	}
	#endregion

	#region PRIVATE METHODS
	void OnEnable()
	{
		// the Developer Console is only accessible in development and editor versions.
		if (!Debug.isDebugBuild && !Application.isEditor)
		{
			_debugModeEnabled = false;
			_onScreenLogEnabled = false;
		}
		else
		{
			_debugModeEnabled = true;
			_onScreenLogEnabled = _enableOnStartup;
		}
		// Applies the chosen visibility to the canvas and refreshes the text.
		EnableOnScreenLog(_onScreenLogEnabled);
	}

	void Update()
	{
		if (!_debugModeEnabled)
		{
			return;
		}
		// With the default counts, four taps pass through three on the way, so both flags get set.
		if (_tapCount == 0 || Time.time - _timeOfFirstTap < _tapDuration * _tapCount)
		{
			if (Input.GetMouseButtonDown(0))
			{
				_tapCount++;
				if (_tapCount == 1)
				{
					_timeOfFirstTap = Time.time;
				}
				if (_tapCount == _tapsToToggle)
				{
					_toggleLog = true;
				}
				if (_tapCount == _tapsToClear)
				{
					_clearLog = true;
				}
			}
		}
		else
		{
			// Clear takes precedence over toggle, and the else branch also resets the flags and
			// count.
			if (_clearLog)
			{
				ClearLog();
			}
			else if (_toggleLog)
			{
				EnableOnScreenLog(!_onScreenLogEnabled);
			}
			_toggleLog = false;
			_clearLog = false;
			_tapCount = 0;
		}
		if (_onScreenLogEnabled && _onScreenFPS != null)
		{
			_frameCount++;
			_dt += Time.deltaTime;
			// The FPS value is refreshed _updateRate times per second. Taking _dt modulo the period
			// instead of zeroing it keeps the leftover time under one period, so 30 frames over
			// 0.26 s gives about 115 fps and 0.01 s carries over.
			if (_dt > 1.0f / _updateRate)
			{
				_fps = _frameCount / _dt;
				_frameCount = 0;
				_dt %= 1.0f / _updateRate;
			}
			_onScreenFPS.text = _fps.ToString("F") + " fps";
		}
	}
	#endregion

	#region PUBLIC METHODS
	/// <summary>
	/// Deletes all PlayerPrefs, tries to clean the cache, logs the outcome, then loads scene index
	/// 0.
	/// </summary>
	public void ResetApp()
	{
		Log("[DebugManager] Resetting App");

		// delete all PlayerPrefs values.
		PlayerPrefs.DeleteAll();

		// delete the cache contents for the app.
		if (Caching.CleanCache())
		{
			Log("[DebugManager] CacheCleaned");
		}
		else
		{
			Log("[DebugManager] Cache could not be cleared.");
		}

		// reload the app
		SceneManager.LoadScene(0);
	}

	public void EnableDebugLog(bool enable, bool showLog)
	{
		_debugModeEnabled = enable;
		// The on-screen log can only be shown while debug mode is enabled.
		EnableOnScreenLog(enable ? showLog : false);
	}

	public void EnableOnScreenLog(bool enable)
	{
		_onScreenLogEnabled = enable;
		if (_canvas == null)
		{
			_canvas = GetComponent<Canvas>();
		}
		if (_canvas != null)
		{
			_canvas.enabled = _onScreenLogEnabled;
		}
		if (_onScreenLog != null)
		{
			// Restores the buffered text, because InternalLog blanks the Text while the log is
			// hidden.
			_onScreenLog.text = _logText;
		}
	}

	public void ClearLog()
	{
		_logText = string.Empty;
		_logLines = 0;
		InternalLog("<b>DEBUG CONSOLE - CLEARED</b>");
	}
	#endregion

	#region CONSOLE LOGGING
	void InternalLog(string message)
	{
		// remove lines that exceed the max
		while (_logLines > _maxLogLines)
		{
			int firstLineIndex = _logText.IndexOf("\n", 2); // not using zero index because it often starts with "\n"
			if (firstLineIndex > -1)
			{
				// Removing up to the newline keeps that newline, so the text still starts with a
				// line break. Since trimming only runs while the count exceeds the max, 101 lines
				// become 100 and the append brings the total back to 101.
				_logText = _logText.Remove(0, firstLineIndex);
				_logLines--;
			}
			else
			{
				// couldn't find line, just finish
				break;
			}
		}
		// add new line
		_logText += "\n" + message;
		_logLines++;
		// update log text
		if (_onScreenLog != null)
		{
			// While the log is hidden, the buffer still grows but the Text shows nothing.
			_onScreenLog.text = _onScreenLogEnabled ? _logText : string.Empty;
		}
	}

	void InternalLogWarning(string message)
	{
		// Wrapped in a rich-text color tag, which the Text component renders.
		InternalLog("<color=\"yellow\">" + message + "</color>");
	}

	void InternalLogError(string message)
	{
		InternalLog("<color=\"red\">" + message + "</color>");
	}
	#endregion
}

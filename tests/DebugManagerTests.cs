using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene in a development build, with the engine's console captured.
public class DebugManagerTests
{
	readonly StringWriter _console = new StringWriter();

	public DebugManagerTests()
	{
		// Loading a scene destroys what earlier tests left, so FindObjectOfType sees only this
		// test's objects.
		SceneManager.LoadScene(0);
		Debug.isDebugBuild = true;
		Application.isEditor = false;
		// The invariant culture fixes the decimal point in the fps text checked below.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		System.Console.SetOut(_console);
	}

	static string Overlay()
	{
		return Object.FindObjectOfType<Text>().text;
	}

	static bool Shown()
	{
		return Object.FindObjectOfType<Canvas>().enabled;
	}

	static void Taps(int count, float apart = 0.25f)
	{
		for (int tap = 0; tap < count; tap++)
		{
			// Each tap frame moves Time on by apart seconds with button 0 down. The last 1 s frame
			// has no tap and ends the run of taps.
			PlayerLoop.RunFrame(apart, true);
		}
		PlayerLoop.RunFrame(1f);
	}

	// Places a DebugManager as a loaded scene does: the serializer sets its fields before OnEnable.
	static void Place(Text fps = null)
	{
		GameObject go = new GameObject("Console");
		// While the object is inactive, AddComponent sends no OnEnable, so the manager's OnEnable
		// runs only once, from SetActive(true), after its fields are set.
		go.SetActive(false);
		go.AddComponent<Canvas>();
		DebugManager manager = go.AddComponent<DebugManager>();
		foreach ((string field, object value) in new (string, object)[] { ("_onScreenLog", go.AddComponent<Text>()), ("_onScreenFPS", fps), ("_enableOnStartup", true) })
		{
			typeof(DebugManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, value);
		}
		go.SetActive(true);
	}

	[Fact]
	public void LogGoesToTheEngineConsoleAndTheOverlay()
	{
		DebugManager.Log("hello");
		DebugManager.LogWarning("careful");
		DebugManager.LogError("broken");
		// Every line reaches the engine console, with the stub's prefixes. The overlay stays empty
		// until EnableDebugMode, and then it shows the earlier lines, with warnings and errors in
		// colour tags.
		Assert.Equal("hello\nWarning: careful\nError: broken\n", _console.ToString());
		Assert.Equal("", Overlay());
		DebugManager.EnableDebugMode(true);
		Assert.Equal("\nhello\n<color=\"yellow\">careful</color>\n<color=\"red\">broken</color>", Overlay());
	}

	[Fact]
	public void OldestLinesLeavePastMaxLogLines()
	{
		DebugManager.Log("first");
		// 102 lines in all push out the first, and the newest line stays last.
		for (int line = 0; line < 101; line++)
		{
			DebugManager.Log("line " + line);
		}
		DebugManager.EnableDebugMode(true);
		Assert.DoesNotContain("first", Overlay());
		Assert.EndsWith("\nline 100", Overlay());
	}

	[Fact]
	public void EditorMakesTheConsoleOnFirstUse()
	{
		Debug.isDebugBuild = false;
		Application.isEditor = true;
		// In the editor, reading DebugModeEnabled alone creates the console object, and its canvas
		// stays disabled.
		Assert.True(DebugManager.DebugModeEnabled);
		DebugManager manager = Object.FindObjectOfType<DebugManager>();
		Canvas canvas = manager.GetComponent<Canvas>();
		Assert.Equal(("[DebugManager]", RenderMode.ScreenSpaceOverlay, 200, false, 2f), (manager.gameObject.name, canvas.renderMode, canvas.sortingOrder, canvas.enabled, manager.GetComponent<CanvasScaler>().scaleFactor));
		GameObject scrollRect = manager.gameObject.GetComponentInChildren<RectMask2D>().gameObject;
		Text text = scrollRect.GetComponentInChildren<Text>();
		Assert.Equal(("ScrollRect", "Log", "Arial.ttf", 20, false, "<b>DEBUG CONSOLE</b>"), (scrollRect.name, text.gameObject.name, text.font.name, text.fontSize, text.raycastTarget, text.text));
		Assert.Equal(ContentSizeFitter.FitMode.PreferredSize, text.GetComponent<ContentSizeFitter>().verticalFit);
	}

	[Fact]
	public void ReleaseBuildsKeepDebugModeOff()
	{
		Debug.isDebugBuild = false;
		DebugManager.Log("quiet");
		Assert.Equal("quiet\n", _console.ToString());
		Assert.False(DebugManager.DebugModeEnabled);
		Assert.Null(Object.FindObjectOfType<Canvas>());
		// No console exists after the reload, and a placed one stays off in a release build.
		SceneManager.LoadScene(0);
		Place();
		Assert.False(DebugManager.DebugModeEnabled || Shown());
	}

	[Fact]
	public void PlacedConsoleIsUsedAndShownAtStartup()
	{
		Place();
		DebugManager.Log("placed");
		Assert.True(Shown());
		Assert.Equal("\nplaced", Overlay());
	}

	[Fact]
	public void DebugModeSwitchesTheOverlayAndTaps()
	{
		DebugManager.DebugModeEnabled = true;
		Assert.True(Shown());
		DebugManager.DebugModeEnabled = false;
		Taps(3);
		Assert.False(DebugManager.DebugModeEnabled || Shown());
		// The second argument leaves the overlay hidden while debug mode is on, until
		// EnableOnScreenLog shows it.
		DebugManager.EnableDebugMode(true, false);
		Assert.True(DebugManager.DebugModeEnabled);
		Assert.False(Shown());
		Object.FindObjectOfType<DebugManager>().EnableOnScreenLog(true);
		Assert.True(Shown());
	}

	[Fact]
	public void TapsToggleOrClearTheOverlay()
	{
		DebugManager.Log("tapped");
		Taps(3);
		Assert.True(Shown());
		// Four taps clear the log instead of toggling it, so the overlay stays shown with only the
		// cleared line. Three taps 0.5 s apart are not taken as a gesture.
		Taps(4);
		Assert.True(Shown());
		Assert.Equal("\n<b>DEBUG CONSOLE - CLEARED</b>", Overlay());
		Taps(3);
		Assert.False(Shown());
		Taps(3, 0.5f);
		Assert.False(Shown());
	}

	[Fact]
	public void ClearLogLeavesTheClearedLine()
	{
		DebugManager.Log("old");
		DebugManager.EnableDebugMode(true);
		Object.FindObjectOfType<DebugManager>().ClearLog();
		Assert.Equal("\n<b>DEBUG CONSOLE - CLEARED</b>", Overlay());
	}

	[Fact]
	public void FpsIsRefreshedFourTimesASecondCarryingTheLeftover()
	{
		Text fps = new GameObject("FPS").AddComponent<Text>();
		Place(fps);
		// 29 frames of 0.008 s make 0.232 s. The 0.028 s frame brings 30 frames to 0.26 s, past
		// 0.25 s, and 30 / 0.26 gives 115.38.
		for (int frame = 0; frame < 29; frame++)
		{
			PlayerLoop.RunFrame(0.008f);
		}
		PlayerLoop.RunFrame(0.028f);
		Assert.Equal("115.38 fps", fps.text);
		// The 0.01 s left over and one frame of 0.25 s pass the period.
		PlayerLoop.RunFrame(0.25f);
		// One frame over 0.26 s gives 3.846, shown to two decimals.
		Assert.Equal("3.85 fps", fps.text);
	}

	[Fact]
	public void ResetAppWipesPrefsAndCacheAndReloadsSceneZero()
	{
		SceneManager.LoadScene(1);
		PlayerPrefs.SetString("level", "3");
		// A fresh temp folder as the cache path lets the test see it deleted.
		Caching.path = Directory.CreateTempSubdirectory().FullName;
		DebugManager.Log("before");
		DebugManager old = Object.FindObjectOfType<DebugManager>();
		old.ResetApp();
		Assert.Equal("before\n[DebugManager] Resetting App\n[DebugManager] CacheCleaned\n", _console.ToString());
		Assert.False(PlayerPrefs.HasKey("level") || Directory.Exists(Caching.path));
		Assert.Equal(0, SceneManager.loadedSceneIndex);
		// The reload destroyed the old manager, so it compares equal to null. Logging afterwards
		// creates a new console object.
		Assert.True(old == null);
		DebugManager.Log("after");
		Assert.Equal("[DebugManager]", Object.FindObjectOfType<DebugManager>().gameObject.name);
	}
}

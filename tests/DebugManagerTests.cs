using System.IO;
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
		SceneManager.LoadScene(0);
		Debug.isDebugBuild = true;
		Application.isEditor = false;
		System.Console.SetOut(_console);
	}

	static string Overlay()
	{
		return Object.FindObjectOfType<Text>().text;
	}

	[Fact]
	public void LogGoesToTheEngineConsoleAndTheOverlay()
	{
		DebugManager.Log("hello");
		DebugManager.LogWarning("careful");
		DebugManager.LogError("broken");
		Assert.Equal("hello\nWarning: careful\nError: broken\n", _console.ToString());
		Assert.Equal("", Overlay());
		DebugManager.EnableDebugMode(true);
		Assert.Equal("\nhello\n<color=\"yellow\">careful</color>\n<color=\"red\">broken</color>", Overlay());
	}
}

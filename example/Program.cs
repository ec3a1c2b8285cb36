// The host's part, as the Unity stand-in in stubs/ runs it: in a development build, game code logs each line
// of standard input, then the player taps three times quickly and waits past the tap window.
using UnityEngine;
using UnityEngine.UI;

Debug.isDebugBuild = true;
string line;
while ((line = System.Console.ReadLine()) != null)
{
	DebugManager.Log(line);
}
for (int tap = 0; tap < 3; tap++)
{
	PlayerLoop.RunFrame(0.1f, true);
}
PlayerLoop.RunFrame(1f);
System.Console.WriteLine("Overlay shown: " + Object.FindObjectOfType<Canvas>().enabled);
System.Console.WriteLine(Object.FindObjectOfType<Text>().text);

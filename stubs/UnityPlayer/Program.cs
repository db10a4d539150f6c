// Stands in for the Unity player (the host): the first scene's object holding the game's start class, and the frames.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

static class Program
{
	// usage: UnityPlayer.exe [StartClass=GameStart] [seconds=60]
	static int Main(string[] args)
	{
		string startClass = args.Length > 0 ? args[0] : "GameStart";
		double seconds = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 60.0;
		Assembly game = Assembly.Load("Assembly-CSharp");
		Type type = game.GetType(startClass) ?? game.GetTypes().FirstOrDefault(t => t.Name == startClass);
		if (type == null || !typeof(MonoBehaviour).IsAssignableFrom(type))
		{
			Debug.LogError("UnityPlayer: no MonoBehaviour named " + startClass + " in the game");
			return 1;
		}
		Debug.Log("UnityPlayer: starting " + type.FullName + " for " + seconds + " s");
		new GameObject(startClass).AddComponent(type);
		EngineLoop.RunRealtime(() => false, seconds);
		Application.Quit();
		Debug.Log("UnityPlayer: stopped after " + Time.frameCount + " frames");
		return 0;
	}
}

using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine loop and the game's singletons are one state per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One server stand-in and one game, started from GameStart as the player does, shared by the tests.
public static class TestGame
{
	static GameServer server;

	public static GameServer Server
	{
		get {
			if (server == null) {
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				server = GameServer.Start(port);
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
			}
			return server;
		}
	}

	// Signs in and opens the title page once; later calls find it done. A game that an earlier
	// test left stuck (a dialog waiting, a switch not over) is dropped and started again.
	public static void Start()
	{
		GameServer s = Server;
		if (GameObject.Find("GameStart") != null && !Run(Ready, 5)) {
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) {
				if (go.transform.parent == null) UnityEngine.Object.DestroyImmediate(go);
			}
		}
		if (GameObject.Find("GameStart") == null) {
			new GameObject("GameStart").AddComponent<GameStart>();
		}
		Assert.True(Run(Ready));
	}

	static bool Ready()
	{
		return Model<UserDataModel>() != null && GameObject.Find("main_scene") != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching();
	}

	public static T Model<T>() where T : class
	{
		return Singleton<DataBase>.Instance.GetModel<T>();
	}

	public static bool Run(Func<bool> done, double seconds = 30)
	{
		return EngineLoop.RunRealtime(done, seconds);
	}

	// A page switch with its pretask, as the controllers ask for it; returns when the switch is over.
	public static void Switch(string page, ConnectionTask pretask)
	{
		Start();
		bool finished = false;
		Singleton<PageSwitchManager>.Instance.SwitchPage(page, PageSwitchManager.Effect.PretaskNone, PageSwitchManager.LoadType.Normal, pretask, () => finished = true);
		Assert.True(Run(() => finished && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
	}

	// One call through APIManager, as the controllers send it; returns its response.
	public static R Call<R>(Func<Action<R>, MsgPackDataAPI> create) where R : class
	{
		Start();
		R res = null;
		Singleton<APIManager>.Instance.StartConnection(create(r => res = r));
		Assert.True(Run(() => res != null));
		return res;
	}

	// A component's parts as its prefab held them: each unset object or widget field a child of its own (other pages' controllers not).
	public static T Parts<T>(T c) where T : Component
	{
		foreach (System.Reflection.FieldInfo f in c.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)) {
			if (f.GetValue(c) as UnityEngine.Object != null || f.FieldType != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract || f.FieldType.Name.EndsWith("Controller"))) continue;
			GameObject part = new GameObject(f.Name);
			part.transform.parent = c.transform;
			f.SetValue(c, f.FieldType == typeof(GameObject) ? (object)part : part.AddComponent(f.FieldType));
		}
		return c;
	}
}

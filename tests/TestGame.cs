using System;
using System.Linq;
using System.Net;
using System.Reflection;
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

	// A controller as its page prefab holds it, woken once `setup` has added what its code finds by name or index: each unset
	// object, widget or camera field (grouped ones in [Serializable] classes too) a child of its own, an object a sprite button,
	// a camera an NGUI one, a part with a controller of the game's filled the same way; lists empty.
	public static T Prefab<T>(Action<T> setup = null) where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		Fill(c, go.transform, 2);
		if (setup != null) setup(c);
		go.SetActive(true);
		return c;
	}

	// The battle of the quest chosen (of any kind), started by its pretask on stamina and gate keys lent by the test.
	public static BattleDataModel StartBattle()
	{
		UserDataModel user = Server.User;
		int stamina = user.stamina, keys = user.gateKey;
		user.stamina = user.staminaMax;
		user.gateKey = Mathf.Max(keys, 1);
		Switch("battle_page", new BattlePreTask());
		user.stamina = stamina;
		user.gateKey = keys;
		return Model<BattleDataModel>();
	}

	// The battle page's switch to the result page with its pretask (an error kept by an earlier page is not this result's).
	public static void ShowResult(BattleResultModel result)
	{
		Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
		bool done = false;
		Singleton<PageSwitchManager>.Instance.SwitchPage("battle_scene_pages/quest_result_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new BattleEndPreTask(result), () => done = true);
		Assert.True(Run(() => done && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
	}

	// A controller as its page prefab holds it: object, widget and camera fields shown in the editor filled (but those named), set up, then woken.
	public static T Controller<T>(Action<T> setup = null, params string[] unset) where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T c = Fill(go.AddComponent<T>(), unset);
		if (setup != null) setup(c);
		go.SetActive(true);
		return c;
	}

	static void Fill(object o, Transform at, int depth)
	{
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.IsDefined(typeof(HideInInspector), true))) {
			Type t = f.FieldType;
			object v = f.GetValue(o);
			if (v != null && !(v is UnityEngine.Object && (UnityEngine.Object)v == null)) continue;
			if (t.IsArray) {
				f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
			} else if (t.IsClass && t.IsSerializable && t.Assembly == typeof(PageRoot).Assembly && !typeof(UnityEngine.Object).IsAssignableFrom(t)) {
				object group = Activator.CreateInstance(t);
				Fill(group, at, depth);
				f.SetValue(o, group);
			} else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) {
				GameObject part = new GameObject(f.Name);
				part.transform.parent = at;
				if (t == typeof(GameObject)) {
					part.AddComponent<BoxCollider>();
					part.AddComponent<UISprite>();
					part.AddComponent<UIButton>();
					f.SetValue(o, part);
					continue;
				}
				if (t == typeof(Camera)) part.AddComponent<UICamera>();
				Component c = part.AddComponent(t);
				if (depth > 0 && t.Assembly == typeof(PageRoot).Assembly) Fill(c, part.transform, depth - 1);
				f.SetValue(o, c);
			}
		}
	}

	// A named child (with these components) that the code finds by its path; the path's missing parents are made too.
	public static GameObject Child(GameObject parent, string path, params Type[] components)
	{
		GameObject go = parent;
		foreach (string name in path.Split('/')) {
			Transform found = go.transform.FindChild(name);
			if (found == null) {
				GameObject made = new GameObject(name);
				made.transform.parent = go.transform;
				found = made.transform;
			}
			go = found.gameObject;
		}
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	// A tap on a button a page registered: registration lands a frame later, and taps are off while a page switch runs.
	public static void Click(GameObject button)
	{
		Assert.True(Run(() => !Singleton<PageSwitchManager>.Instance.IsPageSwitching() && button.GetComponent<UICustomButtonMessage>() != null));
		button.SendMessage("OnClick");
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

	// Each field gets a child of the component's object, so a cloned row has its own; grouped fields ([Serializable] classes) too.
	public static T Fill<T>(T c, params string[] unset) where T : Component
	{
		FillIn(c, c.transform, unset);
		return c;
	}

	static void FillIn(object o, Transform at, string[] unset)
	{
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !unset.Contains(f.Name) && !f.IsDefined(typeof(HideInInspector), true))) {
			if (f.FieldType.IsSerializable && f.FieldType.IsClass && !f.FieldType.IsArray && f.FieldType.Assembly == typeof(PageRoot).Assembly) {
				object group = f.GetValue(o) ?? Activator.CreateInstance(f.FieldType);
				FillIn(group, at, unset);
				f.SetValue(o, group);
			}
			if (f.GetValue(o) != null || f.FieldType != typeof(GameObject) && f.FieldType != typeof(Camera) && (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract)) continue;
			GameObject go = new GameObject(f.Name);
			go.transform.parent = at;
			if (f.FieldType == typeof(Camera)) go.AddComponent<UICamera>();
			f.SetValue(o, f.FieldType == typeof(GameObject) ? (object)go : go.AddComponent(f.FieldType));
		}
	}

	public static T[] Many<T>(int n) where T : Component => Enumerable.Range(0, n).Select(i => new GameObject(typeof(T).Name + i).AddComponent<T>()).ToArray();

	// The quest result page as its prefab holds it over the battle, with these steps (hidden until it shows them); the player's taps on it
	// go on until it has left for the page that the battle returns to.
	public static void ResultPage(params QuestResultStepController[] steps)
	{
		GameObject go = new GameObject("quest_result_page");
		go.SetActive(false);
		QuestResultPageController page = Fill(go.AddComponent<QuestResultPageController>());
		page.NGUICamera.AddComponent<UICamera>();
		page.steps = steps;
		foreach (QuestResultStepController step in steps) step.transform.parent = go.transform;
		bool left = false;
		go.SetActive(true);
		Assert.True(Run(() => {
			left |= Singleton<PageSwitchManager>.Instance.IsPageSwitching();
			if (!left) go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			return left && !Singleton<PageSwitchManager>.Instance.IsPageSwitching();
		}, 60));
	}

	// A result step as the page prefab holds it: its fields filled, set up, hidden.
	public static T Step<T>(Action<T> setup = null) where T : QuestResultStepController
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T step = Fill(go.AddComponent<T>());
		if (setup != null) setup(step);
		return step;
	}
}

// Stands in for the game's server (not rebuilt): HttpListener on 127.0.0.1 answering MessagePack bodies of the client's own *Res types.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using MessagePack;

public partial class GameServer
{
	// A refused call: its status and message go into the answer's header.
	class Fail : Exception
	{
		public readonly int Status;
		public Fail(int status, string message) : base(message) { Status = status; }
	}

	public class Call
	{
		public string Path;
		public NameValueCollection Query;
		public byte[] Body;

		// A value by its key, else by a key holding that name (request classes may prefix it).
		public string Str(string key)
		{
			string v = Query[key] ?? Query.AllKeys.Where(k => k != null && k.Contains(key)).Select(k => Query[k]).FirstOrDefault();
			if (string.IsNullOrEmpty(v)) throw new Fail(STATUS_BAD, "missing " + key);
			return v;
		}

		public int Int(string key)
		{
			int v;
			if (!int.TryParse(Str(key), out v)) throw new Fail(STATUS_BAD, "wrong " + key);
			return v;
		}

		public int Int(string key, int def) => Query[key] == null ? def : Int(key);

		public int[] Ints(string key) => Str(key).Split(',').Select(s => { int v; if (!int.TryParse(s, out v)) throw new Fail(STATUS_BAD, "wrong " + key); return v; }).ToArray();

		// The POST body read as the client's own request type.
		public T Req<T>()
		{
			try {
				T req = MessagePackSerializer.Deserialize<T>(Body, APIRequestBase.Options);
				if (req != null) return req;
			} catch (MessagePackSerializationException) {
			}
			throw new Fail(STATUS_BAD, "no " + typeof(T).Name + " in the body");
		}
	}

	public const int STATUS_NOT_ENOUGH_STONE = 1, STATUS_BAD = 2, STATUS_NOT_FOUND = 3, STATUS_STAMINA_MAX = 4, STATUS_GATE_KEY_CHARGED = 6, STATUS_PRESENT_BOX_FULL = 101;

	class Route
	{
		public List<Type> Res = new List<Type>();
		public Func<Call, object[]> Run = c => new object[0];
	}

	// Routes keyed by path without slashes at the ends, underscores or case: /unit/sell_unit and /unit/sellUnit meet.
	readonly Dictionary<string, Route> routes = new Dictionary<string, Route>();
	readonly HttpListener listener = new HttpListener();
	readonly object gate = new object();

	static string Key(string path) => path.Trim('/').Replace("_", string.Empty).ToLowerInvariant();

	void On<R>(string path, Func<Call, object[]> run) where R : BaseMsgPackDataRes
	{
		Route r;
		if (!routes.TryGetValue(Key(path), out r)) routes[Key(path)] = r = new Route();
		r.Res.Add(typeof(R));
		if (run != null) r.Run = run;
	}

	public static GameServer Start(int port)
	{
		GameServer server = new GameServer();
		server.Seed();
		server.Routes();
		server.RequestRoutes();
		server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.listener.Start();
		new Thread(server.Serve) { IsBackground = true }.Start();
		return server;
	}

	public void Stop()
	{
		listener.Close();
	}

	public static void Main(string[] args)
	{
		Start(int.Parse(args[0]));
		Console.WriteLine("game server on http://127.0.0.1:" + args[0] + "/");
		Thread.Sleep(Timeout.Infinite);
	}

	// Each *Request class's path (from its class name) answers with the Res it reads, found through its SetOnSuccessEvent.
	void RequestRoutes()
	{
		FieldInfo resType = typeof(MsgPackDataAPI).GetField("resType", BindingFlags.NonPublic | BindingFlags.Instance);
		foreach (Type t in game.GetTypes().Where(t => t.IsSubclassOf(typeof(MsgPackDataAPIRetryable)) && !t.IsAbstract)) {
			MsgPackDataAPI api = (MsgPackDataAPI)Activator.CreateInstance(t);
			api.SetOnSuccessEvent<object>(_ => { });
			Route r;
			string key = Key(api.Url.Split('?')[0]);
			if (!routes.TryGetValue(key, out r)) routes[key] = r = new Route();
			if (!r.Res.Contains((Type)resType.GetValue(api))) r.Res.Add((Type)resType.GetValue(api));
		}
	}

	void Serve()
	{
		while (listener.IsListening) {
			HttpListenerContext context;
			try { context = listener.GetContext(); } catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Answer(context));
		}
	}

	void Answer(HttpListenerContext context)
	{
		try {
			HttpListenerRequest req = context.Request;
			MemoryStream body = new MemoryStream();
			req.InputStream.CopyTo(body);
			string path = req.Url.AbsolutePath;
			byte[] answer;
			if (Down) {
				context.Response.StatusCode = 503;
				context.Response.Close();
				return;
			}
			if (path.StartsWith("/texture/") || path.StartsWith("/assetbundle/")) {
				// A bundle of the audio categories says it holds a clip (the engine stand-in then hands a blank one on).
				answer = path.EndsWith(".png") || path.EndsWith(".jpg") ? BlankPng
					: new[] { "bgm", "se", "story_se", "story_voice" }.Any(c => path.StartsWith("/assetbundle/" + c + "/")) ? System.Text.Encoding.ASCII.GetBytes("AudioClip") : new byte[16];
			} else {
				lock (gate) answer = Dispatch(new Call { Path = path, Query = req.QueryString, Body = body.ToArray() });
				context.Response.ContentType = "application/x-msgpack";
			}
			context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		} catch (Exception e) {
			Console.WriteLine("GameServer: " + e);
			try { context.Response.Abort(); } catch (Exception) { }
		}
	}

	// Switches a test can set: while Maintenance is set every call answers with its notice; while Down the server answers 503 without a body.
	public MaintenanceModel Maintenance;
	public volatile bool Down;

	byte[] Dispatch(Call call)
	{
		if (Maintenance != null) return Serialize(new MaintenanceRes { header = new MsgPackDataHeader { status = MsgPackDataHeader.STATUS_MAINTENANCE, errorMessage = Maintenance.message }, maintenance = Maintenance });
		Route route;
		if (!routes.TryGetValue(Key(call.Path), out route)) {
			Console.WriteLine("GameServer: no route for " + call.Path);
			return Serialize(Build(typeof(BaseMsgPackDataRes), new object[0], STATUS_NOT_FOUND, "no route: " + call.Path));
		}
		object[] bag;
		int status = MsgPackDataHeader.STATUS_SUCCESS;
		string message = string.Empty;
		try {
			bag = route.Run(call);
		} catch (Fail f) {
			bag = new object[0];
			status = f.Status;
			message = f.Message;
		}
		Console.WriteLine("GameServer: " + call.Path + " -> [" + status + "] " + message);
		if (route.Res.Count == 1) return Serialize(Build(route.Res[0], bag, status, message));
		// Several Res types read this path: one map holds the fields of each.
		Dictionary<string, object> merged = new Dictionary<string, object>();
		foreach (Type t in route.Res) {
			foreach (var kv in MessagePackSerializer.Deserialize<Dictionary<string, object>>(Serialize(Build(t, bag, status, message)), APIRequestBase.Options)) {
				if (!merged.ContainsKey(kv.Key) || merged[kv.Key] == null) merged[kv.Key] = kv.Value;
			}
		}
		return MessagePackSerializer.Serialize(merged, APIRequestBase.Options);
	}

	static byte[] Serialize(object res) => MessagePackSerializer.Serialize(res.GetType(), res, APIRequestBase.Options);

	// A Res of the given type: each field from the handler's results (by name, then by type), else from the state by type, else blank.
	object Build(Type type, object[] bag, int status, string message)
	{
		BaseMsgPackDataRes res = (BaseMsgPackDataRes)Activator.CreateInstance(type);
		res.header = new MsgPackDataHeader { status = status, errorMessage = message };
		if (status == MsgPackDataHeader.STATUS_SUCCESS) Fill(res, bag, true);
		return res;
	}

	void Fill(object target, object[] bag, bool top)
	{
		foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (f.FieldType == typeof(MsgPackDataHeader)) continue;
			object v = bag.OfType<Named>().Where(n => n.Name == f.Name).Select(n => n.Value).FirstOrDefault();
			if (v == null && !f.FieldType.IsPrimitive && f.FieldType != typeof(string)) v = bag.FirstOrDefault(b => !(b is Named) && f.FieldType.IsInstanceOfType(b));
			if (v == null && top) {
				Func<object> provide;
				bool known = provided.TryGetValue(f.Name, out provide) || provided.TryGetValue(f.FieldType.Name, out provide);
				v = known ? provide() : Blank(f.FieldType);
				if (!known && v != null && !f.FieldType.IsArray && f.FieldType.Assembly == game) Fill(v, bag, false);
			}
			if (v != null) f.SetValue(target, v);
		}
	}

	static readonly Assembly game = typeof(BaseMsgPackDataRes).Assembly;

	static object Blank(Type t)
	{
		if (t == typeof(string)) return string.Empty;
		if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
		if (t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(t);
		return null;
	}

	// A handler's result that goes into the Res field of this name.
	class Named
	{
		public string Name;
		public object Value;
	}

	static Named N(string name, object value) => new Named { Name = name, Value = value };

	// A 1x1 white PNG: every image the client downloads.
	static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
}

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MessagePack;
using UnityEngine;
using Xunit;

public class CoreNetTests
{
	// The pretask of the test page: the quest list of area 1, fetched fresh from the server.
	class QuestPretask : ConnectionTask
	{
		public QuestDataModel[] received;

		public override void OnStartConnection()
		{
			QuestQuestRequest request = GetDataFromServer<QuestQuestRequest, QuestDataModel[]>(model => received = model);
			request.SetAreaId(1);
		}
	}

	[Fact]
	public void PageSwitchRunsPretaskAgainstServerAndStoresModels()
	{
		var paths = new List<string>();
		// One body answers every call: each request's Res reads the keys it knows (the footer task's too).
		var body = new Dictionary<string, object> {
			{ "header", new Dictionary<string, object> { { "status", 0 }, { "errorMessage", string.Empty } } },
			{ "questList", new object[] { new Dictionary<string, object>(), new Dictionary<string, object>() } },
			{ "fieldSummaryList", new object[0] }
		};
		byte[] answer = MessagePackSerializer.Serialize(body, APIRequestBase.Options);

		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		new Thread(() => {
			while (server.IsListening) {
				HttpListenerContext context;
				try { context = server.GetContext(); } catch (HttpListenerException) { return; }
				lock (paths) paths.Add(context.Request.RawUrl);
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);

		try {
			new GameObject("main_scene").AddComponent<SceneRoot>();
			PageSwitchManager manager = Singleton<PageSwitchManager>.Instance;
			EngineLoop.RunFrame();

			var pretask = new QuestPretask();
			bool finished = false;
			manager.SwitchPage("quest_selection_page", PageSwitchManager.Effect.PretaskNone, PageSwitchManager.LoadType.Normal, pretask, () => finished = true);

			Assert.True(EngineLoop.RunRealtime(() => finished, 20));
			Assert.Equal(ConnectionTaskManager.State.Finished, ConnectionTaskManager.Instance.GetState());
			lock (paths) Assert.Contains("/quest/quest?area_id=1", paths);
			Assert.Equal(2, pretask.received.Length);
			Assert.Same(pretask.received, Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>());
		} finally {
			server.Stop();
		}
	}
}

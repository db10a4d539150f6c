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
		var pretask = new QuestPretask();
		TestGame.Switch("quest_selection_page", pretask);

		Assert.Equal(ConnectionTaskManager.State.Finished, ConnectionTaskManager.Instance.GetState());
		Assert.NotEmpty(pretask.received);
		Assert.Same(pretask.received, Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>());
	}
}

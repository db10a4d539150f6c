using UnityEngine;
using Xunit;

public class GameStartTests
{
	[Fact]
	public void StartSignsInAndOpensTheLoginPageWithTheServersUser()
	{
		TestGame.Start();

		// Signed in, the login page's pretask and the requests it queues answered, the switch over.
		Assert.Equal(1, TestGame.Model<UserDataModel>().uid);
		Assert.NotNull(TestGame.Model<LoadingTipMstModel[]>());
		Assert.NotNull(GameObject.Find("main_scene").GetComponent<SceneRoot>());
	}
}

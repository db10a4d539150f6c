using Xunit;

public class ServerTests
{
	[Fact]
	public void SavedNameIsWhatTheUserRequestReadsBack()
	{
		// The write: the menu's own call.
		UserDataRes saved = TestGame.Call<UserDataRes>(done => MsgPackDataAPI.CreatePostConnection<UserNameReq, UserDataRes>("/user/saveName", new UserNameReq("Alice"), done));
		Assert.True(saved.header.IsSuccess());

		// The read: the pretasks' UserRequest (GET /user).
		UserDataModel read = null;
		var request = new UserRequest();
		request.SetOnSuccessEvent<UserDataModel>(model => read = model);
		Singleton<APIManager>.Instance.StartConnection(request);
		Assert.True(TestGame.Run(() => read != null));
		Assert.Equal("Alice", read.name);

		// An empty name is refused with the error header the client reads.
		UserDataRes refused = TestGame.Call<UserDataRes>(done => MsgPackDataAPI.CreatePostConnection<UserNameReq, UserDataRes>("/user/saveName", new UserNameReq(""), done));
		Assert.Equal(GameServer.STATUS_BAD, refused.header.status);
	}
}

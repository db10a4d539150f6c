using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Google Play Games sign-in and achievements, used by the settings page and the battle result.
/// </summary>
public class GameManager
{
	private static GameManager instance = new GameManager();

	public static GameManager Instance
	{
		get { return instance; }
	}

	// True from SignIn until the service has answered.
	public bool Authenticating { get; private set; }

	public bool Authenticated
	{
		get { return PlayGamesPlatform.Instance.IsAuthenticated(); }
	}

	public void Init()
	{
		PlayGamesPlatform.Activate();
	}

	public void SignIn()
	{
		Authenticating = true;
		PlayGamesPlatform.Instance.localUser.Authenticate((bool success) => {
			Authenticating = false;
			Debug.Log("GameManager: sign-in " + (success ? "done" : "failed"));
		});
	}

	public void SignOut()
	{
		PlayGamesPlatform.Instance.SignOut();
	}

	public void ShowAchievementsUI()
	{
		if (Authenticated) PlayGamesPlatform.Instance.ShowAchievementsUI();
	}

	public void UnlockAchievement(string id)
	{
		if (!Authenticated) return;
		PlayGamesPlatform.Instance.ReportProgress(id, 100.0, (bool success) => {
			Debug.Log("GameManager: achievement " + id + (success ? " unlocked" : " not sent"));
		});
	}
}

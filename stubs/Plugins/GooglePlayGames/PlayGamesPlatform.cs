// Stand-in for Google Play Games' PlayGamesPlatform: a sign-in service that signs in with a player id it makes, and takes achievement reports while signed in.
using System;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public class LocalUser
		{
			public string id { get; private set; }
			public bool authenticated { get; private set; }

			// Answers on the next frame, signed in with the id kept on this device.
			public void Authenticate(Action<bool> callback)
			{
				id = PlayerPrefs.GetString("gpg_player_id", "");
				if (id == "")
				{
					id = "g" + Guid.NewGuid().ToString("N");
					PlayerPrefs.SetString("gpg_player_id", id);
					PlayerPrefs.Save();
				}
				authenticated = true;
				EngineLoop.Post(() => { if (callback != null) callback(true); });
			}

			internal void SignOut() { authenticated = false; }
		}

		static PlayGamesPlatform instance;

		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

		public readonly LocalUser localUser = new LocalUser();

		public static PlayGamesPlatform Activate() { return Instance; }

		public bool IsAuthenticated() { return localUser.authenticated; }

		public void SignOut() { localUser.SignOut(); }

		public void ShowAchievementsUI() { }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = IsAuthenticated();
			if (callback != null) EngineLoop.Post(() => callback(ok));
		}
	}
}

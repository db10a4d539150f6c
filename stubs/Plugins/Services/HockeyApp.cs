// Stand-in for the HockeyApp crash reporter plug-in (Aries.CrashReport.HockeyApp): keeps its app id and user id.
namespace Aries.CrashReport
{
	public class HockeyApp
	{
		static HockeyApp instance;

		public string AppId { get; private set; }
		public string UserId { get; private set; }
		public bool Started { get; private set; }

		public static HockeyApp Instance(string appId, string userId)
		{
			if (instance == null) instance = new HockeyApp();
			instance.AppId = appId;
			instance.UserId = userId;
			return instance;
		}

		public void StartCrashManager()
		{
			Started = true;
		}
	}
}

// Stand-in for the HockeyApp crash reporter plug-in (Aries.CrashReport.HockeyApp): no crash report leaves this device.
namespace Aries.CrashReport
{
	public class HockeyApp
	{
		static readonly HockeyApp instance = new HockeyApp();

		public static HockeyApp Instance(string appId, string userId) { return instance; }

		public void StartCrashManager() { }
	}
}

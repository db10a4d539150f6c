using System;

/// <summary>
/// Server address, taken from the setting GAME_SERVER_URL (e.g. http://127.0.0.1:PORT).
/// </summary>
public static class APIConfig
{
	public static string WEB_SERVER_URL {
		get { return (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? string.Empty).TrimEnd('/'); }
	}
}

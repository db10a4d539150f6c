// Stand-in for Google Play Games' multiplayer types (Invitation, TurnBasedMatch); the game only names them in its delegates.
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation { }

	public class TurnBasedMatch { }
}

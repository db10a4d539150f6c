namespace GooglePlayGames.BasicApi
{
    using GooglePlayGames.BasicApi.Multiplayer;

    /// <summary>
    /// Delegate called when the client receives an invitation to join a
    /// multiplayer session.
    /// </summary>
    /// <param name="invitation">Invitation received.</param>
    /// <param name="shouldAutoAccept">
    /// True if the invitation should automatically be accepted.  For example,
    /// this will be true if the user accepted an invitation from a notification.
    /// </param>
    public delegate void InvitationReceivedDelegate(
        Invitation invitation,
        bool shouldAutoAccept);
}

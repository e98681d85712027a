namespace GooglePlayGames.BasicApi.Multiplayer
{
	/// <summary>
	/// Represents another player in a multiplayer match.
	/// </summary>
	public class Player : PlayGamesUserProfile
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GooglePlayGames.BasicApi.Multiplayer.Player"/> class.
		/// </summary>
		/// <param name='displayName'>Display name.</param>
		/// <param name='playerId'>Player identifier.</param>
		/// <param name='avatarUrl'>Avatar URL.</param>
		internal Player(string displayName, string playerId, string avatarUrl) : base(displayName, playerId, avatarUrl)
		{
		}
	}
}

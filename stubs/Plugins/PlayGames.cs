// Stands in for the Google Play Games plug-in: a local sign-in and leaderboards kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	// Declared so that the game's using line names an existing namespace.
	public interface ISavedGameClient
	{
	}
}

namespace GooglePlayGames
{
	public class PlayGamesUserProfile : IUserProfile
	{
		readonly string _displayName;

		public PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
		{
			_displayName = displayName;
		}

		public string userName { get { return _displayName; } }
	}

	public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
	{
		public PlayGamesLocalUser() : base("Player", "local-player", "")
		{
		}

		public bool authenticated { get; private set; }

		/// <summary>
		/// Sign-in succeeds at once and calls back synchronously with true, unlike the real
		/// plug-in, which signs in through Play Games services and can report false.
		/// </summary>
		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			Debug.Log("PlayGames: signed in as " + userName);
			callback(true);
		}
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform _instance;

		readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();
		readonly Dictionary<string, List<long>> _scores = new Dictionary<string, List<long>>();

		public static bool DebugLogEnabled { get; set; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			// The configuration is ignored here; the real plug-in keeps it for the client it
			// creates.
			_instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			if (_instance == null) _instance = new PlayGamesPlatform();
			Social.Active = _instance;
			return _instance;
		}

		public ILocalUser localUser { get { return _localUser; } }

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!_localUser.authenticated) {
				callback(false);
				return;
			}
			List<long> list;
			if (!_scores.TryGetValue(board, out list)) {
				list = new List<long>();
				_scores.Add(board, list);
			}
			list.Add(score);
			Debug.Log("PlayGames: score " + score + " reported to " + board);
			callback(true);
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("PlayGames: leaderboards");
			foreach (var pair in _scores) {
				var list = new List<long>(pair.Value);
				list.Sort((a, b) => b.CompareTo(a));
				Debug.Log("  " + pair.Key + ": " + string.Join(", ", list));
			}
		}
	}
}

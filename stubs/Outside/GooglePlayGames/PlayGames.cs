// Stand-in for the Google Play Games plug-in (GooglePlayGames, .BasicApi, .BasicApi.Multiplayer) and the
// UnityEngine.SocialPlatforms score interface: the local user "local" signs in at once; the leaderboard keeps
// the reported scores (in memory and in persistentDataPath/gpgs-local/leaderboards.json) and ranks from them;
// real-time multiplayer reports no connection. Callbacks come on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using StandIns;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IScore
	{
		long value { get; }
		int rank { get; }
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum Gravity { BOTTOM }
	public enum LeaderboardStart { PlayerCentered }
	public enum LeaderboardCollection { Public }
	public enum LeaderboardTimeSpan { Daily, Weekly }
	public enum UIStatus { Valid }
	public enum ResponseStatus { Success }

	public class LeaderboardScoreData
	{
		public ResponseStatus Status { get; internal set; }
		public IScore PlayerScore { get; internal set; }
		public IScore[] Scores { get; internal set; }
	}

	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Player
	{
		/// <summary>
		/// Only the avatar URL is kept; name and id are dropped, so this stub's Player has no
		/// readable name or id.
		/// </summary>
		public Player(string displayName, string playerId, string avatarUrl)
		{
			AvatarURL = avatarUrl;
		}
		public string AvatarURL { get; private set; }
	}

	public class Participant
	{
		public enum ParticipantStatus { Joined }

		public Participant(string displayName, string participantId, ParticipantStatus status, Player player, bool connectedToRoom)
		{
			DisplayName = displayName; ParticipantId = participantId; Player = player;
		}
		public string DisplayName { get; private set; }
		public string ParticipantId { get; private set; }
		public Player Player { get; private set; }
	}

	public interface RealTimeMultiplayerListener
	{
		void OnRoomConnected(bool success);
		void OnLeftRoom();
	}

	public interface IRealTimeMultiplayerClient
	{
		void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
		void SendMessageToAll(bool reliable, byte[] data);
		List<Participant> GetConnectedParticipants();
		Participant GetSelf();
		Participant GetParticipant(string participantId);
		void LeaveRoom();
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;
		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }
		public static bool DebugLogEnabled { get; set; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			Gpgs.Log("InitializeInstance");
			instance = new PlayGamesPlatform();
		}

		bool authenticated;
		public IRealTimeMultiplayerClient RealTime { get; } = new NoRealTimeClient();

		/// <summary>
		/// Succeeds every time with no sign-in UI, silent or not, unlike the real platform, where
		/// sign-in can fail or need the user.
		/// </summary>
		public void Authenticate(Action<bool> callback, bool silent)
		{
			Gpgs.Log("Authenticate " + Gpgs.LocalUserId + (silent ? " (silent)" : ""));
			authenticated = true;
			if (callback != null) Later.Run(() => callback(true));
		}

		public bool IsAuthenticated() { return authenticated; }
		public void SignOut() { Gpgs.Log("SignOut"); authenticated = false; }
		public void SetGravityForPopups(Gravity gravity) { }
		public string GetUserId() { return Gpgs.LocalUserId; }
		public string GetUserEmail() { return ""; }
		public string GetUserImageUrl() { return ""; }
		public string GetUserDisplayName() { return Gpgs.LocalUserId; }

		public void ShowLeaderboardUI() { Gpgs.Log("ShowLeaderboardUI"); }

		public void ShowLeaderboardUI(string leaderboardId, LeaderboardTimeSpan span, Action<UIStatus> callback)
		{
			Gpgs.Log("ShowLeaderboardUI " + leaderboardId + " " + span);
			if (callback != null) Later.Run(() => callback(UIStatus.Valid));
		}

		public void ShowAchievementsUI() { Gpgs.Log("ShowAchievementsUI"); }

		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			Gpgs.Log("ReportProgress " + achievementId + " " + progress);
			if (callback != null) Later.Run(() => callback(true));
		}

		// The scores are the local user's, whether or not Authenticate was called (the desktop sign-in is the game's own).
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Gpgs.Log("ReportScore " + score + " to " + board);
			// Nothing goes to Play Games: the score is appended to the local file, so it survives
			// restarts but no other player sees it.
			Gpgs.Report(board, score);
			if (callback != null) Later.Run(() => callback(true));
		}

		public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
			LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			Gpgs.Log("LoadScores " + leaderboardId + " " + start + " " + rowCount + " " + collection + " " + timeSpan);
			// Ranks only locally reported scores, all stored under LocalUserId, so each board
			// holds at most one row, the local user's best at rank 1; the real call reads the
			// public board.
			LeaderboardScoreData data = Gpgs.Load(leaderboardId, start, rowCount, timeSpan);
			if (callback != null) Later.Run(() => callback(data));
		}
	}
}

namespace StandIns
{
	internal sealed class NoRealTimeClient : IRealTimeMultiplayerClient
	{
		RealTimeMultiplayerListener listener;

		public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
		{
			Gpgs.Log("RealTime.CreateQuickGame: no connection");
			this.listener = listener;
			// Matchmaking always fails here: the listener hears OnRoomConnected(false) a frame
			// later and no room exists.
			Later.Run(() => listener.OnRoomConnected(false));
		}

		public void SendMessageToAll(bool reliable, byte[] data) { Gpgs.Log("RealTime.SendMessageToAll: not connected"); }
		public List<Participant> GetConnectedParticipants() { return new List<Participant>(); }
		public Participant GetSelf() { return null; }
		public Participant GetParticipant(string participantId) { return null; }

		public void LeaveRoom()
		{
			Gpgs.Log("RealTime.LeaveRoom");
			var left = listener;
			listener = null;
			// OnLeftRoom comes only after a CreateQuickGame; a second LeaveRoom finds no listener
			// and stays quiet.
			if (left != null) Later.Run(() => left.OnLeftRoom());
		}
	}

	internal static class Gpgs
	{
		internal const string LocalUserId = "local";

		internal sealed class Entry { public string user { get; set; } public long value { get; set; } public long time { get; set; } }

		sealed class Score : IScore
		{
			public string userID { get; set; }
			public long value { get; set; }
			public int rank { get; set; }
		}

		static Dictionary<string, List<Entry>> boards;
		static string boardsPath;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "gpgs-local", "leaderboards.json"); } }

		internal static void Log(string text) { Debug.Log("[GooglePlayGames] " + text); }

		static Dictionary<string, List<Entry>> Boards()
		{
			if (boards == null || boardsPath != FilePath) {
				boardsPath = FilePath;
				boards = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, List<Entry>>>(File.ReadAllText(FilePath))
					: new Dictionary<string, List<Entry>>();
			}
			return boards;
		}

		internal static void Report(string board, long score)
		{
			List<Entry> list;
			if (!Boards().TryGetValue(board, out list)) boards[board] = list = new List<Entry>();
			list.Add(new Entry { user = LocalUserId, value = score, time = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(boards));
		}

		// Each user's best in the time span, highest first; rank 1 is the best.
		internal static LeaderboardScoreData Load(string board, LeaderboardStart start, int rowCount, LeaderboardTimeSpan span)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			long since = span == LeaderboardTimeSpan.Daily ? now - 86400 : span == LeaderboardTimeSpan.Weekly ? now - 7 * 86400 : long.MinValue;
			List<Entry> list;
			Boards().TryGetValue(board, out list);
			List<Score> ranked = (list ?? new List<Entry>()).Where(e => e.time >= since).GroupBy(e => e.user)
				.Select(g => new Score { userID = g.Key, value = g.Max(e => e.value) }).OrderByDescending(s => s.value).ToList();
			for (int i = 0; i < ranked.Count; i++) ranked[i].rank = i + 1;
			Score mine = ranked.FirstOrDefault(s => s.userID == LocalUserId);
			int from = start == LeaderboardStart.PlayerCentered && mine != null ? Math.Max(0, mine.rank - 1 - rowCount / 2) : 0;
			return new LeaderboardScoreData {
				Status = ResponseStatus.Success, PlayerScore = mine,
				Scores = ranked.Skip(from).Take(rowCount).ToArray<IScore>()
			};
		}
	}
}

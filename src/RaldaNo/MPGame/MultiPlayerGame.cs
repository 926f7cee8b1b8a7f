/*
 * Runs one two-player real-time match. It starts a quick game through OpponentProxy, receives the
 * room callbacks as the listener and relays them to an IPVPGame. After the room connects, each
 * side sends an init packet whose header carries a host point, and IsHost compares the two points
 * to pick the host. Later in-game data travels as packets prefixed with a one-byte marker. State
 * lives in the static sInstance and static flags, so one match exists at a time. The isCleaningUp
 * flag blocks repeated CleanUp calls until Cleaning resets it or a new quick game starts.
 */
using System;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using System.Collections.Generic;
using System.Threading;
using RaldaNo.Util;
using RaldaNo.Lang;
using RaldaNo.MPGame;

namespace RaldaNo.MPGame
{
	public class MultiPlayerGame : RealTimeMultiplayerListener
	{
		/// <summary>
		/// Passed as both the minimum and maximum opponent count, so the request is for exactly two
		/// players.
		/// </summary>
		private const int QuickGameOpponents = 1;
		private const int GameVariant = 0;
		private const int MinOpponents = 1;
		private const int MaxOpponents = 1;
		private static MultiPlayerGame sInstance;
		private IPVPGame pvpGame;
		/// <summary>
		/// When true, OnLeftRoom clears it and starts a new quick game with tempGame after cleaning
		/// up.
		/// </summary>
		private static bool isCleanUpAndCreateQuickGame = false;
		private static IPVPGame tempGame;
		public static void CreateQuickGame(IPVPGame game = null)
		{
			// Clears a pending cleanup guard so that CleanUp works again for the new match.
			isCleaningUp = false;
			CreateQuickGameInternal(game);
		}
		/// <summary>
		/// Prefixes the data with the one-byte in-game marker and broadcasts it. Does nothing until
		/// the first quick game has been created.
		/// </summary>
		public static void ReportMyInGameInfo(byte[] data, bool reliable = false)
		{
			if (sInstance != null) {
				OpponentProxy.SendMessageAll(reliable, PacketWithHeader(data, new byte[] { PACKET_HEADER_INGAMEINFO }));
			}
		}

		private static void CreateQuickGameInternal(IPVPGame game)
		{
			Log.d("MultiPlayerGame::CreateQuickGame");
			// The new instance becomes the listener for the proxy's callbacks. A null game falls
			// back to ExamplePVPGame.
			sInstance = new MultiPlayerGame();
			if (game == null) {
				sInstance.pvpGame = new ExamplePVPGame();
			} else {
				sInstance.pvpGame = game;
			}
			OpponentProxy.CreateQuickGame(QuickGameOpponents, QuickGameOpponents, GameVariant, sInstance);
		}

		public static void CleanUp(Action callbackCleanUp = null)
		{
			Log.d("MultiPlayerGame::CleanUp");
			// A second CleanUp while one is pending is ignored, including its callback.
			if (isCleaningUp) {
				return;
			}
			isCleaningUp = true;
			OpponentProxy.CleanUp();
			// A null callback keeps any callback stored earlier rather than clearing it.
			if (callbackCleanUp != null) {
				_callbackCleanUp = callbackCleanUp;
			}
		}
		private static bool isCleaningUp = false;
		private static Action _callbackCleanUp;
		private static bool showingWaitingRoom = false;
		/// <summary>
		/// Runs when the room is left or fails to connect. It invokes the stored callback once and
		/// drops it, then notifies the game. The flags reset only when an instance with a game
		/// exists.
		/// </summary>
		public static void Cleaning()
		{
			if (_callbackCleanUp != null) {
				_callbackCleanUp.Invoke ();
				_callbackCleanUp = null;
			}

			if (sInstance != null && sInstance.pvpGame != null) {
				sInstance.pvpGame.OnCleanUp ();
				isCleaningUp = false;
				showingWaitingRoom = false;
			}
		}

		public static bool isPVP = true;
		public void OnRoomSetupProgress(float percent)
		{
			
		}

		public void OnRoomConnected(bool success)
		{
			Log.d("MultiPlayerGame::OnRoomConnected success:" + success);
			if (!success) {
				Cleaning();
				return;
			}
			List<Participant> multiPlayGamers;
			int loopCoun = 0;
			// Polls every 200 ms for at least five rounds (about 1 s) until two players are
			// present. This blocks the calling thread; after 50 rounds (10 s) without the second
			// player, the opponent is taken as gone.
			do{
				loopCoun++;
				if (loopCoun > 50) {
					// Returning here skips SendInitInfo, so no init packet is sent for this room.
					pvpGame.OnOpponentLeftGame();
					return;
				}
				Thread.Sleep(200);
				multiPlayGamers = OpponentProxy.GetAllGamers();
				Debug.Log("Waiting players "+loopCoun + " times current players:" + multiPlayGamers.Count);
				if((multiPlayGamers.Count > 1) && (loopCoun >=5)){
					break;
				}
			}while( multiPlayGamers.Count <= 1 || multiPlayGamers == null || loopCoun < 5);
			// Sends our init packet. If the opponent's packet already arrived while polling, the
			// host is decided right away.
			SendInitInfo();
		}

		public void OnLeftRoom()
		{
			Log.d("MultiPlayerGame::OnLeftRoom");
			Cleaning();
			if (isCleanUpAndCreateQuickGame) {
				isCleanUpAndCreateQuickGame = false;
				CreateQuickGameInternal(tempGame);
			}
		}

		public void OnParticipantLeft(Participant participant)
		{
			Log.d("MultiPlayerGame::OnParticipantLeft participant" + participant);
			if(pvpGame != null){
				pvpGame.OnOpponentLeftGame();
			}
		}

		public void OnPeersConnected(string[] participantIds)
		{
			string logMsg = string.Empty;
			for (int i = 0; i < participantIds.Length; i++) {
				logMsg += string.Format("id[{0}]:{1}", i, participantIds[i]);
			}
			Log.d("MultiPlayerGame::OnPeersConnected participantIds[" + participantIds.Length + "]:" + logMsg);
		}

		public void OnPeersDisconnected(string[] participantIds)
		{
			string logMsg = string.Empty;
			if (participantIds != null) {
				for (int i = 0; i < participantIds.Length; i++) {
					logMsg += string.Format("id[{0}]:{1}", i, participantIds[i]);
				}
				Log.d("MultiPlayerGame::OnPeersDisconnected participantIds[" + participantIds.Length + "]:" + logMsg);
			}
			
			if(pvpGame != null){
				pvpGame.OnOpponentLeftGame();
			}
		}

		/// <summary>
		/// Messages are told apart only by their first byte; any other packet is ignored.
		/// </summary>
		public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
		{
			Log.d("MultiPlayerGame::OnRealTimeMessageReceived isReliable:" + isReliable + " senderId:" + senderId);
			if (IsPacketInitInfo(data)) {
				// Stores the opponent's point and decides isHost from it and myHostPoint.
				// myHostPoint is still -1 if SendInitInfo has not run, and SendInitInfo then
				// decides again from the stored point.
				SelectHost(ParseInitHeader(data));
				// The body is everything after the 5-byte header, which is a marker byte plus a
				// 4-byte float.
				byte[] initBody = new byte[data.Length - SIZE_HEADER_INITINFO];
				Array.Copy(data, SIZE_HEADER_INITINFO, initBody, 0, initBody.Length);
				this.pvpGame.OnInitReceived(this.isHost, initBody);
				this.pvpGame.OnGameGetStarted();
			}
			else
			if (IsPacketGameInfo(data)) {
				// Strips the one-byte marker before handing the payload to the game.
				this.pvpGame.OnReportedOpponentInGameInfo(PacketWithoutHeader(data,1));
			}
		}

		/// <summary>
		/// One marker byte plus the four bytes of a float host point.
		/// </summary>
		public const int SIZE_HEADER_INITINFO = 5;
		public const byte PACKET_HEADER_INITINFO = 0x49; // 'I'
		public const byte PACKET_HEADER_INGAMEINFO = 0x52; // 'R'
		/// <summary>
		/// Requires the full 5-byte header, so an init packet with an empty body is still accepted.
		/// </summary>
		public static bool IsPacketInitInfo(byte[] data)
		{
			if (data != null && data.Length >= SIZE_HEADER_INITINFO && data [0] == PACKET_HEADER_INITINFO) {
				return true;
			}
			return false;
		}

		public static bool IsPacketGameInfo(byte[] data)
		{
			if (data != null && data.Length >= 1 && data [0] == PACKET_HEADER_INGAMEINFO) {
				return true;
			}

			return false;
		}
		#region Utility Function
		/// <summary>
		/// Copies the bytes after headerSize; for example [0x52,7,8] with size 1 gives [7,8]. A
		/// headerSize above the array length throws, because the new array size would be negative.
		/// </summary>
		public static byte[] PacketWithoutHeader(byte[] dataWithHeader, int headerSize)
		{
			byte[] res = new byte[dataWithHeader.Length - headerSize];
			Array.Copy(dataWithHeader, headerSize, res, 0, dataWithHeader.Length - headerSize);
			return res;
		}

		public static byte[] PacketWithHeader(byte[] dataWithoutHeader, byte[] header)
		{
			byte[] res = new byte[dataWithoutHeader.Length + header.Length];
			Array.Copy(header, 0, res, 0, header.Length);
			Array.Copy(dataWithoutHeader, 0, res, header.Length, dataWithoutHeader.Length);
			return res;
		}

		/// <summary>
		/// Byte 0 holds the init marker and bytes 1 to 4 hold the host point in BitConverter's
		/// machine byte order, so both sides must share that byte order.
		/// </summary>
		public static byte[] MakeInitHeader(float HostPoint)
		{
			byte[] res = new byte[SIZE_HEADER_INITINFO];
			res[0] = PACKET_HEADER_INITINFO;
			byte[] point = BitConverter.GetBytes(HostPoint);
			Array.Copy(point, 0, res, 1, point.Length);
			return res;
		}

		/// <summary>
		/// Reads back bytes 1 to 4 written by MakeInitHeader. Callers check the length first with
		/// IsPacketInitInfo.
		/// </summary>
		public static float ParseInitHeader(byte[] data)
		{
			byte[] point = new byte[SIZE_HEADER_INITINFO - 1];
			Array.Copy(data, 1, point, 0, point.Length);
			return BitConverter.ToSingle(point, 0);
		}
		#endregion

		private bool isHost = false;
		/// <summary>
		/// -1 means not yet known. The base MyHostPoint returns values in 0..1, so its points are
		/// never negative.
		/// </summary>
		private float myHostPoint = -1;
		private float opponentPoint = -1;
		private void SendInitInfo()
		{
			this.myHostPoint = this.pvpGame.MyHostPoint ();
			OpponentProxy.SendMessageAll(true, PacketWithHeader(this.pvpGame.OnSendInit(), MakeInitHeader (this.myHostPoint)));
			// A negative opponentPoint means the opponent's init has not arrived yet. The host is
			// then chosen when it does arrive.
			if (this.opponentPoint < 0) {
				return;
			}
			SelectHost (this.opponentPoint);
		}

		private void SelectHost(float opPoint)
		{
			this.opponentPoint = opPoint;
			this.isHost = this.pvpGame.IsHost(this.myHostPoint, opPoint);
		}
	}
}

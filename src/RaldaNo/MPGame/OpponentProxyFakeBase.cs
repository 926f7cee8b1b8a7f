/*
 * Simulates a room with one scripted opponent, driving the MultiPlayerGame listener through timed
 * coroutines on GameDirector.Instance. CreateQuickGame waits, reports a connected room, then
 * delivers a fake init packet as if it came from the opponent. Messages the player sends reach an
 * overridable hook after a delay. Subclasses can change the timings, the connect result, the fake
 * host point, the init body and the reaction to outgoing messages. CleanUp sets bBreakCoroutine so
 * pending steps stop, and reports leaving the room about one second later.
 */
using System.Collections.Generic;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace RaldaNo.MPGame
{
	public class OpponentProxyFakeBase : MonoBehaviour, IOpponentProxy
	{

		protected MultiPlayerGame _listener;
		protected Participant _me;
		protected Participant _opponent;
		protected string _me_countryCode;
		protected string _opponent_countryCode;
		/// <summary>
		/// Simulated incoming messages use the id at index 0 as the sender. The default constructor
		/// makes that entry the opponent by adding it first.
		/// </summary>
		protected List<Participant> participants = new List<Participant> ();
		protected float TimeForDelayOnRoomConnected = 1f;
		protected float TimeForDelayOnSendFakeInitInfo = 0.5f;
		protected float TimeForDelayOnReceivedMessageFromMe = 0.5f;
		/// <summary>
		/// Default players are added only on the editor and Windows player platforms. Elsewhere the
		/// list starts empty until SetMe and SetOpponent are called.
		/// </summary>
		protected OpponentProxyFakeBase ()
		{
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
				SetOpponent("FakeOpponent01","http://avatars.example/fake_opponent.png", "us" , "user_id_fake_op");
				SetMe("FakePlayer01","http://avatars.example/fake_me.png", "kr", "user_id_fake_me");
			}
		}

		public void ClearPlayers(){
			this.participants.Clear ();
			this._me = null;
			this._opponent = null;
			this._me_countryCode = null;
			this._opponent_countryCode = null;
		}

		/// <summary>
		/// Appends without removing earlier entries, so call ClearPlayers first to replace players.
		/// </summary>
		public void SetMe(string displayName, string avatarURL, string countryCode, string userid=null)
		{
			this._me = new Participant (displayName, userid, Participant.ParticipantStatus.Joined, new Player(displayName,userid,avatarURL), true);
			this._me_countryCode = countryCode;
			this.participants.Add (this._me);
		}
		public void SetOpponent(string displayName, string avatarURL, string countryCode, string userid=null)
		{
			this._opponent = new Participant (displayName, userid, Participant.ParticipantStatus.Joined, new Player(displayName,userid,avatarURL), true);
			this._opponent_countryCode = countryCode;
			this.participants.Add (this._opponent);
		}
		protected MultiPlayerGame GetListener()
		{
			return this._listener;
		}

		protected void SendGameInfoToMe(byte[] data){
			GetListener ().OnRealTimeMessageReceived (true, participants [0].ParticipantId, MultiPlayerGame.PacketWithHeader(data, new byte[] { MultiPlayerGame.PACKET_HEADER_INGAMEINFO }));
		}
		protected void SendMessageToMe(byte[] data)
		{
			GetListener().OnRealTimeMessageReceived(true, participants[0].ParticipantId, data);
		}

		protected virtual IEnumerator RoomConnect()
		{
			yield return new WaitForSeconds(TimeForDelayOnRoomConnected);
			if (bBreakCoroutine) {
				yield break;
			}
			// When the configured pvp mode is 1, the room never connects and the listener instead
			// gets OnPeersDisconnected with no ids.
			if(MapLoader.config.pvp.mode == 1){
				GetListener().OnPeersDisconnected(null);
			} else {
				bool isSuccess = OnRoomConnected ();
				// The listener's OnRoomConnected blocks while it polls for two players. The fake
				// therefore needs at least two entries in participants to avoid the 10 s timeout.
				GetListener().OnRoomConnected(isSuccess);
				if (isSuccess) {
					// The fake init is sent only after a successful connect, by which point the
					// listener has already sent its own init.
					GameDirector.Instance.StartCoroutine (SendFakeInitInfo ());
				}
			}
		}

		protected IEnumerator SendFakeInitInfo(){
			yield return new WaitForSeconds(TimeForDelayOnSendFakeInitInfo);
			if (bBreakCoroutine) {
				yield break;
			}
			float opPoint = OnSendFakeInitHostPoint ();
			byte[] btInitBody = OnSendFakeInitBody ();
			// Builds the same 5-byte header and body that a real peer sends, so the listener
			// parses it as an init packet.
			SendMessageToMe(MultiPlayerGame.PacketWithHeader(btInitBody, MultiPlayerGame.MakeInitHeader(opPoint)));
		}

		IEnumerator ReceivedMessageFromMe(byte[] data){
			yield return new WaitForSeconds(TimeForDelayOnReceivedMessageFromMe);
			if (bBreakCoroutine) {
				yield break;
			}
			OnReceivedMessageFromMe(data);
		}

		// Create the Instance or Room.
		public virtual void CreateQuickGame(uint min, uint max, uint variant, MultiPlayerGame listener)
		{
			this._listener = listener;
			// Re-arms the coroutines after an earlier CleanUp.
			this.bBreakCoroutine = false;
			GameDirector.Instance.StartCoroutine (RoomConnect ());
		}

		protected virtual bool OnRoomConnected()
		{
			return true;
		}
		protected virtual float OnSendFakeInitHostPoint()
		{
			return 0f;
		}

		protected virtual byte[] OnSendFakeInitBody()
		{
			// The default body is ten zero bytes.
			return new byte[10];
		}

		protected virtual void OnReceivedMessageFromMe(byte[] data)
		{
			
		}

		protected bool bBreakCoroutine = false;
		public virtual void CleanUp()
		{
			RaldaNo.Util.Log.d ("OpponentProxyFake CleanUp");
			// Without a listener, meaning no quick game was created, nothing happens and
			// OnLeftRoom never fires.
			if (this._listener == null)
				return;
			// CleaningUp does not check bBreakCoroutine, so OnLeftRoom still arrives about one
			// second later.
			GameDirector.Instance.StartCoroutine (CleaningUp());
			this.bBreakCoroutine = true;
		}

		IEnumerator CleaningUp(){
			yield return new WaitForSeconds(1f);
			this._listener.OnLeftRoom();
		}

		/// <summary>
		/// isReliable is ignored. Each message reaches OnReceivedMessageFromMe after the delay
		/// unless cleanup stops it first.
		/// </summary>
		public void SendMessageAll(bool isReliable, byte[] data)
		{
			GameDirector.Instance.StartCoroutine (ReceivedMessageFromMe(data));
		}

		public List<Participant> GetAllGamers()
		{
			// Returns the live list, not a copy, so callers see later SetMe, SetOpponent and
			// ClearPlayers changes.
			return this.participants;
		}

		public Participant GetSelf()
		{
			return this._me;
		}

		public Participant GetGamer(string participant_id)
		{
			// Returns the first participant with a matching id, or null when none matches.
			foreach(Participant pt in this.participants){
				if(pt.ParticipantId == participant_id)
					return pt;
			}
			return null;
		}
	}
}

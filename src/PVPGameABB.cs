/*
 * Implements the PVP match callbacks: it builds and parses the init handshake, keeps both players'
 * scores, wins and the shared stage, and forwards the opponent's in-game events to the PVP stage.
 * The host's stage choice wins: both sides pick a map in OnSendInit, but a non-host replaces it
 * with the stage received in OnInitReceived and in rematch packets. After init each side sends an
 * init-extra packet with its ball id, and OnGameGetStarted starts play once the playpvp scene is
 * loaded. Local events go out through the Report methods as one header byte plus an optional body.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using RaldaNo.MPGame;
using RaldaNo.Util;

public class PVPGameABB : PVPGameBase
{
	//
	public bool isPVE = false;			// opponent:bot or real

	//
	public MultiPlayGamer me
	{
		private set{
			_me = value;
		}
		// Lazily creates the local gamer from the stored avatar URL and country code, so reads
		// never return null.
		get
		{
			if( _me == null) {
				_me = new MultiPlayGamer();
                _me.avatarURL = GameDirector.Instance.asset.avatarURL;
                _me.countryCode = GameDirector.Instance.asset.countryCode;
			}
			return _me;
		}
	}

	private MultiPlayGamer _me = null;
	public MultiPlayGamer opponent = null;

	//
	// PVP Result
	public PVPLogger.GameResult lastGameResult { get; set; }
	public PVPLogger.GameReason lastGameReason { get; set; }

	public int myPoint = 0;
    public int myWins = 0;

	public int opponentBallId;
	public int opponentPoint = 0;
    public int opponentWins = 0;

    //
	private bool _isHost = false;
	private AsyncOperation async = null;

	// stage
	public int stageId = -1;
	public string stageContent = null;


	#region Reports of my in game states
	public void ReportMyPoint( int point )
	{
		this.myPoint = point;
		// The score goes out as the 4 bytes of BitConverter.GetBytes, which
		// OnReportedOpponentInGameInfo on the other side reads back with ToInt32.
		ReportMyInGameInfo(PVPPacket.MakePacketGameInfoWithHeader(PVPPacket.PACKET_HEADER_GAMEINFO_POINT, BitConverter.GetBytes(point)), false);
	
		GameDirector.Instance.pvplogger.Report (false, myPoint, opponentPoint, false); 
	}

	public void ReportIamDie()
	{
		ReportMyInGameInfo(PVPPacket.MakePacketGameInfoWithHeader(PVPPacket.PACKET_HEADER_GAMEINFO_DIE), true);
	}

	public void ReportIamClear()
	{
		ReportMyInGameInfo(PVPPacket.MakePacketGameInfoWithHeader(PVPPacket.PACKET_HEADER_GAMEINFO_CLEAR), true);
	}

	public void ReportIamTimeout()
	{
		ReportMyInGameInfo(PVPPacket.MakePacketGameInfoWithHeader(PVPPacket.PACKET_HEADER_GAMEINFO_TIMEOUT), true);
	}

	public void RequestRematch()
	{
		// Only the host draws a new map; a non-host sends its current stage, which the host
		// ignores on receipt.
		if( _isHost ) {
			stageId = MapLoader.SelectMapId();
			stageContent = MapLoader.LoadContent(stageId);
		}

		ReportMyInGameInfo(PVPPacket.MakePacketGameInfoRematchWithHeader(new PVPPacket.StageInfo(stageId, stageContent)), true);
	}
	#endregion	

	#region Behavior for Gamer initialize
	private void CreatePlayers()		{
		if( me == null )
		{
			me = MultiPlayGamer.GetSelf();
			me.countryCode = GameDirector.Instance.asset.countryCode;
		}
		else
		{
			// Refreshes the local gamer from the self record and writes its avatar URL back to the
			// stored asset.
			MultiPlayGamer player = MultiPlayGamer.GetSelf();

			GameDirector.Instance.asset.avatarURL = player.avatarURL;
			me.avatarURL = GameDirector.Instance.asset.avatarURL;
			me.DisplayName = player.DisplayName;
			me.ParticipantId = player.ParticipantId;
		}

		if( opponent == null )
		{
			List<MultiPlayGamer> players = MultiPlayGamer.GetAllGamers();
			// If several gamers differ from the local participant id, the last one listed becomes
			// the opponent; once set, it is not chosen again.
			foreach(MultiPlayGamer player in players)
			{
				if ( me.ParticipantId != player.ParticipantId ) {
					opponent = player;
				}
			}
		}
	}
	#endregion

	//
	//	PVPGameBase implementation
	//
	public override byte[] OnSendInit()
	{
		CreatePlayers();
		// Loading starts here so it runs during the handshake; StartMatch waits on this operation.
		if (SceneManager.GetActiveScene().name != "playpvp") {
			async = SceneManager.LoadSceneAsync("playpvp");
		}

		stageId = MapLoader.SelectMapId();
		stageContent = MapLoader.LoadContent(stageId);

		byte[] data  = new PVPPacket.InitInfo( me.countryCode, me.avatarURL, new PVPPacket.StageInfo(stageId, stageContent) ).GetPacket();
		Log.d( string.Format("PVPGameABB::OnSendInit data:"+ data.Length) , false);

		return data;
	}


	public override void OnInitReceived(bool isHost, byte[] data)
	{
		Log.d( string.Format("PVPGameABB::OnInitReceived data:{0}", data.Length), false);
		CreatePlayers();

		this._isHost = isHost;
		PVPPacket.InitInfo init = new PVPPacket.InitInfo(data);

		// The host keeps the stage it chose in OnSendInit; a non-host adopts the host's.
		if( !_isHost ) {
			stageId = init.STAGE.ID;
			stageContent = init.STAGE.CONTENT;
		}

		if( opponent.avatarURL == null  ) {
			opponent.avatarURL = init.AVATAR_URL;
			Log.d( "opponent.avatarURL:" + opponent.avatarURL, false);
		}

		string countryCode = init.COUNTRY_CODE;
		// A successful InitInfo parse always yields exactly two characters, since it reads a fixed
		// 2-byte field.
		opponent.countryCode = countryCode.Substring(0, 2);

		ReportMyInGameInfo(PVPPacket.MakePacketGameInfoWithHeader(PVPPacket.PACKET_HEADER_GAMEINFO_INITEXTRA,  
							new PVPPacket.InitExtra(GameDirector.Instance.asset.selectedBallId).GetPacket()), false);
	}

	public override void OnGameGetStarted()
	{
		Log.d( string.Format("PVPGameABB::OnGameGetStarted"), false);

		StartMatch();
	}

	private void StartMatch()
	{
		Debug.Log("PVPGameABB::StartMatch!!");
		if (SceneManager.GetActiveScene().name != "playpvp")
		{
			if (async != null && !async.isDone)
			{
				// While the scene is still loading, StartGame is deferred to the load's completed
				// event; if the scene is neither active nor loading, nothing starts.
				async.completed += (AsyncOperation obj) => {

					if( GameDirector.Instance.IsLoadingSomething() ) {
						GameDirector.Instance.DestroyLoadingInstance();
					}

					GameDirector.Instance.stagepvp.StartGame(false);
				};
			}
			return;
		}
	
		if( GameDirector.Instance.IsLoadingSomething() ) {
			GameDirector.Instance.DestroyLoadingInstance();
		}

		GameDirector.Instance.stagepvp.StartGame(false);
	}


	#region HANDLE GAMEINFO FROM OPPONENT
	public override void OnReportedOpponentInGameInfo(byte[] info)
	{
		Log.d( string.Format("PVPGameABB::OnReportedOpponentInGameInfo info:{0}", info), false);

		byte header = PVPPacket.GetPacketGameInfoHeader(info); 

		switch( header ) 
		{
			case PVPPacket.PACKET_HEADER_GAMEINFO_INITEXTRA:
				PVPPacket.InitExtra extra = new PVPPacket.InitExtra(PVPPacket.GetPacketGameInfoBody(info)); 
				opponentBallId = extra.BALL_ID;
			break;
			case PVPPacket.PACKET_HEADER_GAMEINFO_POINT:

				byte[] body = PVPPacket.GetPacketGameInfoBody(info);
				// The body's first 4 bytes are the opponent's score as written by ReportMyPoint on
				// the other side.
				opponentPoint = BitConverter.ToInt32(body, 0);
				GameDirector.Instance.stagepvp.PVPOpponentPointReported();
				GameDirector.Instance.pvplogger.Report (true, myPoint, opponentPoint, false); 

				break;

			case PVPPacket.PACKET_HEADER_GAMEINFO_DIE:
				GameDirector.Instance.stagepvp.PVPOpponentDie();
				break;

			case PVPPacket.PACKET_HEADER_GAMEINFO_CLEAR:
				GameDirector.Instance.stagepvp.PVPOpponentClear();
				break;

			case PVPPacket.PACKET_HEADER_GAMEINFO_TIMEOUT:
				GameDirector.Instance.stagepvp.PVPOpponentTimeout();
				break;

			case PVPPacket.PACKET_HEADER_GAMEINFO_REMATCH:
				PVPPacket.StageInfo stageInfo = PVPPacket.GetPacketGameInfoRematch(PVPPacket.GetPacketGameInfoBody(info)); 

				// The host ignores the received stage and keeps the one it chose in
				// RequestRematch.
				if( !_isHost ) {
					stageId = stageInfo.ID;
					stageContent = stageInfo.CONTENT;
				}
				
				GameDirector.Instance.stagepvp.PVPOpponentRematch();
				break;
		}
	}


	public override void OnOpponentLeftGame()
	{
		Log.d( string.Format("PVPGameABB::OnOpponentLeftGame"), false);
	
		GameDirector.Instance.stagepvp.PVPOpponentLeft();
	}


	public override void OnCleanUp()
	{
		Log.d( string.Format("PVPGameABB::OnCleanUp"), false);
	
		// Only updates an open loading screen with the connection-failure text; nothing else is
		// torn down here.
		if( GameDirector.Instance.IsLoadingSomething() ) {
			GameDirector.Instance.UpdateLoadingInstance(2f, RaldaNo.Lang.MText.GetStr("multiplay_popup_failtoconnect") );
		}
	}
	#endregion

}

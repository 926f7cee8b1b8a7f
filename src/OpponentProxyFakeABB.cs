/*
 * Plays a fake PVP opponent without a network peer. On the fake init it picks a map, sends an init
 * packet with a fixed country code and the opponent's avatar, sets its target to that map's brick
 * count and starts a coroutine that sends rising scores at random intervals. Only the init-extra,
 * timeout and rematch messages get an answer; rematch restarts the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RaldaNo.MPGame;

public class OpponentProxyFakeABB : OpponentProxyFakeBase
{

	private bool bHost = false;

	private int maxpoint = 0;
	private int opPoint = 0;
	private int to = 3;
	private Coroutine playRoutine = null;

	protected override bool OnRoomConnected()
	{
		return true;
	}

	protected override float OnSendFakeInitHostPoint()
	{
		bHost = false;
		return 0;
	}

	private void  SetMaxPoint(string content)
	{
		// Unparsable content gives a null map and so a target of 0.
		maxpoint = MapLoader.GetBrickCount( MapLoader.LoadFromContent(content) );
		opPoint =  0;
	}	

	protected override byte[] OnSendFakeInitBody()
	{
		int id = MapLoader.SelectMapId();
		string content = MapLoader.LoadContent(id);
		PVPPacket.InitInfo init = new PVPPacket.InitInfo("br", _opponent.Player.AvatarURL, new PVPPacket.StageInfo(id, content) );
		
		SetMaxPoint(content);

		Play();

		return init.GetPacket();
	}

	protected override void OnReceivedMessageFromMe(byte[] dataWithHeader)
	{
		if( !MultiPlayerGame.IsPacketGameInfo(dataWithHeader) ) return;

		byte[] pack = MultiPlayerGame.PacketWithoutHeader(dataWithHeader, 1); 
		
		// Each incoming message sets a new random value between 0 and 3.
		TimeForDelayOnReceivedMessageFromMe = UnityEngine.Random.value * 3.0f;
		byte header = PVPPacket.GetPacketGameInfoHeader(pack); 
		byte[] body = PVPPacket.GetPacketGameInfoBody(pack); 
		
		switch( header ) {
			case PVPPacket.PACKET_HEADER_GAMEINFO_INITEXTRA:
				SendGameInfoInitExtra();
				break;
			case PVPPacket.PACKET_HEADER_GAMEINFO_POINT:
				
				break;
			case PVPPacket.PACKET_HEADER_GAMEINFO_CLEAR:
				
				break;
			case PVPPacket.PACKET_HEADER_GAMEINFO_DIE:
				break;
			case PVPPacket.PACKET_HEADER_GAMEINFO_TIMEOUT:
				SendGameInfoTimeout();
				break;
			case PVPPacket.PACKET_HEADER_GAMEINFO_REMATCH:
				SendGameInfoRematch();
				Play();
				break;
		}
		
	}

	public override void CleanUp()
	{
		GameDirector.Instance.Resume();
		base.CleanUp();
	}

	private void Play()
	{
		to=0;
		opPoint = 0;
		// Stopping any earlier run keeps a rematch from leaving two coroutines sending scores.
		if( playRoutine != null ) StopCoroutine(playRoutine);
		playRoutine = StartCoroutine(_play());
	}

	private IEnumerator _play()
	{
		// With a positive maxpoint the score never reaches it: for maxpoint 5 the bot sends 1, 2,
		// 3, 4, then 3, 4, 3, 4 and so on. A maxpoint of 0 or less skips the loop and sends CLEAR
		// at once.
		while( opPoint < maxpoint ) {
			yield return new WaitForSeconds( (UnityEngine.Random.value*3) );
			if( bBreakCoroutine ) yield break;

			if( to<0 ) { SendGameInfoTimeout(); yield break; }
			opPoint++;

			if( opPoint >= maxpoint ) {
				opPoint = maxpoint - 2;
			}

			SendGameInfoToMe(PVPPacket.MakePacketGameInfoWithHeader(PVPPacket.PACKET_HEADER_GAMEINFO_POINT, BitConverter.GetBytes(opPoint)));
		}

		SendGameInfoToMe(PVPPacket.MakePacketGameInfoWithHeader(PVPPacket.PACKET_HEADER_GAMEINFO_CLEAR));
		yield break;
	}


	private void SendGameInfoRematch()
	{
		int id = MapLoader.SelectMapId();
		string content = MapLoader.LoadContent(id);
		PVPPacket.StageInfo stageInfo = new PVPPacket.StageInfo(id, content);
		
		// bHost is only ever assigned false in this class, so the target keeps the initial map's
		// value.
		if( bHost ) {
			SetMaxPoint(stageInfo.CONTENT);
		}
		
		SendGameInfoToMe(PVPPacket.MakePacketGameInfoRematchWithHeader(stageInfo));			
	}

	private void SendGameInfoTimeout()
	{
		SendGameInfoToMe(PVPPacket.MakePacketGameInfoWithHeader(PVPPacket.PACKET_HEADER_GAMEINFO_TIMEOUT));
	}

	private void SendGameInfoInitExtra()
	{
		// The fake opponent always reports ball id 11.
		SendGameInfoToMe(PVPPacket.MakePacketGameInfoWithHeader(PVPPacket.PACKET_HEADER_GAMEINFO_INITEXTRA,
													 new PVPPacket.InitExtra(11).GetPacket() ));
	}
}

/*
 * Defines the byte formats exchanged in a PVP match. In-game info packets are one header byte from
 * the constants below, followed by an optional body. The nested StageInfo, InitInfo and InitExtra
 * classes each build their bytes with GetPacket and parse them back in a byte-array constructor.
 * Integers use BitConverter, so both sides must share byte order, and strings are ASCII. A
 * constructor that rejects its input logs an error and leaves the fields at their defaults.
 */
using UnityEngine;

public class PVPPacket
{

	public const byte PACKET_HEADER_GAMEINFO_POINT = (byte)'P';
	public const byte PACKET_HEADER_GAMEINFO_DIE= (byte)'D';
	public const byte PACKET_HEADER_GAMEINFO_CLEAR= (byte)'C';
	public const byte PACKET_HEADER_GAMEINFO_TIMEOUT = (byte)'T';
	public const byte PACKET_HEADER_GAMEINFO_REMATCH = (byte)'M';
	public const byte PACKET_HEADER_GAMEINFO_INITEXTRA = (byte)'E';

	public const int PACKET_HAEDER_SIZE = 1; 

	public static byte GetPacketGameInfoHeader(byte[] dataWithHeader)
	{
		return dataWithHeader[0];
	}

	/// <summary>
	/// Expects at least the header byte: the body is everything after index 0, so a 1-byte packet
	/// gives an empty body.
	/// </summary>
	public static byte[] GetPacketGameInfoBody(byte[] dataWithHeader)
	{
		byte[] body = new byte[dataWithHeader.Length-1];
		System.Array.Copy( dataWithHeader, 1, body, 0, body.Length );
		return body;	
	}

	public static byte[] MakePacketGameInfoWithHeader(byte header)
	{
		return new byte[] {header};
	}

	/// <summary>
	/// Example: PACKET_HEADER_GAMEINFO_POINT with a 4-byte score body gives a 5-byte packet, the
	/// header at index 0.
	/// </summary>
	public static byte[] MakePacketGameInfoWithHeader(byte header, byte[] body)
	{
		byte[] packet = new byte[body.Length + 1];
		packet[0]=header;
		System.Array.Copy( body, 0, packet, 1, body.Length );
		return packet;
	}


	public class StageInfo
	{
		public int ID;
		public string CONTENT;

		public StageInfo(int id, string content)
		{
			this.ID = id;
			this.CONTENT = content;
		}

		public StageInfo( byte[] packet )
		{
			// Layout: 4-byte ID, 4-byte content length, then the content. Input under 8 bytes
			// cannot hold the two fixed fields, so the object keeps ID 0 and CONTENT null.
			if( packet == null || packet.Length < (4+4) ) {
				RaldaNo.Util.Log.d("ERROR to Parse StageInfo Packet", false);
				return;
			}

			int cursur = 0;
			
			byte[] _ID = new byte[4];
			System.Array.Copy(packet, cursur, _ID, 0, _ID.Length);
			cursur += _ID.Length;

			byte[] _CONTENT_SIZE = new byte[4];
			System.Array.Copy(packet, cursur, _CONTENT_SIZE, 0, _CONTENT_SIZE.Length);
			cursur += _CONTENT_SIZE.Length;

			int csize = System.BitConverter.ToInt32(_CONTENT_SIZE, 0);
		
			// The declared length must fit in the bytes that remain, and bytes after the content
			// are ignored; a 12-byte packet allows a content length up to 4.
			if( csize < 0 || csize > packet.Length - cursur ) {
				RaldaNo.Util.Log.d("ERROR to Parse StageInfo Packet CHECKSUM", false);
				return;
			}
			
			byte[] _CONTENT = new byte[csize];
			System.Array.Copy(packet, cursur, _CONTENT, 0, _CONTENT.Length);	
	        cursur += _CONTENT.Length;

			ID = System.BitConverter.ToInt32(_ID, 0);
			// ASCII decoding turns any byte above 127 into '?', so map text must be plain ASCII to
			// arrive unchanged.
			CONTENT = System.Text.Encoding.ASCII.GetString(_CONTENT);
		}

		public byte[] GetPacket()
		{
			// A StageInfo with no content yields null instead of a packet.
			if( CONTENT == null ) {
				RaldaNo.Util.Log.d("ERROR to Make StageInfo Packet", false);
				return null;
			}

			int psize = 0;
			byte[]	_CONTENT = System.Text.Encoding.ASCII.GetBytes(CONTENT);
			psize += _CONTENT.Length;

			// The length is taken from the encoded bytes, matching what the parser reads. Example:
			// ID 7 with content "ab" gives 4 + 4 + 2 = 10 bytes.
			byte[]	_CONTENT_SIZE = System.BitConverter.GetBytes(_CONTENT.Length);
			psize += _CONTENT_SIZE.Length;

			byte[] _ID = System.BitConverter.GetBytes(ID);
			psize += _ID.Length;

			byte[] packet = new byte[psize];

			int cursur = 0;
			System.Array.Copy(_ID, 0, packet, cursur, _ID.Length);	
			cursur += _ID.Length;

			System.Array.Copy(_CONTENT_SIZE, 0, packet, cursur, _CONTENT_SIZE.Length);	
			cursur += _CONTENT_SIZE.Length;

			System.Array.Copy(_CONTENT, 0, packet, cursur, _CONTENT.Length);	
			cursur += _CONTENT.Length;

			return packet;
		}
	}

	public class InitInfo
	{
		public string COUNTRY_CODE;
		public string AVATAR_URL;
		public StageInfo STAGE;

		public InitInfo(string countryCode, string avartarUrl, StageInfo stage)
		{
			this.COUNTRY_CODE = countryCode;
			this.AVATAR_URL = avartarUrl;
			this.STAGE = stage;
		}

		public InitInfo( byte[] packet )
		{
			// Layout: 2-byte country code, 4-byte URL length, the URL, then a StageInfo packet
			// filling the rest. The minimum of 6 covers only the two fixed fields.
			if( packet == null || packet.Length < (2+4) ) {
				RaldaNo.Util.Log.d("ERROR to Parse InitInfo Packet", false);
				return;
			}

			int cursur = 0;
				
			// country code convert char to bytes
			byte[] _COUNTRY_CODE = new byte[2];
			System.Array.Copy(packet, cursur, _COUNTRY_CODE, 0, _COUNTRY_CODE.Length);
			cursur += _COUNTRY_CODE.Length;

			byte[] _AVATAR_URL_SIZE = new byte[4];
			System.Array.Copy(packet, cursur, _AVATAR_URL_SIZE, 0, _AVATAR_URL_SIZE.Length);
			cursur += _AVATAR_URL_SIZE.Length;

			int url_len = System.BitConverter.ToInt32(_AVATAR_URL_SIZE, 0);

			// The >= check requires at least one byte after the URL for the stage: with 30 bytes
			// left, a URL length of 30 is rejected.
			if( url_len < 0 || url_len >= packet.Length - cursur ) {
				RaldaNo.Util.Log.d("ERROR to Parse InitInfo Packet CHECKSUM", false);
				return;
			}

			byte[] _AVATAR_URL = new byte[url_len];
			System.Array.Copy(packet, cursur, _AVATAR_URL, 0, _AVATAR_URL.Length);	
	        cursur += _AVATAR_URL.Length;

			// All remaining bytes go to StageInfo, which does its own length check.
			byte[] _STAGE = new byte[packet.Length - cursur];
			System.Array.Copy(packet, cursur, _STAGE, 0, _STAGE.Length);	
	        cursur += _STAGE.Length;

			COUNTRY_CODE = System.Text.Encoding.ASCII.GetString(_COUNTRY_CODE);
			AVATAR_URL = System.Text.Encoding.ASCII.GetString(_AVATAR_URL);
			STAGE = new StageInfo(_STAGE);
		}

		public byte[] GetPacket()
		{
			int psize = 0; 
	
			// STAGE must be set and have content, since its packet length is used directly.
			byte[] _STAGE = STAGE.GetPacket();
			psize += _STAGE.Length;

			byte[] _AVATAR_URL = System.Text.Encoding.ASCII.GetBytes(AVATAR_URL);
			psize += _AVATAR_URL.Length;

			byte[] _AVATAR_URL_SIZE = System.BitConverter.GetBytes(_AVATAR_URL.Length);
			psize += _AVATAR_URL_SIZE.Length;

			// The parser reads exactly 2 bytes here, so COUNTRY_CODE must encode to two bytes for
			// the later fields to line up.
			byte[] _COUNTRY_CODE = System.Text.Encoding.ASCII.GetBytes(COUNTRY_CODE);
			psize += _COUNTRY_CODE.Length;
			
			byte[] packet = new byte[psize];

			int cursur = 0;
			System.Array.Copy(_COUNTRY_CODE, 0, packet, cursur, _COUNTRY_CODE.Length);	
			cursur += _COUNTRY_CODE.Length;

			System.Array.Copy(_AVATAR_URL_SIZE, 0, packet, cursur, _AVATAR_URL_SIZE.Length);	
			cursur += _AVATAR_URL_SIZE.Length;

			System.Array.Copy(_AVATAR_URL, 0, packet, cursur, _AVATAR_URL.Length);	
			cursur += _AVATAR_URL.Length;

			System.Array.Copy(_STAGE, 0, packet, cursur, _STAGE.Length);	
			cursur += _STAGE.Length;

			return packet;
		}
	}


	public static StageInfo GetPacketGameInfoRematch(byte[] body)
	{
		return new StageInfo(body);
	}

	public static byte[] MakePacketGameInfoRematchWithHeader(StageInfo stageInfo)
	{
		return  PVPPacket.MakePacketGameInfoWithHeader(PVPPacket.PACKET_HEADER_GAMEINFO_REMATCH, stageInfo.GetPacket());
	}

	public class InitExtra
	{
		public int BALL_ID;

		public InitExtra( int ballId )
		{
			this.BALL_ID = ballId;
		}

		public InitExtra( byte[] packet )
		{
			// The body is the ball id as 4 bytes; shorter input leaves BALL_ID at 0.
			if( packet == null || packet.Length < 4 ) {
				RaldaNo.Util.Log.d("ERROR to Parse InitExtra Packet", false);
				return;
			}

			int cursur = 0;

			//	ball id
			byte[] _BALL_ID = new byte[4];
			System.Array.Copy(packet, cursur, _BALL_ID, 0, _BALL_ID.Length);	
			cursur += _BALL_ID.Length;

			BALL_ID = System.BitConverter.ToInt32(_BALL_ID, 0);
		}		


		public byte[] GetPacket()
		{
			int psize = 0;

			byte[] _BALL_ID = System.BitConverter.GetBytes(BALL_ID);
			psize += _BALL_ID.Length;

			byte[] packet = new byte[psize];

			int cursur = 0;

			System.Array.Copy(_BALL_ID, 0, packet, cursur, _BALL_ID.Length);	
			cursur += _BALL_ID.Length;

			return packet;
		}
	}
}

/*
 * Callbacks a player-versus-player game implements: host election by comparing points, init byte
 * exchange, and lifecycle events.
 */
using UnityEngine;

namespace RaldaNo.MPGame {
	public interface IPVPGame {
		bool IsHost (float myPoint, float opponentPoint);
		float MyHostPoint ();
		byte[] OnSendInit ();
		void OnInitReceived (bool isHost, byte[] data);
		void OnReportedOpponentInGameInfo (byte[] data);

		void OnGameGetStarted ();
		void OnOpponentLeftGame ();
		void OnCleanUp ();
	}
	
}

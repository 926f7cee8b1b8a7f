/*
 * Declares a multiplayer session backend over Google Play Games participants: quick matching, byte
 * broadcasting to all players and player lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;

namespace RaldaNo.MPGame {
	public interface IOpponentProxy {

		void CreateQuickGame (
			uint min, 
			uint max, 
			uint variant, 
			MultiPlayerGame listener);

		void CleanUp ();
		void SendMessageAll (bool isReliable, byte[] data);
		List<	Participant> GetAllGamers ();
		Participant GetSelf ();
		/// <summary>
		/// Looks up one participant by its id string.
		/// </summary>
		Participant GetGamer (string participant_id);
	}
	
}

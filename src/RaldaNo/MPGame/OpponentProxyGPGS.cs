/*
 * Implements IOpponentProxy with the Google Play Games real-time multiplayer API, forwarding each
 * call one-to-one to PlayGamesPlatform.Instance.RealTime. The MultiPlayerGame passed to
 * CreateQuickGame becomes the library's listener, so room and message callbacks go straight to it.
 * CleanUp leaves the room, which the library then reports through OnLeftRoom.
 */
using GooglePlayGames;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;
namespace RaldaNo.MPGame
{
    public class OpponentProxyGPGS : IOpponentProxy
    {
        public OpponentProxyGPGS()
        {

        }

        public void CreateQuickGame(uint min, uint max, uint variant, MultiPlayerGame listener)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.RealTime.CreateQuickGame(min, max, variant, listener);
        }

        public void CleanUp()
        {
            GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        }

        public void SendMessageAll(bool isReliable, byte[] data)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll(isReliable, data);
        }

        public List<Participant> GetAllGamers()
        {
            // Returns connected participants only, which is the list MultiPlayerGame polls to see
            // both players present.
            return GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
        }

        public Participant GetSelf()
        {
            return GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetSelf();
        }

        public Participant GetGamer(string participant_id)
        {
            return GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetParticipant(participant_id);
        }
    }
}

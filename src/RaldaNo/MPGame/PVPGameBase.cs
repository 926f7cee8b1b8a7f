/*
 * Default IPVPGame implementation whose virtual methods log each callback and send an empty init
 * body. Host choice compares the random points both sides draw. Outgoing in-game data goes through
 * MultiPlayerGame.ReportMyInGameInfo, and leaving a game goes through MultiPlayerGame.CleanUp.
 * ExamplePVPGame shows an init exchange in which a stage id is sent and the non-host adopts the
 * value it receives.
 */
using System;
using UnityEngine;

namespace RaldaNo.MPGame
{
    public class PVPGameBase : IPVPGame
    {
        public PVPGameBase()
        {
        }

        public virtual bool IsHost(float myPoint, float opponentPoint)
        {
            Util.Log.d(string.Format("PVPGameBase::IsHost myPoint:{0} opponentPoint:{1}",myPoint,opponentPoint));
            // The comparison is strict, so with points 0.7 and 0.3 exactly one side hosts, and
            // equal points make neither side the host.
            return (myPoint > opponentPoint);
        }

        public virtual float MyHostPoint()
        {
            Util.Log.d(string.Format("PVPGameBase::MyHostPoint"));
            // Returns a value in 0..1, so it never collides with the -1 that MultiPlayerGame uses
            // for an unknown point.
            return UnityEngine.Random.value;
        }

        public virtual byte[] OnSendInit()
        {
            Util.Log.d(string.Format("PVPGameBase::OnSendInit"));
            // An empty body is valid, and the init packet is then just the 5-byte header.
            return new byte[0];
        }

        public virtual void OnInitReceived(bool isHost, byte[] data)
        {
            Util.Log.d(string.Format("PVPGameBase::OnInitReceived isHost:{0}, data:{1}", isHost, data));
        }

        public virtual void ReportMyInGameInfo(byte[] info,bool reliable = false)
        {
            Util.Log.d(string.Format("PVPGameBase::ReportMyInGameInfo info:{0}", info));

            MultiPlayerGame.ReportMyInGameInfo(info,reliable);
        }

        public virtual void OnReportedOpponentInGameInfo(byte[] info)
        {
            Util.Log.d(string.Format("PVPGameBase::OnReportedOpponentInGameInfo info:{0}", info));
        }

        public virtual void LeftGame(Action callback)
        {
            Util.Log.d(string.Format("PVPGameBase::QuitGame"));

            MultiPlayerGame.CleanUp(callback);
        }

        public virtual void OnGameGetStarted()
        {
            Util.Log.d(string.Format("PVPGameBase::OnGameGetStarted"));
        }

        public virtual void OnOpponentLeftGame()
        {
            Util.Log.d(string.Format("PVPGameBase::OnOpponentLeftGame"));
        }

        public virtual void OnCleanUp()
        {
            Util.Log.d(string.Format("PVPGameBase::OnCleanUp"));
        }
    }

    public class ExamplePVPGame : PVPGameBase
    {
        int stageId = -1;
        public ExamplePVPGame()
        {
        }

        public override byte[] OnSendInit()
        {
            Util.Log.d(string.Format("ExampleGame::OnSendInit"));
            this.stageId = 1;
            // Four bytes in BitConverter's machine byte order, which OnInitReceived reads back the
            // same way.
            return BitConverter.GetBytes(this.stageId);
        }

        public override void OnInitReceived(bool isHost, byte[] data)
        {
            Util.Log.d(string.Format("ExampleGame::OnInitReceived isHost:{0}, data:{1}", isHost, data));
            // Only the non-host adopts the received stage and the host keeps its own. Bodies
            // shorter than an int are ignored.
            if (!isHost && data != null && data.Length >= sizeof(int))
            {
                this.stageId = BitConverter.ToInt32(data, 0);
            }
        }

    }

}

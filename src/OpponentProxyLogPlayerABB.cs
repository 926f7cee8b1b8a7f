/*
 * Plays back a recorded PVP match log as a fake opponent. On init it loads the map for the log's
 * map id, takes the map's brick count as the winning score and starts the replay. _playPVE sends
 * the log's own-player scores to the local game with their recorded timing as header-80 packets,
 * and ends with header 67 or 68 once the log's outcome is reached. Packets from the local game go
 * to TryRematch, which replays, leaves, or asks the log loader for a fresh log after a random
 * delay. playerMatchReady and engineMatchReady must both be set for Play to start a match, and
 * Play clears both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RaldaNo.MPGame;
using RaldaNo.Auth;
using BezierSolution;
using Spine;
using Spine.Unity;
using Event = Spine.Event;

using RaldaNo.Util;

public class OpponentProxyLogPlayerABB : OpponentProxyFakeBase
{
    /// <summary>
    /// Set only in OnSendFakeInitHostPoint; when true, SendGameInfoRematch recomputes maxpoint for
    /// the new map.
    /// </summary>
    private bool bHost;
    /// <summary>
    /// Brick count of the current map; with an allclear log, replay ends with header 67 once a
    /// record's mypt reaches it.
    /// </summary>
    private int maxpoint;
    private int opPoint;
    /// <summary>
    /// Incremented by every Play that starts a match and compared with rematch_max in TryRematch.
    /// </summary>
    private int match_count;
    /// <summary>
    /// Set at init and when the local game sends header 77.
    /// </summary>
    private bool playerMatchReady;
    /// <summary>
    /// Set at init and when a rematch log has loaded; Play needs this and playerMatchReady both
    /// true.
    /// </summary>
    private bool engineMatchReady;
    /// <summary>
    /// Keeps a second rematch request from being scheduled while one is pending; cleared after a
    /// successful rematch load.
    /// </summary>
    private bool bSendRematch;
    /// <summary>
    /// Handle of the running replay, so a new replay stops the old one first.
    /// </summary>
    private Coroutine playRoutine;
    public SchemaLambdaLogTable log;

    public OpponentProxyLogPlayerABB()
    {
    }

    protected override bool OnRoomConnected()
    {
        return true;
    }

    /// <summary>
    /// Records that this side is host, which makes later rematches recompute maxpoint.
    /// </summary>
    protected override float OnSendFakeInitHostPoint()
    {
        bHost = true;

        return 1f;
    }

    /// <summary>
    /// Parses the map text and counts its bricks; for a map with 120 bricks, an allclear replay
    /// ends when a record has mypt of 120 or more.
    /// </summary>
    private void SetMaxPoint(string content)
    {
        maxpoint = MapLoader.GetBrickCount(
            MapLoader.LoadFromContent(content));
        opPoint = 0;
    }

    /// <summary>
    /// Needs log to be set already, which RoomConnect does. Setting both ready flags lets Play
    /// start the replay at once, and the player list is reset and refetched for the next opponent.
    /// </summary>
    protected override byte[] OnSendFakeInitBody()
    {
        int mapid = log.mapid;
        string content = MapLoader.LoadContent(mapid);

        PVPPacket.InitInfo body = new PVPPacket.InitInfo(
            _opponent_countryCode,
            _opponent.Player.AvatarURL,
            new PVPPacket.StageInfo(mapid, content));

        SetMaxPoint(content);
        playerMatchReady = true;
        engineMatchReady = true;
        Play();

        GameDirector.Instance.pvpplayerlistloader.Clean();
        GameDirector.Instance.pvpplayerlistloader.Load();

        return body.GetPacket();
    }

    protected override void OnReceivedMessageFromMe(byte[] dataWithHeader)
    {
        // Only game-info packets are handled; the one-byte outer header is stripped.
        if (!MultiPlayerGame.IsPacketGameInfo(dataWithHeader)) return;
        byte[] packet = MultiPlayerGame.PacketWithoutHeader(dataWithHeader, 1);
        // Random value from 0 to 3 stored for the base class.
        TimeForDelayOnReceivedMessageFromMe = UnityEngine.Random.value * 3.0f;

        byte header = PVPPacket.GetPacketGameInfoHeader(packet);
        byte[] body = PVPPacket.GetPacketGameInfoBody(packet);

        switch (header)
        {
            // Header 69 is answered with the extra init data carrying the log's ball id.
            case 69:
                {
                    SendGameInfoInitExtra();
                    break;
                }
            // Header 80 is accepted but triggers nothing.
            case 80:
                {
                    break;
                }
            // Headers 67 and 68 both lead to the rematch decision.
            case 67:
                {
                    TryRematch();
                    break;
                }
            case 68:
                {
                    TryRematch();
                    break;
                }
            // Header 84 is echoed back before the rematch decision.
            case 84:
                {
                    SendGameInfoTimeout();
                    TryRematch();
                    break;
                }
            // Marks the local player ready, so the next match starts once the engine side is ready
            // too.
            case 77:
                {
                    playerMatchReady = true;
                    TryRematch();
                    break;
                }
        }
    }

    /// <summary>
    /// With no network the opponent leaves at once. If a rematch log is already loaded, Play runs,
    /// and it starts only when the player is also ready. Otherwise a random draw decides: with
    /// rematch_prob 0.3 a draw of 0.5 leaves the game, as does match_count above rematch_max. Any
    /// other outcome schedules a single delayed rematch request.
    /// </summary>
    private void TryRematch()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameDirector.Instance.pvpgame.OnOpponentLeftGame();
            return;
        }

        if (engineMatchReady)
        {
            Debug.Log("rematch: engineMatchReady waiting");

            Play();
        }
        else if (MapLoader.config.pvp.rematch_max < match_count || MapLoader.config.pvp.rematch_prob < UnityEngine.Random.value)
        {
            Debug.Log("rematch: engine decide no rematch");
            bBreakCoroutine = true;
            GameDirector.Instance.pvpgame.OnOpponentLeftGame();
        }
        else
        {
            Debug.Log("rematch: engine decide rematch");

            if (bSendRematch) return;
            bSendRematch = true;

            //send rematch on delay message
            GameDirector.Instance.StartCoroutine(_SendGameInfoRematch());
        }
    }

    /// <summary>
    /// Waits 0 to 7 seconds of real time, unaffected by time scale, before loading the rematch log.
    /// </summary>
    IEnumerator _SendGameInfoRematch()
    {
        yield return new WaitForSecondsRealtime(UnityEngine.Random.value * 7f);
        SendGameInfoRematch();

    }

    /// <summary>
    /// bBreakCoroutine makes the replay and RoomConnect stop at their next check.
    /// </summary>
    public override void CleanUp()
    {
        Log.d("OpponentProxyLogPlayerABB CleanUp");
        base.CleanUp();
        bBreakCoroutine = true;

        MultiPlayerGame.Cleaning();
    }

    /// <summary>
    /// Clearing both flags means repeated calls start no second replay until both are set again.
    /// The replay reads the log field, not the loader's result; if the loader is still busy, the
    /// replay starts when it completes.
    /// </summary>
    private void Play()
    {
        if (!playerMatchReady) return;
        if (!engineMatchReady) return;
        playerMatchReady = false;
        engineMatchReady = false;
        match_count++;
        bBreakCoroutine = false;

        //play _playPVE
        if (GameDirector.Instance.pvplogloader.isLoaded)
        {
            if (playRoutine != null) GameDirector.Instance.StopCoroutine(playRoutine);
            playRoutine = GameDirector.Instance.StartCoroutine(_playPVE());
        }
        else
        {
            // The handler removes itself after starting the replay, so it runs once; Clean on the
            // loader also drops it.
            GameDirector.Instance.pvplogloader.LoadCompleted += GameDirector_Instance_pvplogplayer_LoadCompleted;
        }
    }

    private void GameDirector_Instance_pvplogplayer_LoadCompleted(object sender, EventArgs e)
    {
        if (playRoutine != null) GameDirector.Instance.StopCoroutine(playRoutine);
        playRoutine = GameDirector.Instance.StartCoroutine(_playPVE());
        GameDirector.Instance.pvplogloader.LoadCompleted -= GameDirector_Instance_pvplogplayer_LoadCompleted;
    }

    /// <summary>
    /// Only records with fromop false are replayed, each after the gap since the previous own
    /// record. For own records at ts 0 and 2300 with an opponent record at 1500 between them, it
    /// waits 0 s, sends, then waits 2.3 s. lastMyIndex is the index of the final own record, used
    /// to end a lost "die" log there.
    /// </summary>
    private IEnumerator _playPVE()
    {
        if (bBreakCoroutine) yield break;

        if (log != null)
        {
            int ts = 0;
            /* Find Last Index of My BrickHit */
            int lastMyIndex = 0;
            for(int i=0;i<log.logs.Count;i++)
            {
                var _rec = log.logs[i];
                if (!_rec.fromop)
                    lastMyIndex = i;
            }

            for (int i=0;i<log.logs.Count;i++)
            {
                if (bBreakCoroutine) yield break;
                var record = log.logs[i];

                if (!record.fromop)
                { // only accept my player logs
                    // ts holds the previous own record's time, so opponent records add no delay.
                    yield return new WaitForSecondsRealtime(
                        (record.ts - ts) / 1000f);

                    // The score is sent as a header-80 packet, encoded in the platform's byte
                    // order.
                    SendGameInfoToMe(
                        PVPPacket.MakePacketGameInfoWithHeader(
                            80,
                            BitConverter.GetBytes(record.mypt)));

                    ts = record.ts;

                    // Connectivity is checked after each sent score; losing it ends the match as
                    // opponent left.
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        GameDirector.Instance.pvpgame.OnOpponentLeftGame();
                        yield break;
                    }

                    // A won or drawn allclear log ends with header 67 at the first own record
                    // reaching maxpoint.
                    if ((log.game.result >= 0) && (log.game.reason == "allclear"))
                    {
                        //check winpoint
                        if (record.mypt >= maxpoint)
                        {
                            SendGameInfoToMe(
                                PVPPacket.MakePacketGameInfoWithHeader(
                                    67));
                            yield break;
                        }
                    }
                    else if((log.game.result <= 0) && (log.game.reason == "die") && (i >= lastMyIndex))
                    {
                        //Player is Dead
                        SendGameInfoToMe(
                                PVPPacket.MakePacketGameInfoWithHeader(
                                    68));
                        yield break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// If the loader is neither loaded nor loading, DoWhenLoaded does not run this callback. On
    /// failure the opponent leaves. On success the log is taken before Clean, because Clean sets
    /// the loader's log to null. Only the host recomputes maxpoint; otherwise the previous value
    /// stays. The loader is then reloaded to prefetch the next log, and Play starts only if the
    /// player already sent header 77.
    /// </summary>
    private void SendGameInfoRematch()
    {
        GameDirector.Instance.
            pvplogloader.DoWhenLoaded((sender, e) =>
            {
                if (!e.isSuccess)
                {
                    bBreakCoroutine = true;
                    GameDirector.Instance.pvpgame.OnOpponentLeftGame();
                }
                else
                {
                    engineMatchReady = true;

                    log = GameDirector.Instance
                        .pvplogloader.GetLogs();

                    int mapid = log.mapid;
                    string content = MapLoader.LoadContent(mapid);

                    PVPPacket.StageInfo info = new PVPPacket.StageInfo(mapid, content);

                    if (bHost)
                    {
                        //Set max point on rematch initial.
                        SetMaxPoint(info.CONTENT);
                    }

                    //send back require
                    SendGameInfoToMe(
                        PVPPacket.MakePacketGameInfoRematchWithHeader(info));

                    GameDirector.Instance.pvplogloader.Clean();
                    GameDirector.Instance.pvplogloader.Load();

                    Play();

                    bSendRematch = false;
                }
            });
    }

    private void SendGameInfoTimeout()
    {
        SendGameInfoToMe(PVPPacket.MakePacketGameInfoWithHeader(
            84));
    }

    private void SendGameInfoInitExtra()
    {
        // Requires log to be non-null.
        SendGameInfoToMe(PVPPacket.MakePacketGameInfoWithHeader(
            69,
            new PVPPacket.InitExtra(log.ballid).GetPacket()));
    }

    /// <summary>
    /// Runs after the configured delay and stops if CleanUp has run. The opponent is chosen from
    /// the prefetched player list, or the fixed guest entry if the list is empty. The log comes
    /// from whatever the loader already holds, so it may be null if that fetch has not finished.
    /// The loader is then cleaned and reloaded for the next match.
    /// </summary>
    protected override IEnumerator RoomConnect()
    {
        // delay few seconds for smooth ux
        yield return new WaitForSeconds(
            TimeForDelayOnRoomConnected);

        if (bBreakCoroutine) yield break;

        ClearPlayers();

        SetMe(Auth.GetUserDisplayName(),
            Auth.GetUserImageUrl(),
            GameDirector.Instance.asset.countryCode,
            GameDirector.Instance.asset.UserId);

        // set Opponent
        var list = GameDirector.Instance.pvpplayerlistloader.Get();

        if (list.Count <= 0)
        {
            SetOpponent("GuestRival",
                "http://avatars.example/guest-rival.png",
                "br",
                "abcdef");
        }
        else
        {
            // Random.value can be 1, so the 0.999 factor keeps the index in range: for 20 players
            // the maximum is 19.98, which truncates to 19.
            int rn = (int)(UnityEngine.Random.value * 0.999f * list.Count);
            var item = list[rn];
            SetOpponent(item.name, item.avatarURL, item.countryCode, item.user_id);
        }

        var isRoomConnected = OnRoomConnected();
        GetListener().OnRoomConnected(isRoomConnected);

        log = GameDirector.Instance.pvplogloader.GetLogs();
        // Yielding a plain object waits one frame.
        yield return log;

        GameDirector.Instance.pvplogloader.Clean();
        GameDirector.Instance.pvplogloader.Load();

        if (isRoomConnected)
        {
            GameDirector.Instance.StartCoroutine(SendFakeInitInfo());
        }
    }
}

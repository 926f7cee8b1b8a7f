/*
 * Records a live PVP match and uploads it to DynamoDB through the object persistence model. Start
 * creates a fresh log with player data and the start time, and Report appends one timed record per
 * scoring event. End turns the result into 1, 0 or -1, stores the reason name and saves both the
 * log and a profile row. Calls go Start, Report any number of times, then End; Report does nothing
 * before Start or after End. Static YamlDotNet helpers write the JSON payloads the loaders send to
 * Lambda.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.DocumentModel;
using YamlDotNet.Serialization;

[DynamoDBTable("abb_pvp_profile")]
public class SchemaPlayerTable
{
    public string user_id { get; set; }
    public string name { get; set; }
    public string country { get; set; }
    public string avatar { get; set; }
    public string loginat { get; set; }
    public string game { get; set; }
}

[DynamoDBTable("abb_pvp_logs")]
public class SchemaLogTable
{
    public const int SCHEMA_VERSION = 1;

    public int ver { get; set; }
    public int ballid { get; set; }
    public int mapid { get; set; }
    public int createdat { get; set; }
    public string user_id { get; set; }
    public int mylvl { get; set; }
    public int mypvpwins { get; set; }
    public int coin { get; set; }
    public SchemaGame game { get; set; }
    public SchemaPlayer me { get; set; }
    public SchemaPlayer op { get; set; }
    public List<SchemaRecord> logs { get; set; }
    public int seed { get; set; }
}

public class SchemaGame
{
    public int result { get; set; }
    public string reason { get; set; }
    public int winh { get; set; }
    public int loseh { get; set; }
}

public class SchemaPlayer
{
    public string name { get; set; }
    public string country { get; set; }
    public string avatar { get; set; }
}

public class SchemaRecord
{
    public int ts { get; set; }
    public bool fromop { get; set; }
    public int mypt { get; set; }
    public int oppt { get; set; }
    public bool useskill { get; set; }
    public int skillcnt { get; set; }
}

public class PVPLogger : DBBase
{
    public enum GameResult { win, draw, lose }

    public enum GameReason { timeout, left, allclear, die }

    public SchemaLogTable log;
    long startTimeStamp;

    bool isStart;
    int accSkillCount;

    static AmazonDynamoDBCallback sc;
    static AmazonDynamoDBCallback sd;

    public PVPLogger(GameObject obj) {
        Init(obj);
    }

    /// <summary>
    /// Convert.ToInt32 throws OverflowException if coin is outside the int range. The log is always
    /// newly built here, so no earlier records survive.
    /// </summary>
    public void Start(int ballid, int mapid, string user_id, int level, int pvpwins, long coin, int session_win, int session_lose, SchemaPlayer me, SchemaPlayer op)
    {
        log = new SchemaLogTable();
        log.ver = SchemaLogTable.SCHEMA_VERSION;
        log.mapid = mapid;
        log.ballid = ballid;
        log.user_id = user_id;
        log.mylvl = level;
        log.mypvpwins = pvpwins;
        log.coin = Convert.ToInt32(coin);
        log.me = me;
        log.op = op;
        log.game = new SchemaGame();
        log.game.loseh = session_lose;
        log.game.winh = session_win;
        startTimeStamp = GetNowEpochMilliseconds();
        log.createdat = GetNowEpochSeconds();

        if (log.logs is null)
        {
            log.logs = new List<SchemaRecord>();
        }
        log.logs.Clear();

        accSkillCount = 0;

        isStart = true;
    }

    /// <summary>
    /// useskill can be true only from the second skill onward: the first skill report gives
    /// skillcnt 1 and useskill false, the second gives 2 and true. skillcnt counts every skill
    /// since Start.
    /// </summary>
    public void Report(bool FromOp, int myPoint, int opPoint, bool isSkill)
    {
        if (!isStart) return;

        if (isSkill) accSkillCount++;

        // Milliseconds since Start, cast to int, which holds about 24 days.
        int timeDelta = (int)(GetNowEpochMilliseconds() - startTimeStamp);
        SchemaRecord record = new SchemaRecord();
        record.ts = timeDelta;
        record.fromop = FromOp;
        record.mypt = myPoint;
        record.oppt = opPoint;
        if (accSkillCount > 1)
        {
            record.useskill = isSkill;
        }
        else
        {
            record.useskill = false;
        }
        record.skillcnt = accSkillCount;

        log.logs.Add(record);
    }

    /// <summary>
    /// Must follow Start, since it reads log and log.me. Both saves run asynchronously and only log
    /// their outcome.
    /// </summary>
    public void End(GameResult result, GameReason reason)
    {
        startTimeStamp = 0;
        switch (result)
        {
            case GameResult.win:
                log.game.result = 1;
                break;
            case GameResult.draw:
                log.game.result = 0;
                break;
            case GameResult.lose:
                log.game.result = -1;
                break;
        }

        // Stores the enum name, such as "allclear" or "die", which the replay compares as text.
        log.game.reason = reason.ToString();

        Context.SaveAsync(log, (res) =>
        {
            if (res.Exception == null)
            {
                Debug.Log("log upload completed");
            }
            else {
                Debug.Log(res.Exception);
            }
        });

        SchemaPlayerTable playerTable = new SchemaPlayerTable();
        playerTable.avatar = log.me.avatar;
        playerTable.country = log.me.country;
        playerTable.name = log.me.name;
        playerTable.user_id = log.user_id;
        // The "o" format gives an ISO 8601 round-trip UTC timestamp.
        playerTable.loginat = DateTime.UtcNow.ToString("o");
        playerTable.game = "abb";

        Context.SaveAsync(playerTable, (res) =>
        {
            if (res.Exception == null)
            {
                Debug.Log("profile upload completed");
            }
            else {
                Debug.Log(res.Exception);
            }
        });

        isStart = false;
    }

    static long GetNowEpochMilliseconds()
    {
        return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
    }

    static int GetNowEpochSeconds()
    {
        return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    /// <summary>
    /// JsonCompatible makes YamlDotNet emit JSON; null input gives null.
    /// </summary>
    public static string WriteJSON<T>(T obj) where T : class
    {
        if (obj == null) return null;
        var serializer = new YamlDotNet.Serialization.SerializerBuilder()
            .JsonCompatible().Build();
        var json = serializer.Serialize(obj);

        return json;
    }

    /// <summary>
    /// Returns null for null text or when parsing throws; the exception is logged.
    /// </summary>
    public static T ReadYAML<T>(string text) where T : class
    {
        if (text == null) return null;
        T ret = null;
        var reader = new System.IO.StringReader(text);
        var deserializer = new YamlDotNet.Serialization.DeserializerBuilder().Build();
        try
        {
            ret = deserializer.Deserialize<T>(reader);
            reader.Close();
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
        return ret;
    }
}

/*
 * Fetches one recorded play log from an AWS Lambda function for the log-playing opponent. Load
 * sends a JSON payload with mode, a map id from MapLoader.SelectMapId, the app version and a
 * platform name. The response is parsed with Unity's JsonUtility into the Serializable schema
 * classes, and the first item is kept. Completion is reported through LoadCompleted with
 * isSuccess: true when isLoaded is set, false on any failure. Clean resets the state and drops all
 * subscribers, so Clean followed by Load fetches the next log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Amazon;
using Amazon.Lambda;
using UnityEngine;
using YamlDotNet.Serialization;

public class LambdaPayloadPlayLogGet
{
    public string mode { get; set; }
    public int mapid { get; set; }
    public string version { get; set; }
    public string platform { get; set; }
}

/// <summary>
/// Public fields and [Serializable] are what JsonUtility needs to fill these classes.
/// </summary>
[Serializable]
public class SchemaLambdaPlayLogGetResult
{
    public SchemaLambdaLogTable[] Items;
    public int Count;
    public int ScannedCount;
}

[Serializable]
public class SchemaLambdaLogTable
{
    public const int SCHEMA_VERSION = 1;

    public int ver;
    public int ballid;
    public int mapid;
    public int createdat;
    public string user_id;
    public int mylvl;
    public int mypvpwins;
    public int coin;
    public SchemaLambdaGame game;
    public SchemaLambdaPlayer me;
    public SchemaLambdaPlayer op;
    public List<SchemaLambdaRecord> logs;
}

[Serializable]
public class SchemaLambdaGame
{
    public int result;
    public string reason;
    public int winh;
    public int loseh;
}

[Serializable]
public class SchemaLambdaPlayer
{
    public string name;
    public string country;
    public string avatar;
}

[Serializable]
public class SchemaLambdaRecord
{
    /// <summary>
    /// The replay reads this as milliseconds since match start.
    /// </summary>
    public int ts;
    /// <summary>
    /// Only records with this false are replayed.
    /// </summary>
    public bool fromop;
    public int mypt;
    public int oppt;
    public bool useskill;
    public int skillcnt;
}

public class PVPLogLoader : DBBase
{
    public class EventArgs : System.EventArgs
    {
        public bool isSuccess;
        public EventArgs(bool _isSuccess) {
            this.isSuccess = _isSuccess;
        }
    }

    SchemaLambdaLogTable log;

    public delegate void EventHandler(object sender, EventArgs e);
    public event EventHandler LoadCompleted;

    public PVPLogLoader(GameObject obj)
    {
        Init(obj);
        bInit = true;
    }

    public SchemaLambdaLogTable GetLogs()
    {
        return log;
    }

    bool bInit;

    bool _isLoaded;
    /// <summary>
    /// Setting true raises LoadCompleted with success; setting false raises nothing.
    /// </summary>
    public bool isLoaded
    {
        get
        {return _isLoaded;}
        private set
        {
            _isLoaded = value;
            if (value)
                OnLoadCompleted(new EventArgs(
                    value));
        }
    }

    /// <summary>
    /// Set on every failure and cleared only by Clean.
    /// </summary>
    public bool loadFail = false;

    bool _isLoading;
    public bool isLoading
    {
        get
        { return _isLoading; }
        private set
        { _isLoading = value; }
    }

    /// <summary>
    /// Does nothing while a fetch is running or after a success, so another log needs Clean first.
    /// </summary>
    public void Load()
    {
        if (!bInit || isLoading || isLoaded) return;

        isLoaded = false;
        isLoading = true;
        Invoke();
    }

    /// <summary>
    /// Platforms other than the listed ones leave platform null, and a Windows player build also
    /// reports "unity_editor".
    /// </summary>
    private void Invoke()
    {
        LambdaPayloadPlayLogGet payload = new LambdaPayloadPlayLogGet();
        payload.mode = "live";
        payload.mapid = MapLoader.SelectMapId();
        payload.version = UnityEngine.Application.version;
        if (UnityEngine.Application.platform == RuntimePlatform.WindowsEditor
            || UnityEngine.Application.platform == RuntimePlatform.OSXEditor
            || UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer)
        {
            payload.platform = "unity_editor";
        }
        else if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            payload.platform = "android";
        }
        else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
        {
            payload.platform = "ios";
        }
        var json = PVPLogger.WriteJSON<LambdaPayloadPlayLogGet>(payload);

        lambdaClient.InvokeAsync(new Amazon.Lambda.Model.InvokeRequest()
        {
            FunctionName = "ABBPlayLogGet",
            Payload = json
        },
        (responseObject) =>
        {
            // isLoading is cleared before parsing, so after a failure both flags are false and
            // DoWhenLoaded only warns.
            isLoading = false;
            if (responseObject.Exception == null)
            {
                StreamReader reader = new StreamReader(responseObject.Response.Payload);
                string responseText = reader.ReadToEnd();
                StringReader rs = new StringReader(responseText);
                try
                {
                    SchemaLambdaPlayLogGetResult a = JsonUtility.FromJson<SchemaLambdaPlayLogGetResult>(responseText);
                    // Only the first returned item is used; an empty or missing array counts as
                    // failure.
                    if (a.Items != null && a.Items.Length != 0)
                    {
                        log = a.Items[0];
                        isLoaded = true;
                    }
                    else
                    {
                        loadFail = true;
                        OnLoadCompleted(new EventArgs(false));
                    }
                }
                catch (Exception)
                {
                    loadFail = true;
                    OnLoadCompleted(new EventArgs(false));
                }
            }
            else
            {
                Debug.Log(responseObject.Exception);
                loadFail = true;
                OnLoadCompleted(new EventArgs(false));
            }
        }
       );
    }

    /// <summary>
    /// Drops every LoadCompleted subscriber, so callbacks still waiting through DoWhenLoaded never
    /// run.
    /// </summary>
    public void Clean()
    {
        log = null;
        isLoaded = false;
        isLoading = false;
        loadFail = false;
        LoadCompleted = null;
    }

    /// <summary>
    /// A loaded log calls back immediately and synchronously; a running fetch subscribes the
    /// callback. Otherwise the callback is dropped with a warning.
    /// </summary>
    public void DoWhenLoaded(EventHandler callback)
    {
        if (callback is null) return;
        if (isLoaded)
        {
            callback(this, new EventArgs(true));
        }
        else if (isLoading)
        {
            LoadCompleted += callback;
        }
        else
        {
            Debug.LogWarning("Try Load() first.");
        }
    }

    public virtual void OnLoadCompleted(EventArgs e)
    {
        EventHandler handler = LoadCompleted;
        handler?.Invoke(this, e);
    }

}

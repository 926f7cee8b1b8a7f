/*
 * Fetches up to 20 player profiles from an AWS Lambda function, used to pick a fake opponent.
 * Response items use DynamoDB's attribute shape, with each field wrapped in an object holding
 * string member S, and JsonUtility parses them into the Schema classes. Each usable item becomes a
 * PlayerItem that starts lazy avatar and flag loaders; items that throw are logged and skipped.
 * Load, Clean, DoWhenLoaded and LoadCompleted follow the same pattern as the log loader, but with
 * no failure flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.Lambda;
using YamlDotNet.Serialization;
using RaldaNo.Util;

[Serializable]
public class SchemaLambdaListGetResult
{
    public SchemaLambdaListGetResultItems[] Items;
    public int Count;
    public int ScannedCount;
}

[Serializable]
public class SchemaLambdaListGetResultItems
{
    public SchemaLambdaListGetResultItemType avatar;
    public SchemaLambdaListGetResultItemType user_id;
    public SchemaLambdaListGetResultItemType loginat;
    public SchemaLambdaListGetResultItemType game;
    public SchemaLambdaListGetResultItemType name;
    public SchemaLambdaListGetResultItemType country;
}

[Serializable]
public class SchemaLambdaListGetResultItemType
{
    /// <summary>
    /// DynamoDB's string attribute value.
    /// </summary>
    public string S;
}

public class LambdaPayloadProfileListGet
{
    public string mode { get; set; }
    public string game { get; set; }
    public int limit { get; set; }
    public string user_id { get; set; }
    public string version { get; set; }
    public string platform { get; set; }
}

/// <summary>
/// Creates the avatar and flag loaders from the coroutine host when built; the public fields are
/// filled in afterwards.
/// </summary>
public class PlayerItem
{
    public PlayerItem(
        MonoBehaviour coroutinePlayer,
        string avatarURL,
        string countryCode)
    {
        this.avatarLI = new LazyImage(
            coroutinePlayer,
            avatarURL);
        this.flagLF = new LazyFlag(
            coroutinePlayer,
            countryCode);
    }

    LazyImage _avatarLI;
    public LazyImage avatarLI
    {
        get { return _avatarLI; }
        private set { _avatarLI = value; }
    }

    LazyFlag _flagLF;
    public LazyFlag flagLF
    {
        get { return _flagLF; }
        private set { _flagLF = value; }
    }

    public string name;
    public string avatarURL;
    public string countryCode;
    public string user_id;
}

public class PVPPlayerListLoader : DBBase
{
    public class EventArgs : System.EventArgs
    {
        public bool isSuccess;
        public EventArgs(bool _isSuccess)
        {
            this.isSuccess = _isSuccess;
        }
    }

    public delegate void EventHandler(object sender, EventArgs e);
    public event EventHandler LoadCompleted;

    private bool bInit;

    bool _isLoaded;
    public bool isLoaded
    {
        get
        { return _isLoaded; }
        private set
        {
            _isLoaded = value;
            if (value)
                OnLoadCompleted(new EventArgs(
                    value));
        }
    }

    bool _isLoading;
    public bool isLoading
    {
        get
        { return _isLoading; }
        private set
        { _isLoading = value; }
    }

    /// <summary>
    /// Get returns this same instance, and Clean clears it in place, so callers holding it see it
    /// emptied.
    /// </summary>
    List<PlayerItem> list = new List<PlayerItem>();

    public PVPPlayerListLoader(GameObject obj)
    {
        Init(obj);
        bInit = true;
    }

    public List<PlayerItem> Get()
    {
        return list;
    }

    public void Load()
    {
        // Does nothing while fetching or after a success; Clean is needed before refetching.
        if (!bInit || isLoading || isLoaded)
        {
            return;
        }

        isLoaded = false;
        isLoading = true;
        Invoke();
    }

    /// <summary>
    /// Drops all LoadCompleted subscribers, so pending DoWhenLoaded callbacks never run.
    /// </summary>
    public void Clean()
    {
        isLoaded = false;
        isLoading = false;
        list.Clear();

        LoadCompleted = null;
    }

    /// <summary>
    /// Sends the player's own id and a limit of 20. Platforms other than those listed leave
    /// platform null.
    /// </summary>
    private void Invoke()
    {
        LambdaPayloadProfileListGet payload = new LambdaPayloadProfileListGet();
        payload.mode = "live";
        payload.game = "abb";
        payload.user_id = GameDirector.Instance.asset.UserId;
        payload.limit = 20;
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
        var json = PVPLogger.WriteJSON<LambdaPayloadProfileListGet>(payload);

        lambdaClient.InvokeAsync(new Amazon.Lambda.Model.InvokeRequest()
        {
            FunctionName = "ABBProfileListGet",
            Payload = json
        },
        (responseObject) =>
        {
            if (responseObject.Exception == null)
            {
                StreamReader reader = new StreamReader(responseObject.Response.Payload);
                string responseText = reader.ReadToEnd();
                SchemaLambdaListGetResult a = JsonUtility.FromJson<SchemaLambdaListGetResult>(responseText);
                foreach (var it in a.Items)
                {
                    // A missing attribute makes .S throw, which skips only that item.
                    try
                    {
                        PlayerItem pi = new PlayerItem(GameDirector.Instance, it.avatar.S, it.country.S);
                        pi.name = it.name.S;
                        pi.avatarURL = it.avatar.S;
                        pi.countryCode = it.country.S;
                        list.Add(pi);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e);
                    }
                }

                // LoadCompleted fires here while isLoading is still true; it is cleared just
                // after.
                isLoaded = true;
            }
            else
            {
                Debug.Log(responseObject.Exception);
                isLoading = false;
                OnLoadCompleted(new EventArgs(false));
            }

            isLoading = false;
        }
       );
    }

    /// <summary>
    /// A loaded list calls back immediately; a running fetch subscribes the callback. Otherwise,
    /// including after a failure, the callback is dropped with a warning.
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

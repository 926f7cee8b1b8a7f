/*
 * Builds AWS service clients for a Unity game from one Cognito identity-pool credential and
 * defines the data shapes for stored player maps and PvP settings. DBBase resolves region names
 * into endpoints and creates each client the first time it is asked for. All of these clients
 * share the Credentials object. SchemaMap holds a versioned map made of layers. SchemaMapV00 is an
 * unversioned form that a SchemaMap constructor turns into version 0.
 */
using Amazon.Runtime;
using Amazon.S3;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.Lambda;

// 01.DynamoDBのスキーマ：共通設定（継承用）
public class DBBase
{
    /// <summary>
    /// Static, unlike the other client fields, so every DBBase instance and subclass shares one
    /// DynamoDB client. The first instance to read Client fixes the credentials and region that all
    /// of them use.
    /// </summary>
    protected static IAmazonDynamoDB _ddbClient;
    protected AWSCredentials _credentials;
    protected IAmazonS3 _s3Client;
    protected DynamoDBContext _context;
    protected IAmazonLambda _lambdaClient;

    // 利用リージョン設定
    public string IdentityPoolId = "YOUR_IDENTITY_POOL_ID";
    public string CognitoPoolRegion = Amazon.RegionEndpoint.USEast1.SystemName;
    public string DynamoRegion = Amazon.RegionEndpoint.USEast1.SystemName;
    public string S3Region = Amazon.RegionEndpoint.USEast1.SystemName;
    public string LambdaRegion = Amazon.RegionEndpoint.USEast1.SystemName;

    public DBBase() { }

    /// <summary>
    /// Binds the AWS SDK's Unity support to the given GameObject and switches the SDK-wide HTTP
    /// client to UnityWebRequest. The HTTP setting is global, so it affects every client this class
    /// creates.
    /// </summary>
    public void Init(UnityEngine.GameObject obj)
    {
        Amazon.UnityInitializer.AttachToGameObject(obj);
        Amazon.AWSConfigs.HttpClient = Amazon.AWSConfigs.HttpClientOption.UnityWebRequest;
    }

    // AWS設定パラメータ
    protected Amazon.RegionEndpoint _CognitoPoolRegion
    {
        // Parses the region string on each read, for example "us-east-1" becomes
        // RegionEndpoint.USEast1. A region changed after its client has been built has no effect,
        // because that client is cached.
        get { return Amazon.RegionEndpoint.GetBySystemName(CognitoPoolRegion); }
    }
    protected Amazon.RegionEndpoint _DynamoRegion
    {
        get { return Amazon.RegionEndpoint.GetBySystemName(DynamoRegion); }
    }
    protected Amazon.RegionEndpoint _S3Region
    {
        get { return Amazon.RegionEndpoint.GetBySystemName(S3Region); }
    }
    protected Amazon.RegionEndpoint _LambdaRegion
    {
        get { return Amazon.RegionEndpoint.GetBySystemName(LambdaRegion); }
    }

    protected AWSCredentials Credentials
    {
        get
        {
            // Created once and then reused. Changing IdentityPoolId or CognitoPoolRegion after the
            // first read does not change the credentials already held by this instance.
            if (_credentials == null)
            {
                _credentials = new Amazon.CognitoIdentity.CognitoAWSCredentials(
                    IdentityPoolId,
                    _CognitoPoolRegion
                );
            }
            return _credentials;
        }
    }

    protected IAmazonDynamoDB Client
    {
        get
        {
            if (_ddbClient == null)
            {
                // Reading Credentials here may also create the Cognito credentials, so this one
                // property read can build two objects.
                _ddbClient = new Amazon.DynamoDBv2.AmazonDynamoDBClient(
                    Credentials,
                    _DynamoRegion
                );
            }
            return _ddbClient;
        }
    }

    protected IAmazonS3 S3Client
    {
        get
        {
            if (_s3Client == null)
            {
                _s3Client = new Amazon.S3.AmazonS3Client(
                    Credentials,
                    _S3Region
                );
            }
            return _s3Client;
        }
    }

    protected DynamoDBContext Context
    {
        get
        {
            if (_context == null)
            {
                // Wraps Client, so the first read of Context also creates the shared static
                // DynamoDB client if it does not exist yet.
                _context = new DynamoDBContext(Client);
            }
            return _context;
        }
    }

    protected IAmazonLambda lambdaClient
    {
        get
        {
            if (_lambdaClient == null)
            {
                // Uses the same Credentials as the DynamoDB and S3 clients but its own
                // LambdaRegion.
                _lambdaClient = new Amazon.Lambda.AmazonLambdaClient(
                    Credentials,
                    _LambdaRegion
                );
            }
            return _lambdaClient;
        }
    }
}

// 02.DynamoDBのスキーマ：プレイヤーマップ情報
public class SchemaMap
{
    public SchemaMap()
    {
    }

    /// <summary>
    /// Upgrades a version-0 record by setting ver to 0. The same size object and layers array are
    /// assigned rather than duplicated, so later edits through either object show in both.
    /// </summary>
    public SchemaMap(SchemaMapV00 mapv00)
    {
        ver = 0;
        size = mapv00.size;
        layers = mapv00.layers;
    }

    // バージョン
    public int ver { get; set; }

    // マップサイズ
    public SchemaMapSize size { get; set; }
    public class SchemaMapSize
    {
        public SchemaMapSize()
        {
        }
        
        // 横のブロック数（ブロック数）
        public int x { get; set; }

        // 縦のブロック数（ブロック数）
        public int y { get; set; }
    }

    // マップの種類
    public enum SchemaMapBrickKind
    {
        EMPTY = 0,                  // 空
        BRICK = 1,                  // ブロック
        BRICK_LB = 2,               // 左下スロープ
        BRICK_LT = 3,               // 左上スロープ
        BRICK_RB = 4,               // 右下スロープ
        BRICK_RT = 5,               // 右上スロープ
        BRICK_ITEM_BALL = 6,        // アイテム：ボール増殖
        BRICK_ITEM_BOUNCE = 7,      // アイテム：小さいラケットに跳ね返る
        BRICK_ITEM_COIN = 8,        // アイテム：コイン
        BRICK_ITEM_CROSS = 9,       // アイテム：十字状にブロック跳ね返る
        BRICK_ITEM_CROSS_HORIZONTAL = 10,   // アイテム：横線状にブロック跳ね返る
        BRICK_ITEM_CROSS_VERTICAL = 11,     // アイテム：縦線状にブロック跳ね返る
        BRICK_ITEM_DOUBLE = 12,     // アイテム：壊せるブロック２倍
        BRICK_ITEM_HOLE = 13,       // アイテム：穴が空いて壊す
        BRICK_ITEM_RANDOM = 14,     // アイテム：２つのうちランダムに１つ出現
        BRICK_ITEM_BOMB = 15        // アイテム：爆弾
    }

    // 要素
    public SchemaMapLayer[] layers { get; set; }
    /// <summary>
    /// The name field tells which data a layer uses: LAYER_KIND fills map, a dense grid sized
    /// size.x by size.y. LAYER_PROPERTY fills point, a sparse list of positioned entries that each
    /// carry obj and dur.
    /// </summary>
    public class SchemaMapLayer
    {
        public SchemaMapLayer()
        {
        }

        // 種類：2次元で密な配列のデータ
        public const string LAYER_KIND = "kind";

        // 種類：スペース的には少ないが、割と複雑なキーバリューなデータ
        public const string LAYER_PROPERTY = "property";

        // 要素名：マップの種類　LAYER_KIND：通常マップ、LAYER_PROPERTY：座標指定
        public string name { get; set; }

        // マップ：サイズ分の縦横のブロック２次元配列データ
        public int[][] map { get; set; }

        // マップ：各指定
        public SchemaMapLayerPoint[] point { get; set; }
    }

    public class SchemaMapLayerPoint
    {
        public SchemaMapLayerPoint()
        {
        }

        // 要素の内容
        public string obj { get; set; }

        // 耐久力
        public int dur { get; set; }

        // X座標
        public int x { get; set; }

        // Y座標
        public int y { get; set; }
    }
}

// 02.DynamoDBのスキーマ：プレイヤーマップ情報（v0対応）
public class SchemaMapV00
{
    public SchemaMapV00()
    {
    }

    // マップサイズ
    public SchemaMap.SchemaMapSize size { get; set; }

    // 要素
    public SchemaMap.SchemaMapLayer[] layers { get; set; }
}

/// <summary>
/// Settings for PvP matchmaking: a mode, a match probability, a maximum number of rematch attempts,
/// a rematch probability and a waiting time. Nothing in this class checks that the probabilities
/// lie in any range.
/// </summary>
public class SchemaConfigPVP
{
    public SchemaConfigPVP()
    {
    }

    // モード
    public int mode { get; set; }

    // マッチング確率
    public float match_prob { get; set; }

    // マッチング再挑戦回数
    public int rematch_max { get; set; }

    // 再対戦確率
    public float rematch_prob { get; set; }

    // マッチング待ち時間
    public int waiting_time { get; set; }
}

/*
 * Keeps one CharacterManager, set up before the first scene loads, that maps character ids to
 * CharacterInfo records and builds sprite GameObjects for them. The selected id is read from and
 * written to GameDirector.Instance.asset, so the "selected" lookups need that object in place.
 * FillInfo registers a single character, id 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterManager : MonoBehaviour
{
    public bool isInitilized;

    //-- インスタンス生成
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)] // <= SingletonをシーンのAwakeより前に設定する事です
    static void OnRuntimeMethodLoad()
    {
        // A CharacterManager already in the scene is reused without Initilize, so its map stays
        // empty until Initilize is called.
        var instance = FindObjectOfType<CharacterManager>();
        if (instance == null) { 
            instance = new GameObject("CharacterManager").AddComponent<CharacterManager>();
            instance.Initilize();
        }

        DontDestroyOnLoad(instance);

        Instance = instance;
    }
    //--

    private CharacterInfo[] characters;
    private Dictionary<int, CharacterInfo> characters_map = new Dictionary<int, CharacterInfo>();

    //コンストラクタ
    private CharacterManager() {
    }

    public void Initilize() {
        isInitilized = true;
        FillInfo();
    }

    private void FillInfo() {
        // The array has one slot and is indexed by id, so a second character needs a larger array
        // as well as its own id.
        characters = new CharacterInfo[1];

        //Squirrel
        CharacterInfo squ = new CharacterInfo();
        squ.id = 0;
        squ.name = "SQUIRREL";
        squ.relativeRenderRatio = 1.4f;
        squ.bottomDelta = 0.24f;
        squ.leftDelta = -0.3f;
        squ.image = Resources.Load<Sprite>("characters/char_0");

        characters[squ.id] = squ;

        //Add
        characters_map.Add (squ.id, squ);
    }

    //インスタンス
    public static CharacterManager Instance { get; private set; }

    public int selectedCharId {
        get {
            return GameDirector.Instance.asset.selectedCharId;
        }
        // The setter is protected, so outside code changes the choice through the asset's
        // SelectCharId instead.
        protected set {
            GameDirector.Instance.asset.SelectCharId(value);
        }
    }

    //現在選択しているCharInfo
    public CharacterInfo GetSelectCharInfo() {
        return GetCharInfoById(selectedCharId);
    }

    //現在選択しているCharacterのGameObject
    public GameObject GetSelectCharGameObject() {
        return GetCharGameObjectById(selectedCharId);
    }

    //IDによってCharInfoを取得
    public CharacterInfo GetCharInfoById(int id) {
        CharacterInfo info;
        // An unknown id leaves info at null, and that null is returned instead of an exception.
        characters_map.TryGetValue(id, out info);
        return info;
    }

    //IDによってCharacterのGameObjectを取得
    public GameObject GetCharGameObjectById(int id) {
        GameObject charaInfo = null;
        CharacterInfo ci;
        characters_map.TryGetValue(id, out ci);
        if(ci != null) {
            // Each call builds a new GameObject, so every caller gets its own copy to place and
            // destroy.
            charaInfo = CreateCharGameObject(ci);
        }
        return charaInfo;
    }

    //charInfoからCharacterのGameObjectを生成
    private GameObject CreateCharGameObject(CharacterManager.CharacterInfo info) {
        GameObject charaObj = new GameObject();
        charaObj.name = string.Format("CharPref_{0}_{1}", info.name, info.id);
        charaObj.tag = "character";
        SpriteRenderer charRenderer = charaObj.AddComponent<SpriteRenderer>();
        charRenderer.sprite = info.image;
        //Hidden on top of parent when created
        charRenderer.sortingOrder = 0;

        GeneralCharacter general_char = charaObj.AddComponent<GeneralCharacter>();
        return charaObj;
    }

    public void SetCharacterPositionFromBall(GameObject char_obj, Vector2 ball_pos) {
        GeneralCharacter general_char = char_obj.GetComponent<GeneralCharacter>();
        // char_obj must carry GeneralCharacter; objects made by CreateCharGameObject always have
        // one.
        general_char.SetPositionFromBall(ball_pos);
    }

    //キャラクター情報
    public class CharacterInfo
    {
        public const string DEFAULT = "default";
        public int id;
        public string name;
        //縦の長さが何倍かを示します
        //ボールの直径を基準とします。
        public float relativeRenderRatio;

        //爆発点からキャラまでの距離を縦の長さを単位にして測る
        //中心からレンダリングの中心までの距離を縦の長さを単位にして測る
        //爆発の方向は、<leftDelta,bottomDelta>ベクトルの方向に発生する
        public float leftDelta;
        public float bottomDelta;
        public Sprite image;
    }
}

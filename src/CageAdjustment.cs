/*
 * Sizes and places this object's BoxCollider2D as one wall of a cage around GameDirector's
 * playgroundSetting.boundFullArea, choosing the side from the GameObject's name. The layout is
 * worked out in Start and again on every SettingChanged event from GameDirector. The handler is
 * added in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class CageAdjustment : MonoBehaviour
{
    void UpdateSettings()
    {
        if(GameDirector.Instance != null && GameDirector.Instance.playgroundSetting != null) {
            var bound = GameDirector.Instance.playgroundSetting.boundFullArea;
            var offset = (Vector2) bound.center;
            Vector2 size = new Vector2(1,1);

            BoxCollider2D boxcol = this.gameObject.GetComponent<BoxCollider2D>();

            // Walls are one unit thick and sit just outside the bound. Top and bottom reach one
            // unit past each side to close the corners. For example, with the bound x from -3 to
            // 3, Cage_left gets offset x -3.5 and Cage_top width 8. Any other name keeps a 1×1 box
            // at the bound's center.
            switch (this.gameObject.name) {
            case "Cage_left":
                size.y = bound.size.y;
                offset.x = bound.min.x - size.x/2;
                break;
            case "Cage_top":
                size.x = bound.size.x + size.x*2;
                offset.y = bound.max.y + size.y/2;
                break;
            case "Cage_right":
                size.y = bound.size.y;
                offset.x = bound.max.x + size.x/2;
                break;
            case "Cage_bottom":
                size.x = bound.size.x + size.x*2;
                offset.y = bound.min.y - size.y/2;
                break;
            default:
                break;
            }

            boxcol.offset = offset;
            boxcol.size = size;
        }
    }

    private void SettingChangedToCage(object sender, System.EventArgs e)
    {
        UpdateSettings();
    }

    void Awake()
    {
        //イベント登録
        GameDirector.Instance.SettingChanged += new System.EventHandler(SettingChangedToCage);
    }

    void Start()
    {
        UpdateSettings();
    }

    //破棄されるとき
    void OnDestroy()
    {
        //イベント削除// シーン遷移時に実行する（nullだと実行しない
        if (GameDirector.Instance)
            GameDirector.Instance.SettingChanged -= new System.EventHandler(SettingChangedToCage);
    }
}

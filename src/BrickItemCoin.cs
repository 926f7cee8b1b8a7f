/*
 * Coin item: every ball that leaves it deals that ball's damage, and the first such exit pays out
 * coins through GameDirector's asset.
 */
using UnityEngine;

public class BrickItemCoin : GeneralBrick {
    private bool bEarn;
    public int coins = 1;
    public BrickItemCoin()
    {
        canvasName = "CanvasItem";
        duration = 1;
    }

    private void Awake()
    {
        base.Awake();
        tag = "it_coin";
    }

    // Use this for initialization
    void Start()
    {
        ChangeNotation(string.Empty);
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
        
        if (coll.gameObject.tag == "ball")
        {
            BallMovement b = coll.gameObject.GetComponent<BallMovement>();
            Hit(b.damage);
            // bEarn pays the coins only once per item, even though it can be hit repeatedly.
            if (!bEarn)
            {
                bEarn = true;
                GameDirector.Instance.asset.EarnCoinItem(coins);
            }
        }
    }
}

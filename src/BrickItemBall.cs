/*
 * Pickup that adds a ball, shown as "+1". On contact with an object tagged "ball" it takes its
 * whole duration as damage and calls GetBall on the current mode's stage object.
 */
using UnityEngine;

public class BrickItemBall : GeneralBrick {
    private bool bUse;
    public int balls = 1;
    public BrickItemBall()
    {
        canvasName = "CanvasItem";
        duration = 1;
    }

    private void Awake()
    {
        base.Awake();
        tag = "it_ball";
    }

    // Use this for initialization
    void Start()
    {
        ChangeNotation("+1");
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        // Reacts when a collision begins, unlike the items that react when the ball leaves. Any
        // mode other than classic, pvp and stage uses stage99balls.
        if (!bUse)
        {
            if (coll.gameObject.tag == "ball")
            {
                Hit(duration);
                if (GameDirector.Instance.GameMode == "classic")
                {
                    GameDirector.Instance.stage.GetBall();
                }
                else if (GameDirector.Instance.GameMode == "pvp")
                {
                    GameDirector.Instance.stagepvp.GetBall();
                }
                else if (GameDirector.Instance.GameMode == "stage") {
                    GameDirector.Instance.stagestage.GetBall();
                }
                else
                {
                    GameDirector.Instance.stage99balls.GetBall();
                }
            }
        }
    }
}

/*
 * An item brick that takes away any ball that stops touching it. When a ball's collision ends, it
 * resets its label, calls Hit(0), and asks the stage object for GameDirector's current mode to
 * drop this brick at the next stage and remove that ball.
 */
using UnityEngine;

public class BrickItemHole : GeneralBrick
{
    public int balls = 1; //増やすボール数

    public BrickItemHole()
    {
        duration = 1;
        canvasName = "CanvasItem";
    }

    void Awake()
    {
        base.Awake();
        //Tag
        this.tag = "it_hole";
    }

    void Start()
    {
        ChangeNotation("X");
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        // Only objects tagged "ball" that also carry BallMovement are removed; a tagged object
        // without it only gets the label reset.
        if (coll.gameObject.tag == "ball") {
            ChangeNotation("X");
            BallMovement ball = coll.gameObject.GetComponent<BallMovement>();
            if (ball != null) {
                Hit(0);
                if (GameDirector.Instance.GameMode == "classic") {
                    GameDirector.Instance.stage.RemoveBrickAtNextStage(this.id);
                    GameDirector.Instance.stage.RemoveBall(ball.id);
                } else if (GameDirector.Instance.GameMode == "pvp") {
                    GameDirector.Instance.stagepvp.RemoveBrickAtNextStage(this.id);
                    GameDirector.Instance.stagepvp.RemoveBall(ball.id);
                } else if (GameDirector.Instance.GameMode == "stage") {
                    GameDirector.Instance.stagestage.RemoveBrickAtNextStage(this.id);
                    GameDirector.Instance.stagestage.RemoveBall(ball.id);
                } else {
                    // Any mode other than the three named ones ends here, so only the ball is
                    // removed and the brick is not dropped.
                    GameDirector.Instance.stage99balls.RemoveBall(ball.id);
                }
            }
        }
    }
}

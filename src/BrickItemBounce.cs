/*
 * Item that makes a ball bouncy. When an original, still duplicable ball leaves it, the ball is
 * marked no longer original. It gets bounciness 2 if ball skill 6 is installed on the current
 * mode's stage and 1 otherwise, and the item is queued for removal at the next stage.
 */
using UnityEngine;

public class BrickItemBounce : GeneralBrick {
    public BrickItemBounce()
    {

        canvasName = "CanvasItem";
        duration = 1;
    }

    private void Awake()
    {
        base.Awake();
        tag = "it_bounce";
    }

    // Use this for initialization
    void Start()
    {
        ChangeNotation("B");
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "ball")
        {
            ChangeNotation("B");
            BallMovement ball = coll.gameObject.GetComponent<BallMovement>();
            // Requiring isOriginal and clearing it below means each ball is made bouncy at most
            // once. Copies made by the double item are created with isOriginal false and never
            // qualify.
            if (ball != null && ball.isOriginal && ball.isDuplicable)
            {
                Hit(0);

                ball.isOriginal = false;

                int b = 0;
                if (GameDirector.Instance.GameMode == "classic")
                {
                    b = GameDirector.Instance.stage.IsInstalledBallSkill(6) ? 2 : 1;
                }
                else if (GameDirector.Instance.GameMode == "pvp")
                {
                    b = GameDirector.Instance.stagepvp.IsInstalledBallSkill(6) ? 2 : 1;
                }
                else if (GameDirector.Instance.GameMode == "stage")
                {
                    b = GameDirector.Instance.stagestage.IsInstalledBallSkill(6) ? 2 : 1;
                }
                else
                {
                    b = GameDirector.Instance.stage99balls.IsInstalledBallSkill(6) ? 2 : 1;
                }
                ball.SetBouncy(b);

                // Only classic, pvp and stage queue the removal; other modes leave the item in
                // place here.
                if (GameDirector.Instance.GameMode == "classic")
                {
                    GameDirector.Instance.stage.RemoveBrickAtNextStage(id);
                }
                else if (GameDirector.Instance.GameMode == "pvp") {
                    GameDirector.Instance.stagepvp.RemoveBrickAtNextStage(id);
                }
                else if (GameDirector.Instance.GameMode == "stage") {
                    GameDirector.Instance.stagestage.RemoveBrickAtNextStage(id);
                }

            }
        }
    }
}

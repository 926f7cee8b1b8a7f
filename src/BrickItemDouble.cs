/*
 * Item that splits a ball. When an original, duplicable ball leaves it, a new ball is created at
 * that ball's position, heading 30 degrees to one randomly chosen side of its direction. With ball
 * skill 7, a second copy heads 30 degrees to the other side. Copies get isOriginal and
 * isDuplicable false. Once the first copy exists, the source ball loses isDuplicable, so neither
 * it nor the copies can split again. In classic, pvp and stage modes the item is also queued for
 * removal at the next stage.
 */
using UnityEngine;

public class BrickItemDouble : GeneralBrick {
    public int balls = 1;
    public BrickItemDouble()
    {

        canvasName = "CanvasItem";
        duration = 1;
    }

    private void Awake()
    {
        base.Awake();
        tag = "it_double";
    }

    // Use this for initialization
    void Start()
    {
        ChangeNotation("x2");
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "ball")
        {
            ChangeNotation("x2");
            BallMovement ball = coll.gameObject.GetComponent<BallMovement>();
            if (ball != null && ball.isOriginal && ball.isDuplicable)
            {
                Hit(0);
                int sign = 1;
                // sign is -1 or +1 with roughly equal odds and picks which side the first copy
                // turns to.
                if (Random.value <= 0.5f)
                {
                    sign = -1;
                }
                // Positive angles about z rotate counterclockwise, so direction (0,1) with sign 1
                // becomes about (-0.5, 0.866).
                Vector2 dir = (Vector2)(Quaternion.Euler(0f, 0f, sign * 30) * (Vector3)(ball.direction));

                GameObject ballNew = null;
                if (GameDirector.Instance.GameMode == "classic")
                {
                    ballNew = GameDirector.Instance.stage.CreateBall(ball.transform.position, dir);
                }
                else if (GameDirector.Instance.GameMode == "pvp")
                {
                    ballNew = GameDirector.Instance.stagepvp.CreateBall(ball.transform.position, dir);
                }
                else if (GameDirector.Instance.GameMode == "stage")
                {
                    ballNew = GameDirector.Instance.stagestage.CreateBall(ball.transform.position, dir);
                }
                else 
                {
                    ballNew = GameDirector.Instance.stage99balls.CreateBall(ball.transform.position, dir);
                }

                // A null result from CreateBall leaves the source ball duplicable and the item
                // unqueued, though the skill 7 copy below is still attempted.
                if (ballNew != null)
                {
                    BallMovement bm = ballNew.GetComponent<BallMovement>();
                    bm.isOriginal = false;
                    bm.isDuplicable = false;


                    // Only isDuplicable is cleared on the source ball, so it stays original.
                    ball.isDuplicable = false;
                    if (GameDirector.Instance.GameMode == "classic")
                    {
                        GameDirector.Instance.stage.RemoveBrickAtNextStage(this.id);
                    }
                    else if (GameDirector.Instance.GameMode == "pvp")
                    {
                        GameDirector.Instance.stagepvp.RemoveBrickAtNextStage(this.id);
                    }
                    else if (GameDirector.Instance.GameMode == "stage")
                    {
                        GameDirector.Instance.stagestage.RemoveBrickAtNextStage(this.id);
                    }
                }

                bool bDouble = false;

                if (GameDirector.Instance.GameMode == "classic")
                {
                    bDouble = GameDirector.Instance.stage.IsInstalledBallSkill(7);
                }
                else if (GameDirector.Instance.GameMode == "pvp")
                {
                    bDouble = GameDirector.Instance.stagepvp.IsInstalledBallSkill(7);
                }
                else if (GameDirector.Instance.GameMode == "stage")
                {
                    bDouble = GameDirector.Instance.stagestage.IsInstalledBallSkill(7);
                }
                else
                {
                    bDouble = GameDirector.Instance.stage99balls.IsInstalledBallSkill(7);
                }
                if (bDouble)
                {
                    // Flipping the sign sends the second copy to the mirror side; in the example
                    // above it heads to about (0.5, 0.866).
                    sign = -1 * sign;
                    dir = (Vector2)(Quaternion.Euler(0f, 0f, sign * 30) * (Vector3)(ball.direction));
                    // This second copy is made on the stage of the running mode.
                    if (GameDirector.Instance.GameMode == "classic")
                    {
                        ballNew = GameDirector.Instance.stage.CreateBall(ball.transform.position, dir);
                    }
                    else if (GameDirector.Instance.GameMode == "pvp")
                    {
                        ballNew = GameDirector.Instance.stagepvp.CreateBall(ball.transform.position, dir);
                    }
                    else if (GameDirector.Instance.GameMode == "stage")
                    {
                        ballNew = GameDirector.Instance.stagestage.CreateBall(ball.transform.position, dir);
                    }
                    else
                    {
                        ballNew = GameDirector.Instance.stage99balls.CreateBall(ball.transform.position, dir);
                    }

                    if (ballNew != null)
                    {
                        BallMovement bm = ballNew.GetComponent<BallMovement>();
                        bm.isOriginal = false;
                        bm.isDuplicable =false;
                    }
                }
            }
        }
    }
}

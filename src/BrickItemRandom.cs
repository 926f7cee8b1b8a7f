/*
 * An item brick that turns any ball leaving it by a random angle. In the classic, pvp and stage
 * modes it then marks itself for removal at the next stage; in other modes it stays.
 */
using UnityEngine;

public class BrickItemRandom : GeneralBrick
{
    public int balls = 1; //増やすボール数

    public BrickItemRandom()
    {
        duration = 1;
        canvasName = "CanvasItem";
    }

    void Awake()
    {
        base.Awake();
        //Tag
        this.tag = "it_random";
    }

    void Start()
    {
        ChangeNotation("3R");
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "ball") {
            ChangeNotation("3R");
            BallMovement ball = coll.gameObject.GetComponent<BallMovement>();
            if (ball != null) {
                Hit(0);
                // Random.value lies in [0,1], so angle lies in [-0.99, 0.99], and times 90 the
                // turn stays under 89.1 degrees either way. For example, value 0.75 gives 0.495
                // and a 44.55 degree turn.
                var angle = Random.value * 0.99f * 2 - 0.99f;
                var new_dir = Quaternion.Euler(0, 0, angle * 90) * ball.direction;
                ball.setMovement(ball.transform.position, new_dir);
                if (GameDirector.Instance.GameMode == "classic") {
                    GameDirector.Instance.stage.RemoveBrickAtNextStage(this.id);
                } else if (GameDirector.Instance.GameMode == "pvp") {
                	GameDirector.Instance.stagepvp.RemoveBrickAtNextStage(this.id);
                } else if (GameDirector.Instance.GameMode == "stage") {
                    GameDirector.Instance.stagestage.RemoveBrickAtNextStage(this.id);
                }
            }
        }
    }
}

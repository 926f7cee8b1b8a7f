/*
 * Line-clearing item. When a ball leaves it, it queues itself for removal at the next stage and
 * raycasts from its centre. The it_cross tag casts in four directions, it_cross_v up and down, and
 * it_cross_h left and right. Every object tagged "brick" along each ray takes damage, with no
 * distance limit, and the damage doubles when ball skill 8 is installed on the current mode's
 * stage. If no brick was struck, it is also removed at once through RemoveBrick.
 */
using UnityEngine;

public class BrickItemCross : GeneralBrick {
    public GameObject effect;
    /// <summary>
    /// Damage per struck brick, before the skill 8 doubling.
    /// </summary>
    public int damage = 1;
    public BrickItemCross()
    {

        canvasName = "CanvasItem";
        duration = 1;
    }

    private void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    void Start()
    {
        ChangeNotation("+");
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "ball")
        {
            Hit(0);
            ChangeNotation("+");


            if (GameDirector.Instance.GameMode == "classic")
            {
                GameDirector.Instance.stage.RemoveBrickAtNextStage(id);
            }
            else if (GameDirector.Instance.GameMode == "pvp")
            {
                GameDirector.Instance.stagepvp.RemoveBrickAtNextStage(id);
            }
            else if (GameDirector.Instance.GameMode == "stage")
            {
                GameDirector.Instance.stagestage.RemoveBrickAtNextStage(id);
            }

            bool bHit = false;
            // The tag decides the pattern. Any other tag casts no rays, so bHit stays false and
            // the item is removed immediately.
            if (tag == "it_cross")
            {
                bHit |= HitBrickToDirection(Vector2.left);
                bHit |= HitBrickToDirection(Vector2.right);
                bHit |= HitBrickToDirection(Vector2.up);
                bHit |= HitBrickToDirection(Vector2.down);
            }
            else if (tag == "it_cross_v")
            {
                bHit |= HitBrickToDirection(Vector2.up);
                bHit |= HitBrickToDirection(Vector2.down);
            }
            else if (tag == "it_cross_h")
            {
                bHit |= HitBrickToDirection(Vector2.left);
                bHit |= HitBrickToDirection(Vector2.right);
            }
            // Unlike the next-stage queue above, this removal also covers modes other than
            // classic, pvp and stage through stage99balls.
            if (!bHit)
            {
                if (GameDirector.Instance.GameMode == "classic")
                {
                    GameDirector.Instance.stage.RemoveBrick(id);
                }
                else if (GameDirector.Instance.GameMode == "pvp")
                {
                    GameDirector.Instance.stagepvp.RemoveBrick(id);
                }
                else if (GameDirector.Instance.GameMode == "stage")
                {
                    GameDirector.Instance.stagestage.RemoveBrick(id);
                }
                else
                {
                    GameDirector.Instance.stage99balls.RemoveBrick(id);
                }
            }
        }

    }

    bool HitBrickToDirection(Vector2 dir)
    {
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, dir);
        bool bHited = false;
        // Every brick along the ray is struck, not only the nearest; items and other tags are
        // skipped.
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider.tag == "brick")
            {

                Brick b = hit.collider.gameObject.GetComponent<Brick>();
                int dam = damage;

                // Example: damage 1 with skill 8 installed gives 2 per brick. The skill check is
                // repeated for each brick struck.
                if (GameDirector.Instance.GameMode == "classic")
                {
                    if (GameDirector.Instance.stage.IsInstalledBallSkill(8))
                    {
                        dam = dam * 2;
                    }
                }
                else if (GameDirector.Instance.GameMode == "pvp")
                {
                    if (GameDirector.Instance.stagepvp.IsInstalledBallSkill(8))
                    {
                        dam = dam * 2;
                    }
                }
                else if (GameDirector.Instance.GameMode == "stage")
                {
                    if (GameDirector.Instance.stagestage.IsInstalledBallSkill(8))
                    {
                        dam = dam * 2;
                    }
                }
                else
                {
                    if (GameDirector.Instance.stage99balls.IsInstalledBallSkill(8))
                    {
                        dam = dam * 2;
                    }
                }
                b.Hit(dam);
                bHited = true;
            }
        }
        return bHited;
    }

}

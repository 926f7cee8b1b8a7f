/*
 * Bomb item that goes off once after a ball leaves it. The first exit hides its graphics through
 * Hit(0). 0.7 seconds later it plays boomSound and deals full damage to every object tagged
 * "brick" within one cell along the four straight and four diagonal directions. It then removes
 * itself from the current mode's stage.
 */
using UnityEngine;
using System.Collections;

public class BrickItemBomb : GeneralBrick {
    public GameObject effect;
    public AudioClip boomSound;
    private bool bFire;
    public BrickItemBomb()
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


    public override void Hit(int damage)
    {
        // base.Hit is not called. The hit prefab's sound and effect appear only while duration
        // stays above zero, as it does for Hit(0) with the starting duration of 1.
        duration -= damage;

        GameObject goHit = GetHitPref();
        if (goHit != null && duration > 0)
        {
            AudioSource audioSource = goHit.GetComponent<AudioSource>();
            if (audioSource != null && !GameDirector.Instance.asset.isSoundOff)
            {
                audioSource.Play();
            }
            GameDirector.Instance.CreatePrefUntil(goHit, transform.position, 2, null);
        }
        transform.Find("RenderGroup").gameObject.SetActive(false);
        OnBrickHit(System.EventArgs.Empty);
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "ball")
        {
            // bFire limits the explosion to the first exit; later balls are ignored.
            if (bFire)
                return;

            bFire = true;

            Hit(0);
            StartCoroutine(this.FireBoom());
        }
    }

    IEnumerator FireBoom()
    {

        yield return new WaitForSeconds(0.7f);

        if (boomSound != null)
        {
            GameDirector.Instance.PlaySound(boomSound, 0);
        }
        bool bHit = false;
        bHit |= HitBrickToDirection(Vector2.left);
        bHit |= HitBrickToDirection(Vector2.right);
        bHit |= HitBrickToDirection(Vector2.up);
        bHit |= HitBrickToDirection(Vector2.down);

        bHit |= HitBrickToDirection(new Vector2(-1, 1));
        bHit |= HitBrickToDirection(new Vector2(1, 1));
        bHit |= HitBrickToDirection(new Vector2(1, -1));
        bHit |= HitBrickToDirection(new Vector2(-1, -1));

        if (GameDirector.Instance.GameMode == "classic")
        {
            GameDirector.Instance.stage.RemoveBrick(id);
        }
        else if (GameDirector.Instance.GameMode == "pvp")
        {
            GameDirector.Instance.stagepvp.RemoveBrick(id);
        }
        else if (GameDirector.Instance.GameMode == "stage") {
            GameDirector.Instance.stagestage.RemoveBrick(id);
        }
        else
        {
            GameDirector.Instance.stage99balls.RemoveBrick(id);
        }
    }

    bool HitBrickToDirection(Vector2 dir)
    {
        float leng = GameDirector.Instance.playgroundSetting.lengthOfCell;
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, dir);
        bool bHited = false;
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider.tag == "brick")
            {
                // RaycastHit2D.distance runs to the point where the ray meets the collider, so a
                // brick counts when its edge is nearer than one cell length.
                if (hit.distance < leng)
                {
                    Brick b = hit.collider.gameObject.GetComponent<Brick>();
                    // Deals damage equal to the brick's remaining duration.
                    b.Hit(b.duration);
                    bHited = true;
                }
            }
        }
        return bHited;
    }
}

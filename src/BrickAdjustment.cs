/*
 * Fits a brick prefab to the playground grid when it awakes. The brick's sprite is scaled so its
 * width and height equal lengthOfCell times relativeRenderRatio, and the cover, hit and pin
 * sprites are scaled to match. The physics collider is sized from the current mode's
 * radiusOfBrick. The sprite is taken from the object itself, else the first one under RenderGroup,
 * else RenderGroup/brick_base. SetRelativeRadiusToReal converts a radius given in cells into the
 * collider's local units and adjusts only the first of a circle, box or edge collider it finds.
 */
using UnityEngine;

public class BrickAdjustment : MonoBehaviour {
    /// <summary>
    /// Fraction of a grid cell the sprite fills; 0.9 leaves a gap between neighbours.
    /// </summary>
    public float relativeRenderRatio = 0.9f;
    protected void Awake()
    {
        SpriteRenderer spr = gameObject.GetComponent<SpriteRenderer>();
        if (spr == null && transform.Find("RenderGroup") != null)
        {
            spr = transform.Find("RenderGroup").GetComponentInChildren<SpriteRenderer>();
        }
        if (spr == null)
        {
            spr = transform.Find("RenderGroup/brick_base").GetComponent<SpriteRenderer>();
        }
        float ratioX = 1.0f;
        float ratioY = 1.0f;

        if (spr != null)
        {
            // Example: cell length 1 and a sprite 0.64 units wide (extents 0.32) give ratioX = 1 /
            // 0.64 * 0.9 = 1.40625.
            Bounds b = spr.sprite.bounds;

            float lenCell = GameDirector.Instance.playgroundSetting.lengthOfCell;
            ratioX = lenCell / (b.extents.x * 2) * relativeRenderRatio;
            ratioY = lenCell / (b.extents.y * 2) * relativeRenderRatio;


            spr.gameObject.transform.localScale = new Vector2(ratioX, ratioY);

            // Modes other than classic, pvp and stage, brickart and challenge included, take the
            // radius from stage99balls.
            if (GameDirector.Instance.GameMode == "classic")
            {
                SetRelativeRadiusToReal(GameDirector.Instance.stage.radiusOfBrick);
            }
            else if (GameDirector.Instance.GameMode == "pvp")
            {
                SetRelativeRadiusToReal(GameDirector.Instance.stagepvp.radiusOfBrick);
            }
            else if (GameDirector.Instance.GameMode == "stage") {
                SetRelativeRadiusToReal(GameDirector.Instance.stagestage.radiusOfBrick);
            }
            else {
                SetRelativeRadiusToReal(GameDirector.Instance.stage99balls.radiusOfBrick);
            }
            
            // In these two modes the cross and double items also scale their RenderGroup/cover to
            // the sprite's scale.
            if (GameDirector.Instance.GameMode == "brickart" || GameDirector.Instance.GameMode == "challenge")
            {
                if (this.tag == "it_cross" || this.tag == "it_cross_v" || this.tag == "it_cross_h"
                    || this.tag == "it_double")
                {
                    Transform c = transform.Find("RenderGroup/cover");
                    if (c != null)
                    {
                        c.localScale = spr.transform.localScale;
                    }
                }
            }
        }


        // When no sprite was found, ratioX and ratioY stay 1 and these children get scale 1.
        Transform t;
        SpriteRenderer tm;
        t = transform.Find("RenderGroup/" + "brick_cover");
        if (t != null)
        {
            tm = t.GetComponent<SpriteRenderer>();
            if (tm != null)
            {
                tm.gameObject.transform.localScale = new Vector2(ratioX, ratioY);
            }
        }

        t = transform.Find("RenderGroup/" + "brick_hit");
        if (t != null)
        {
            tm = t.GetComponent<SpriteRenderer>();
            if (tm != null)
            {
                // The hit flash is drawn at 15/16 of the base sprite's size, as is the pin below.
                float ratiohit = 15.0f / 16;
                tm.gameObject.transform.localScale = new Vector2(ratioX * ratiohit, ratioY * ratiohit);
            }
        }

        t = transform.Find("RenderGroup/" + "brick_pin");
        if (t != null)
        {
            tm = t.GetComponent<SpriteRenderer>();
            if (tm != null)
            {
                float ratiohit = 15.0f / 16;
                tm.gameObject.transform.localScale = new Vector2(ratioX * ratiohit, ratioY * ratiohit);
            }
        }
    }

    public void SetRelativeRadiusToReal(float radius)
    {
        // Nothing changes if the director or its playground settings are not ready.
        if (GameDirector.Instance == null || GameDirector.Instance.playgroundSetting == null)
        {
            return;
        }
        CircleCollider2D cc = transform.GetComponent<CircleCollider2D>();
        if (cc != null)
        {
            // Collider sizes are in local space, so dividing by localScale.x cancels the object's
            // scale. For example, cell 1, scale 2 and radius 0.45 give a local radius of 0.225.
            cc.radius = GameDirector.Instance.playgroundSetting.lengthOfCell / transform.localScale.x * radius;
        }
        else
        {
            BoxCollider2D bc = transform.GetComponent<BoxCollider2D>();
            if (bc != null)
            {
                // A box edge is 2.1 times the radius, a little over the diameter, with corners
                // rounded by one fiftieth of the edge.
                float newEdgeLength = GameDirector.Instance.playgroundSetting.lengthOfCell / transform.localScale.x * radius * 2.1f;
                bc.size = new Vector2(newEdgeLength, newEdgeLength);
                bc.edgeRadius = newEdgeLength / 50;
            }
            else
            {
                EdgeCollider2D ec = transform.GetComponent<EdgeCollider2D>();
                if (ec != null)
                {
                    float newEdgeLength = GameDirector.Instance.playgroundSetting.lengthOfCell / transform.localScale.x * radius * 1.3f;

                    // The existing points are multiplied, not replaced, so they act as a unit
                    // shape. Calling this again multiplies the already scaled points.
                    Vector2[] oriPoint = ec.points;
                    Vector2[] newPoint = new Vector2[oriPoint.Length];
                    for(int i=0;i<oriPoint.Length;++i)
                    {
                        newPoint[i] = new Vector2(oriPoint[i].x * newEdgeLength, oriPoint[i].y * newEdgeLength);
                    }
                    ec.points = newPoint;
                }
            }
        }
    }
}

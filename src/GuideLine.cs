/*
 * Predicts the ball's path from an aim point by circle-casting against the bouncing layers and
 * reflecting off each hit, up to a bounce limit. The path is stored as parallel lists of segment
 * origins, directions and lengths. DrawGuide then turns the path into short-lived dot sprites that
 * drift along it and fade with distance. Callers clear the lists with InitGuide before MakeGuide
 * and redraw every frame, since each dot lives only one fixed timestep.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuideLine
{
    private int numBounds = 5;
    private float gap = 0.2f;
    private float flowSpeed = 0.02f;

    List<Vector2> listOrigins;
    List<Vector2> listDirections;
    List<float> listLength;

    int bounceCount;
    public bool isMakeGuidance { get; set; }

    public GuideLine()
    {
        listOrigins = new List<Vector2>();
        listDirections = new List<Vector2>();
        listLength = new List<float>();

        isMakeGuidance = false;
    }

    public void InitGuide()
    {
        listOrigins.Clear();
        listDirections.Clear();
        listLength.Clear();
    }

    public void MakeGuide(Vector2 origin, float radius, Vector2 direction, float length, int num)
    {
        this.isMakeGuidance = true;
        // bounceCount is reset after the walk, so each MakeGuide starts counting from zero; the
        // lists are not cleared here.
        this.numBounds = num;

        GetNextGuide(origin, radius, direction, length);

        bounceCount = 0;

        this.isMakeGuidance = false;
    }

    void GetNextGuide(Vector2 origin, float radius, Vector2 direction, float distance)
    {
        // Casts hit only the two ball-bouncing layers.
        int layerMask = 1 << LayerMask.NameToLayer("BallBouncingLayer") | 1 << LayerMask.NameToLayer("BallBouncingLayer2");

        // Every path through this method adds exactly one length for this origin, directly or
        // before recursing, which keeps the three lists the same size.
        listOrigins.Add(origin);
        listDirections.Add(direction);

        if (!GameDirector.Instance.playgroundSetting.boundFullArea.Contains(origin + direction * distance))
        {
            // Once bounces are used up, the segment stops at the first cage or cage2 hit in the
            // returned array; with no such hit, the bounce-limit check below ends it at full
            // length.
            if (bounceCount >= numBounds)
            {
                RaycastHit2D[] hits = Physics2D.RaycastAll(origin, direction, distance, layerMask);
                foreach(var hit in hits)
                {
                    if (hit.collider.gameObject.tag == "cage" || hit.collider.gameObject.tag == "cage2")
                    {
                        distance = hit.distance;
                        listLength.Add(distance);
                        return;
                    }

                }
            }
            else
            {
                RaycastHit2D hit = Physics2D.Raycast(origin, direction, distance, layerMask);
                // A ray that hits nothing falls through to the bounce cast below, even though the
                // end point lies outside the play area.
                if (hit.collider != null && hit.collider.gameObject.tag == "cage2")
                {
                    distance = hit.distance;
                    listLength.Add(distance);
                    return;
                }
            }
        }

        if (bounceCount >= numBounds)
        {
            listLength.Add(distance);
            return;
        }


        bounceCount++;
        // Circle casting with the ball radius stops the segment where the ball's edge, not its
        // centre, would touch.
        RaycastHit2D[] hits2 = Physics2D.CircleCastAll(origin, radius, direction, distance, layerMask);

        if (hits2.Length == 0)
        {
            listLength.Add(distance);
        }
        else
        {
            RaycastHit2D hit = hits2[0];
            float minDistance = 10f;
            for (int i = 0; i < hits2.Length; i++)
            {
                // Hits at distance 0 (already overlapping at the origin, such as the surface just
                // bounced off) are skipped; the nearest positive hit within 10 units is used.
                if (hits2[i].distance < minDistance && hits2[i].distance > 0)
                {
                    hit = hits2[i];
                    minDistance = hits2[i].distance;
                }
            }

            // reflect
            if (hit.distance > 0)
            {
                // The segment ends at the ball centre at contact and the remainder continues along
                // the reflected direction. For example, distance 8 with the contact 3 units away
                // stores 3 and recurses with 5.
                float length2 = distance - (hit.centroid - origin).magnitude;
                Vector2 direction2 = Vector2.Reflect(direction, hit.normal);
                direction2.Normalize();

                listLength.Add((hit.centroid - origin).magnitude);
                GetNextGuide(hit.centroid, radius, direction2, length2);
            }
            else
            {
                listLength.Add(distance);
            }
        }
    }

    public void DrawGuide(float percent)
    {
        DrawGuideImage(percent);
    }

    Sprite _img;
    Sprite GetImage()
    {
        if (_img == null)
        {
            _img = Resources.Load<Sprite>(UIImagePath.guideline_dot);
        }
        return _img;
    }
    float flow = 0;
    void DrawGuideImage(float percent)
    {
        Color color = Color.Lerp(Color.yellow, Color.red, percent);
        float sum = 0;

        // flow advances 0.02 per draw and wraps at gap (0.2) in DrawLineImage, so the dots appear
        // to move along the path.
        flow += flowSpeed;
        for (int i = 0; i < listOrigins.Count; i++)
        {
            if (percent >= 1)
            {
                color = Color.magenta;
            }

            // Offsets the first dot of each segment so spacing stays even across bounces. For
            // example, with 0.5 drawn before and gap 0.2, no = 3, so the offset is 0.1 and the
            // next dot lands at 0.6.
            int no = (int)(sum / gap) + 1;

            DrawLineImage(listOrigins[i], listOrigins[i] + listLength[i] * listDirections[i], color, no * gap - sum, i);
            sum += listLength[i];
        }
    }

    private const float ratioAlpha = 0.5f;
    private const float minAlpha = 0.7f;

    void DrawLineImage(Vector2 start, Vector2 end, Color color, float offset, int idx)
    {
        float length = Vector2.Distance(start, end);
        int num = (int)(length / gap) + 1;

        Vector2 normalizedDir = end - start;
        normalizedDir.Normalize();


        // Length of all earlier segments, so fading uses the distance along the whole path.
        float prevLength = 0;
        if (idx > 0)
        {
            for (int i = 0; i < idx; i++)
            {
                prevLength += listLength[i];
            }
        }

        if (flow > gap)
        {
            flow = 0;
        }

        Vector2 pos = new Vector2(0, 0);
        // Starting at -1 covers dots that flow or offset push back into the segment start; dots
        // outside the segment are skipped below.
        for (int i = -1; i < num; i++)
        {
            float length2 = gap * i + flow + offset;
            pos = start + normalizedDir * length2;

            var fHalfloga = GameDirector.Instance.touchController.lengthOfGuide * 0.5f;
            if (fHalfloga < prevLength + length2)
            {
                // Past half of lengthOfGuide, alpha drops linearly by up to 0.3 per half-length.
                // With lengthOfGuide 10, a dot 7.5 along gets 1 − 0.3 × 2.5/5 = 0.85. Color is a
                // struct, so this only affects the dots of this call.
                float fAlpha = (prevLength + length2 - fHalfloga) / (GameDirector.Instance.touchController.lengthOfGuide * 0.5f);
                color.a = 1 - ((fAlpha) * 0.3f);
            }


            if (length2 >= 0 && Vector3.Distance(start, pos) < Vector3.Distance(start, end))
            {
                GameObject guidedot = new GameObject();
                guidedot.name = "guideline-dot";
                guidedot.transform.position = pos;
                guidedot.AddComponent<SpriteRenderer>();
                SpriteRenderer spriteRenderer = guidedot.GetComponent<SpriteRenderer>();
                spriteRenderer.sprite = GetImage();
                spriteRenderer.color = color;
                guidedot.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                // Each dot lives one fixed timestep, so the guide disappears unless it is redrawn.
                GameObject.Destroy(guidedot, Time.fixedDeltaTime);
            }

        }
    }

    void DrawGuideLine(float percent)
    {
        Color color = Color.Lerp(Color.yellow, Color.red, percent);
        for (int i = 0; i < listOrigins.Count; i++)
        {
            if (percent >= 1)
            {
                color = Color.magenta;
            }
            DrawLine(listOrigins[i], listOrigins[i] + listLength[i] * listDirections[i], color);
        }
    }
    private void DrawLine(Vector2 start, Vector2 end, Color color)
    {
        float dt = 0.05f;

        GameObject myLine = new GameObject();
        myLine.transform.position = start;
        myLine.AddComponent<LineRenderer>();
        LineRenderer lr = myLine.GetComponent<LineRenderer>();
        lr.material = new Material(Shader.Find("Particles/Alpha Blended Premultiply"));
        lr.startColor = color;
        lr.endColor = color;
        lr.startWidth = 0.05f;
        lr.endWidth = 0.05f;
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        // Each line object is destroyed after 0.05 s.
        GameObject.Destroy(myLine, dt);
    }
}

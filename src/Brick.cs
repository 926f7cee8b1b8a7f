/*
 * Draws a numbered brick and reacts to hits. Its base sprite is tinted along a seven-color palette
 * that moves toward red as its remaining duration falls. A brick_hit sprite flashes briefly after
 * each hit. Clearing plays the crash sound of whichever stage object matches GameDirector's
 * current mode. DrawColor depends on the durationLevel thresholds and the starting colorIndex that
 * SetColorLevel fills. Unknown bricks keep a "?" notation and take a random palette color on each
 * redraw instead of a graded one.
 */
using UnityEngine;
using UnityEngine.UI;

public class Brick : GeneralBrick
{
    public bool isUnKnown;

    private GameObject goHit;

    /// <summary>
    /// Palette runs from colorIndex 0 (magenta) to 6 (red). A brick starts partway along it and
    /// advances one step each time DrawColor sees a threshold passed.
    /// </summary>
    private Color[] colorLevel = new Color[7];

    /// <summary>
    /// Duration thresholds filled by SetColorLevel. The span from durationLevel[durationIndex] down
    /// to durationLevel[durationIndex + 1] is where the current color blends into the next.
    /// </summary>
    private int[] durationLevel = new int[7];
    /// <summary>
    /// Set by DrawColor for the green and yellow levels; Hit then uses a stronger alpha range for
    /// the flash.
    /// </summary>
    private bool isWhiteMore;

    public Brick()
    {
        isNotation = true;

        colorLevel[0] = Color.magenta;
        colorLevel[1] = new Color(238 / 256.0f, 130 / 256.0f, 238 / 256.0f);
        colorLevel[2] = Color.blue;
        colorLevel[3] = Color.green;
        colorLevel[4] = Color.yellow;
        colorLevel[5] = new Color(255 / 256.0f, 153 / 256.0f, 0 / 256.0f);
        colorLevel[6] = Color.red;
    }

    private void Awake()
    {
        base.Awake();
        tag = "brick";

    }

    // Use this for initialization
    void Start()
    {

        if (isUnKnown)
        {
            ChangeNotation("?");
        }
        // Looked up once. It stays null when the prefab has no brick_hit child, and every later
        // use checks for that.
        if (goHit == null)
        {
            Transform go = transform.Find("RenderGroup/" + "brick_hit");
            if (go != null)
            {
                goHit = go.gameObject;
            }
        }

    }

    private float timeDelta;
    /// <summary>
    /// Counts Update calls while the flash is visible, not seconds.
    /// </summary>
    float countDelta = 0;
    // Update is called once per frame
    void Update()
    {
        base.Update();

        // Trace: Hit activates goHit. The next Update sees 0 and raises it to 1, and the one after
        // hides the flash and resets to 0, so the flash lasts about two Update calls.
        if (countDelta >= 1.0f)
        {
            if (goHit != null)
            {
                goHit.SetActive(false);
            }
            countDelta = 0;
        }


        if (goHit != null && goHit.activeSelf)
        {
            countDelta += 1;
        }
    }

    protected override void ClearBrick()
    {
        base.ClearBrick();
        // Any mode other than classic, pvp and stage falls through to stage99balls; only classic
        // also checks the alarm.
        if (GameDirector.Instance.GameMode == "classic")
        {
            GameDirector.Instance.PlaySound(GameDirector.Instance.stage.GetBrickCrashSound(), 0);
            GameDirector.Instance.stage.CheckAndHideAlarm();
        }
        else if (GameDirector.Instance.GameMode == "pvp")
        {
            GameDirector.Instance.PlaySound(GameDirector.Instance.stagepvp.GetBrickCrashSound(), 0);
        }
        else if (GameDirector.Instance.GameMode == "stage")
        {
            GameDirector.Instance.PlaySound(GameDirector.Instance.stagestage.GetBrickCrashSound(), 0);
        }
        else 
        {
            GameDirector.Instance.PlaySound(GameDirector.Instance.stage99balls.GetBrickCrashSound(), 0);
        }
    }

    public override void Hit(int damage)
    {
        base.Hit(damage);

        // Reapplied on every hit so an unknown brick keeps its "?" notation.
        if (isUnKnown)
        {
            ChangeNotation("?");
        }

        DrawColor();

        if (goHit != null)
        {
            SpriteRenderer spr = goHit.GetComponent<SpriteRenderer>();
            Color color = spr.color;
            // Since Random.value lies in 0 to 1, alpha ranges from 0.35 to 0.7 for green and
            // yellow levels and from 0.24 to 0.54 otherwise.
            if (isWhiteMore)
            {

                color.a = (float)(0.7f * (0.5f + Random.value * 0.5f));
            }
            else
            {

                color.a = (float)(0.6f * (0.4f + Random.value * 0.5f));
            }

            spr.color = color;
            goHit.SetActive(true);
        }
    }

    public override void Hit(int damage, Vector2 dir)
    {
        base.Hit(damage, dir);

        // Assumes a RenderGroup child exists; only the animator child under it is optional.
        Transform tf = transform.Find("RenderGroup").Find("animator");
        if (tf != null)
        {
            tf.GetComponent<BrickRenderGroupAnimatorPlayer>().Play(dir);
        }
        GameDirector.Instance.PlaySound(hitClip, 0);
    }

    public AudioClip hitClip;

    int colorIndex = 0;
    int durationIndex = 0;
    public void SetColorLevel(int initLevel)
    {
        // Out-of-range levels (0, negatives, 7 or more) use the full seven-step palette.
        if (initLevel >= colorLevel.Length || initLevel <= 0)
        {
            initLevel = colorLevel.Length;
        }

        // Example: duration 30 and initLevel 3 give interval 10, thresholds 30, 20, 10, 0, -10,
        // -20, -30, and colorIndex 4 (yellow).
        float interval = duration * 1.0f / initLevel;
        for (int i = 0; i < durationLevel.Length; ++i)
        {
            durationLevel[i] = (int)(duration - i * interval);
        }
        colorIndex = colorLevel.Length - initLevel;
        DrawColor();
    }

    public override void DrawColor()
    {
        Color c = Color.red;
        if (isUnKnown)
        {
            // Scaling by 0.99 keeps the index at most 6 even when Random.value is exactly 1.
            c = colorLevel[(int)(Random.value * 0.99f * colorLevel.Length)];
        }
        else
        {
            float percent = 1.0f;
            bool bPassFlag = false;
            // On the last threshold there is no next span, so percent stays 1 and the current
            // color is drawn unblended.
            if (durationIndex + 1 < durationLevel.Length)
            {
                int total = durationLevel[durationIndex] - durationLevel[durationIndex + 1];
                int lefthit = duration - durationLevel[durationIndex + 1];
                // Reaching the next threshold marks the level as passed. The indexes advance only
                // after this call's color is drawn, and by one step per call however far duration
                // fell.
                if (durationLevel[durationIndex + 1] >= duration)
                {
                    bPassFlag = true;
                }
                // Trace with thresholds 30, 20, ...: duration 25 gives lefthit 5 of total 10, so
                // percent 0.5, halfway from yellow to orange. Duration 20 gives percent 0 and sets
                // the pass flag.
                percent = 1.0f * lefthit / total;
            }

            if (colorIndex == 3 || colorIndex == 4)
            {
                isWhiteMore = true;
            }
            else
            {
                isWhiteMore = false;
            }

            Color cStart = colorLevel[colorIndex];
            Color cEnd = colorLevel[colorIndex];
            if (colorIndex + 1 < colorLevel.Length)
            {
                cEnd = colorLevel[colorIndex + 1];
            }
            // The Lerp runs from the next color to the current one, so percent 1 shows the current
            // level's color and 0 shows the next.
            c = Color.Lerp(cEnd, cStart, percent);

            if (bPassFlag)
            {
                colorIndex++;
                durationIndex++;
            }
        }
        SetBrickColor(c);

    }

    protected override void SetBrickColor(Color clr)
    {
        // Assumes RenderGroup/brick_base exists; only a missing SpriteRenderer on it is tolerated.
        GameObject go = transform.Find("RenderGroup/" + "brick_base").gameObject;
        SpriteRenderer spr = go.GetComponent<SpriteRenderer>();
        if (spr != null)
        {
            spr.color = clr;
        }
    }
    protected override Color GetBrickColor()
    {
        // Returns white when brick_base has no SpriteRenderer.
        GameObject go = transform.Find("RenderGroup/" + "brick_base").gameObject;
        SpriteRenderer spr = go.GetComponent<SpriteRenderer>();
        if (spr != null)
        {
            return spr.color;
        }
        return Color.white;
    }

}

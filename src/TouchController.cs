/*
 * Turns a press, drag and release of the mouse or a touch into a shot for whichever stage
 * GameDirector.Instance.GameMode selects. The modes are classic, pvp and stage by name; any other
 * mode uses the 99-balls stage. A press starts a drag only if that stage is ready to shoot and the
 * point lies inside boundFullArea. While dragging, Update derives an aim direction from the
 * shooter toward the pointer, clamps it, rebuilds the guideline when it changes, and can lock it
 * after the pointer rests. Release fires ShootBalls with the stored position and direction. Awake
 * subscribes to SettingChanged, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class TouchController : MonoBehaviour
{

    [SerializeField]
    private Vector2 _guidePosStartFrom;
    /// <summary>
    /// Setting this also moves any existing shooter to the new position and clears its rotation.
    /// This is how UpdateSettings repositions the ball when settings change.
    /// </summary>
    public Vector2 guidePosStartFrom
    {
        get { return _guidePosStartFrom; }
        set
        {
            _guidePosStartFrom = value;
            if (shooter != null)
            {
                shooter.transform.position = value;
                shooter.transform.rotation = Quaternion.identity;
            }
        }
    }

    public float angleOfShootLimit = 10f;
    public float lengthOfGuide = 10f;
    public int numberOfGuideBound = 3;

    [SerializeField]
    private Vector2 dragPosStart = Constants.POS_SHOOT_STARTING;
    [SerializeField]
    private Vector2 dragPosEnd = Constants.POS_SHOOT_STARTING;
    [SerializeField]
    private Vector2 dragPosMoving = Constants.POS_SHOOT_STARTING;
    public Vector2 dragPosMovingFirst;
    private GuideLine guideline = new GuideLine();
    private bool bDragging = false;
    private Vector2 directionPrev;
    private Vector2 shootDirection;
    private Vector2 shootPosition;
    /// <summary>
    /// fix_dragPos is the aim point held while the guide is locked. fix_dragTime counts the seconds
    /// the aim point has stayed put, capped at fix_limitTime.
    /// </summary>
    private Vector2 fix_dragPos;
    private float fix_dragTime = 0f;
    public float fix_limitTime = 2f;
    public bool isGuideFixed;
    /// <summary>
    /// Angle in degrees, measured around dragPosStart, that the pointer must swing away from the
    /// locked aim point to unlock it.
    /// </summary>
    private const float fix_freeAngle = 20f;
    private float guidelineTimeGap;

    /// <summary>
    /// Fraction of the pointer's offset from the press point that is applied to the aim point.
    /// Below 1, the aim moves more slowly than the finger.
    /// </summary>
    public float moveSensitive = 0.5f;

    void Awake()
    {
        GameDirector.Instance.touchController = this;
        GameDirector.Instance.SettingChanged += SettingChangedToTouchCountroller;
    }

    public void CreateShooter()
    {
        CreateShooter(guidePosStartFrom);
    }

    /// <summary>
    /// Destroys any previous shooter before asking the current mode's stage for a new ball at the
    /// given position, so the old ball is replaced rather than kept.
    /// </summary>
    public void CreateShooter(Vector2 position)
    {
        if (shooter != null)
        {
            UnityEngine.MonoBehaviour.DestroyObject(shooter);
        }
        if (GameDirector.Instance.GameMode == "classic")
        {
            shooter = GameDirector.Instance.stage.InstantiateBall(position);
        }
        else if (GameDirector.Instance.GameMode == "pvp")
        {
            shooter = GameDirector.Instance.stagepvp.InstantiateBall(position);
        }
        else if(GameDirector.Instance.GameMode == "stage")
        {
            shooter = GameDirector.Instance.stagestage.InstantiateBall(position);
        }
        else             {
            shooter = GameDirector.Instance.stage99balls.InstantiateBall(position);
        }
    }

    public GameObject shooter { get; set; }

    /// <summary>
    /// Creates the shooter at the serialized start position first. UpdateSettings then moves it to
    /// the centre of boundInitShoot through the property setter.
    /// </summary>
    void Start()
    {
        CreateShooter();
        UpdateSettings();
    }

    void UpdateSettings()
    {
        guidePosStartFrom = GameDirector.Instance.playgroundSetting.boundInitShoot.center;
    }

    void SettingChangedToTouchCountroller(object sender, System.EventArgs e)
    {
        UpdateSettings();
    }

    void OnDestroy()
    {
        if (GameDirector.Instance != null)
        {
            GameDirector.Instance.SettingChanged -= SettingChangedToTouchCountroller;
        }
    }

    public void CancelDragging()
    {
        bDragging = false;
    }

    void Update()
    {
        // While the classic, pvp or stage play area is moving to its next step, no input is
        // processed, including presses and releases.
        if (GameDirector.Instance.GameMode == "classic" && GameDirector.Instance.stage.isGoingNext ||
            GameDirector.Instance.GameMode == "pvp" && GameDirector.Instance.stagepvp.isGoingNext ||
            GameDirector.Instance.GameMode == "stage" && GameDirector.Instance.stagestage.isGoingNext)
        {
            return;
        }

        if (bDragging)
        {
            Vector2 t = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Leaving boundFullArea ends the drag, so the later release finds bDragging false and
            // fires no shot.
            if (!GameDirector.Instance.playgroundSetting.boundFullArea.Contains(t))
            {
                CancelDragging();
                return;
            }

            if(moveSensitive < 1f )
            {
                // Example: with moveSensitive 0.5, a pointer 4 units right of the press point puts
                // the aim point 2 units right of it.
                t = Vector2.Lerp(dragPosMovingFirst, t, moveSensitive);
            }


            if(!isGuideFixed )
            {

                // The aim point has not moved since the last frame, so time accumulates. After
                // fix_limitTime seconds (2 by default), the aim locks at this point.
                if (dragPosMoving == t)
                {
                    fix_dragTime += Time.deltaTime;
                    if (fix_dragTime >= fix_limitTime)
                    {
                        isGuideFixed = true;
                        fix_dragTime = fix_limitTime;
                        fix_dragPos = dragPosMoving;
                    }
                }
                else
                {
                    dragPosMoving = t;
                    fix_dragTime = 0f;
                }
            }
            else
            {
                // While locked, small movements keep the locked aim. Swinging 20 degrees or more
                // away from it unlocks the aim and restarts the timer.
                float fixdAngle = Vector2.Angle(t - dragPosStart, fix_dragPos - dragPosStart);
                if(Mathf.Abs(fixdAngle) >= fix_freeAngle )
                {
                    isGuideFixed = false;
                    dragPosMoving = t;
                    fix_dragTime = 0f;
                }
                else
                {
                    dragPosMoving = fix_dragPos;
                }
            }

            // dragPosStart is the shooter position, not the press point, so the aim runs from the
            // ball toward the smoothed pointer.
            Vector2 shootDire = Vector3.Normalize(dragPosMoving - dragPosStart);
            Vector2 axisVertical = new Vector2(0, 1);
            Vector3 v = Vector3.Cross(axisVertical, shootDire);
            float angle = Vector3.Angle(axisVertical, shootDire);
            float diffAngle = 0f;
            // Clamps the aim to at most 90 - angleOfShootLimit degrees from straight up (80 by
            // default). The cross product's z equals -x, so z >= 0 means aiming left, and the
            // vector is turned about back, clockwise, toward up. Aiming right turns it
            // counterclockwise instead. Example: an aim 85 degrees left of up is turned 5 degrees
            // to 80; a downward drag at 120 degrees is turned 40.
            if (angle > (90f - angleOfShootLimit))
            {
                diffAngle = angle - (90f - angleOfShootLimit);
                if (v.z >= 0)
                {
                    shootDire = Quaternion.AngleAxis(diffAngle, Vector3.back) * shootDire;
                }
                else
                {
                    shootDire = Quaternion.AngleAxis(diffAngle, Vector3.forward) * shootDire;
                }
            }
            shootDire.Normalize();
            // Exact comparison: the guide is rebuilt only when the direction changes. Values
            // changed through the setters below therefore take effect at the next change of aim.
            if (Vector2.Equals(shootDire, directionPrev))
            {
                ;
            }
            else
            {
                guideline.InitGuide();
                if (shooter != null)
                {
                    var ballScript = shooter.GetComponent<BallMovement>();
                    guideline.MakeGuide(guidePosStartFrom, ballScript.radius, shootDire, lengthOfGuide * GameDirector.Instance.playgroundSetting.lengthOfCell, numberOfGuideBound);
                }
                directionPrev = shootDire;
                shootDirection = shootDire;
                shootPosition = guidePosStartFrom;
            }

            if(!guideline.isMakeGuidance)
            {
                // Passes the lock progress from 0 to 1. Once locked, fix_dragTime is held at
                // fix_limitTime, which gives 1.
                guideline.DrawGuide(fix_dragTime / fix_limitTime);
            }

        }

        if (Input.GetMouseButtonDown(0))
        {
            bool isShooting = false;
            if (GameDirector.Instance.GameMode == "classic")
            {
                isShooting = GameDirector.Instance.stage.IsReadyToShoot();
            }
            else if (GameDirector.Instance.GameMode == "pvp")
            {
                isShooting = GameDirector.Instance.stagepvp.IsReadyToShoot();
            }
            else if(GameDirector.Instance.GameMode == "stage")
            {
                isShooting = GameDirector.Instance.stagestage.IsReadyToShoot();
            }
            else
            {
                isShooting = GameDirector.Instance.stage99balls.IsReadyToShoot();
            }
            if (!isShooting)
            {
                return;
            }

            Vector2 t = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (!GameDirector.Instance.playgroundSetting.boundFullArea.Contains(t))
            {
                return;
            }

            // The drag is anchored at the shooter; the press point only feeds the moveSensitive
            // smoothing.
            dragPosStart = guidePosStartFrom;
            dragPosMovingFirst = t;

            bDragging = true;
            if (GameDirector.Instance.GameMode == "classic")
            {
                GameDirector.Instance.stage.TutorialProgress(1);
            }
            else if (GameDirector.Instance.GameMode == "stage")
            {
                GameDirector.Instance.stagestage.TutorialProgress(1);
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            bool isShooting = false;
            if (GameDirector.Instance.GameMode == "classic")
            {
                isShooting = GameDirector.Instance.stage.IsReadyToShoot();
            }
            else if (GameDirector.Instance.GameMode == "pvp")
            {
                isShooting = GameDirector.Instance.stagepvp.IsReadyToShoot();
            }
            else if (GameDirector.Instance.GameMode == "stage")
            {
                isShooting = GameDirector.Instance.stagestage.IsReadyToShoot();
            }
            else
            {
                isShooting = GameDirector.Instance.stage99balls.IsReadyToShoot();
            }
            if (!isShooting || !bDragging)
            {
                return;
            }

            // The shot needs the release point to differ from the shooter position by more than
            // 0.01 on either axis. ReflectManager.Clear runs on every accepted release, whether or
            // not a shot fires.
            dragPosEnd = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            ReflectManager.Clear();
            if (Mathf.Abs(dragPosEnd.x - dragPosStart.x) > 0.01f || Mathf.Abs(dragPosEnd.y - dragPosStart.y) > 0.01f)
            {
                if (GameDirector.Instance.GameMode == "classic")
                {
                    GameDirector.Instance.stage.ShootBalls(shootPosition, shootDirection, 0f);
                }
                else if (GameDirector.Instance.GameMode == "pvp")
                {
                    GameDirector.Instance.stagepvp.ShootBalls(shootPosition, shootDirection);
                }
                else if(GameDirector.Instance.GameMode == "stage")
                {
                    GameDirector.Instance.stagestage.ShootBalls(shootPosition, shootDirection, 0f);
                }
                else
                {
                    GameDirector.Instance.stage99balls.ShootBalls(shootPosition, shootDirection);
                }
                // The guide lock is cleared only after a shot, so a release without one keeps the
                // lock for the next drag.
                isGuideFixed = false;
            }
            bDragging = false;
        }
    }

    public void setGuideLength(float val)
    {
        lengthOfGuide = val;
    }

    public void setGuideMinAngle(float val)
    {
        angleOfShootLimit = val;
    }

    public void setGuideBound(int val)
    {
        numberOfGuideBound = val;
    }

    public void setGuideSensitive(float val)
    {
        moveSensitive = val;
    }

}

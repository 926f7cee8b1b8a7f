/*
 * Places the selected character next to the ball: the character is scaled to a grid cell, kept on
 * the side of the ball away from the right wall, and mirrored to face the right way. TryMove
 * starts a stepped glide toward a new ball position, Update advances it, and the final step snaps
 * to the exact spot. After one move, TryMove is ignored until TryInitMove resets the state, and
 * TryInitMove waits until any running move has finished.
 */
using UnityEngine;

public class GeneralCharacter : MonoBehaviour {
    public CharacterManager.CharacterInfo info;
    
    private bool IsCharMoving;
    private bool IsCharMoveDone;
    private Vector2 posCharMovingStart, posCharMovingEnd, posBallEnd;
    int charMovingStep;
    int charMovingStepMax = 20;
    float deltaMove;
    bool bInitLater;
    public bool IsRightPos = true;

    public GeneralCharacter()
    {

    }

    void Awake()
    {
        info = CharacterManager.Instance.GetSelectCharInfo();
    }

    // Use this for initialization
    void Start() {
        SetRatio();
    }

    // Update is called once per frame
    void Update() {
        MoveCharacter();
    }

    void OnValidate()
    {
        SetRatio();
    }

    void SetRatio()
    {
        // Scale is cell length × relativeRenderRatio divided by the sprite size on each axis, and
        // the larger factor is used for both. A 2×1 sprite on a 1-unit cell with ratio 1 gives 0.5
        // and 1, so scale 1 and a 2-unit-wide sprite.
        SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            var b = sr.sprite.bounds;
            float lengthcell = GameDirector.Instance.playgroundSetting.lengthOfCell;
            var x = lengthcell / (b.extents.x * 2);
            x *= info.relativeRenderRatio;
            var y = lengthcell / (b.extents.y * 2);
            y *= info.relativeRenderRatio;
            transform.localScale = new Vector2(Mathf.Max(x, y), Mathf.Max(x, y));
        }
    }

    public void SetPositionFromBall(Vector2 ball_pos)
    {
        transform.position = GetPositionFromBall(ball_pos);
    }

    Vector2 GetPositionFromBall(Vector2 ball_pos)
    {
        Vector2 pos = new Vector2(ball_pos.x, ball_pos.y);

        float lengthcell = GameDirector.Instance.playgroundSetting.lengthOfCell;
        // Within one render width of the right edge of the area the character goes left of the
        // ball; otherwise it goes right. Each side applies leftDelta outward and sets the facing
        // to match.
        if (ball_pos.x > GameDirector.Instance.playgroundSetting.boundFullArea.max.x - lengthcell * info.relativeRenderRatio)
        {
            pos.x = ball_pos.x - (lengthcell * info.relativeRenderRatio) / 2;
            pos.x -= info.leftDelta;
            turnRight();
        }
        else
        {
            pos.x = ball_pos.x + (lengthcell * info.relativeRenderRatio) / 2;
            pos.x += info.leftDelta;
            turnLeft();
        }
        pos.y += info.bottomDelta;
        return pos;
    }

    private void turnRight()
    {
        // IsRightPos tracks the current 180° flip, so repeated calls do not rotate back and forth.
        if (IsRightPos)
        {
            transform.Rotate(new Vector3(0, 180f));
            IsRightPos = false;
        }
    }
    private void turnLeft()
    {
        if (!IsRightPos)
        {
            transform.Rotate(new Vector3(0, 180f));
            IsRightPos = true;
        }
    }

	public void TryMove(Vector2 startPos, Vector2 endPos)
    {
        // IsCharMoveDone blocks new moves after one completes until InitCharMoving clears it;
        // startPos is not used.
        if (!IsCharMoving && !IsCharMoveDone)
        {
            posCharMovingStart = transform.position;
            posCharMovingEnd = GetPositionFromBall(endPos);
            var dist = posCharMovingEnd - posCharMovingStart;
            // Short moves (under 1 unit in x, including any leftward move) take 5 steps and moves
            // under 3 units take 10; longer moves keep the current step count, 20 after
            // InitCharMoving.
            if (dist.x < 1f)
            {
                charMovingStepMax = 5;
            }
            else if (dist.x < 3f)
            {
                charMovingStepMax = 10;
            }
            posBallEnd = endPos;
            IsCharMoving = true;
        }
    }

    void InitCharMoving()
    {
        IsCharMoving = false;
        IsCharMoveDone = false;
        posCharMovingStart = new Vector2(0, 0);
        posCharMovingEnd = new Vector2(0, 0);
        posBallEnd = new Vector2(0, 0);

        bInitLater = false;
        charMovingStepMax = 20;
    }

    void MoveCharacter()
    {
        if (IsCharMoving == true)
        {
            deltaMove += Time.deltaTime;
            // At most one step per frame and at least 0.015 s apart; leftover time is discarded. A
            // 10-step move at 60 fps takes 11 frames (steps 0 through 10).
            if (deltaMove>=0.015f)
            {
                deltaMove = 0;
                if ((posCharMovingEnd - posCharMovingStart).x > 0)
                {
                    turnRight();
                }
                transform.position = Vector2.Lerp(posCharMovingStart, posCharMovingEnd, ((float)charMovingStep / charMovingStepMax));

                if (charMovingStep >= charMovingStepMax)
                {
                    IsCharMoving = false;
                    IsCharMoveDone = true;

                    charMovingStep = 0;
                    // The final snap recomputes the position and facing from the ball, correcting
                    // any drift in the interpolated path.
                    SetPositionFromBall(posBallEnd);
                    if (bInitLater)
                    {
                        TryInitMove();
                    }
                    return;
                }

                charMovingStep++;
            }
        }
    }

    public void TryInitMove()
    {
        if (IsCharMoving == false)
        {
            InitCharMoving();
        }
        else
        {
            // Resetting mid-move is deferred; MoveCharacter calls TryInitMove again when the move
            // finishes.
            bInitLater = true;
        }
    }
}

/**
 * 슈팅되는 볼의 움직임을 담당한다.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallMovement : MonoBehaviour {
    public int id { get; set; }         //ball's id
    public int skillId { get; set; }    //skill id. if 0 then no skill
    /// <summary>
    /// Counts reflections made by this ball; it is used only in the log lines.
    /// </summary>
    private int iRef = 0;               //count of reflect
    public int damage = 1;

    /// <summary>
    /// Remaining bounces off cage2 colliders. initBouncy keeps the starting count as the
    /// denominator for the colour fade.
    /// </summary>
    private int _countBouncy = 0;
    private int initBouncy = 0;

    public bool isOriginal = true;
    
    public bool isDuplicable { 
        get{
            return _isDuplicable;
        }
        set{
            _isDuplicable = value;
            SetBallColor();
        }

    }
    /// <summary>
    /// Writing this public field directly skips the colour update that the property setter does.
    /// </summary>
    public bool _isDuplicable = true;
    
    public void SetBouncy(int count)
    {
        _countBouncy = count;
        initBouncy = count;
        SetBallColor();
    }

    private void CallBouncing()
    {
        _countBouncy--;
        SetBallColor();
    }

    private void setNoBouncy()
    {
        _countBouncy = 0;
        SetBallColor();
    }

    public bool isBounce
    {
        get { return _countBouncy > 0; }
    }

    /// <summary>
    /// Colours are chosen in this order: a non-duplicable copy that can still bounce gets a
    /// yellow-magenta mix; a non-duplicable copy with no bounce left is yellow; another bouncing
    /// ball fades from magenta toward white as bounces are used (for example, 2 of 4 left gives the
    /// halfway mix); everything else is white.
    /// </summary>
    private void SetBallColor()
    {
        Color color = Color.white;
        SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
        if(sr != null)
        {
            if (!_isDuplicable && !isOriginal  && isBounce && !bTrunOffBounce)
            {
                color = Color.Lerp(Color.yellow, Color.magenta, 0.5f);
            }
            else if (!_isDuplicable && !isOriginal && (!isBounce||bTrunOffBounce))
            {
                color = Color.yellow;
            }
            else if(isBounce && !bTrunOffBounce)
            {
                color = Color.Lerp(Color.white, Color.magenta, initBouncy > 0 ? (float)_countBouncy / (float)initBouncy : 1f);
            }
            else
            {
                color = Color.white;
            }
            sr.color = color;
        }
    }

	/// <summary>
	/// The getter returns the world-space radius. The setter takes a size in cell units and stores
	/// it divided by scale. For example, with lengthOfCell 1.2 and a value of 0.25, the world
	/// radius is 0.3. The setter must run after localScale is final, as Start does.
	/// </summary>
	public float radius
	{
		get { return _radius*this.transform.localScale.x; }
		set {
            CircleCollider2D c2d = gameObject.GetComponent<CircleCollider2D>();
            if (c2d != null) c2d.radius = GetRelativeRadiusToReal(value);
			_radius = GetRelativeRadiusToReal (value); }
	}
	private float _radius;
    /// <summary>
    /// ignoreColliders holds colliders touching the ball at a cast origin, which the hit estimate
    /// should skip. ignoreCollidersOrigin is the centroid at which that list was last collected.
    /// </summary>
    private Vector2 ignoreCollidersOrigin = default(Vector2);
    private List<Collider2D> ignoreColliders = new List<Collider2D>();

	public Vector2 direction{ get; set; }
	public Vector2 origin{ get; set; }
    
	public float GetRelativeRadiusToReal(float r)
	{
        return GameDirector.Instance.playgroundSetting.lengthOfCell / this.transform.localScale.x * r;
	}

    public struct HIT
    {
        public float distance;
        public RaycastHit2D hit;
    }

    /// <summary>
    /// Nearest predicted contact along the current path, measured from origin.
    /// </summary>
    private HIT estimatedHit;

    // Use this for initialization
    void Start () {

        SpriteRenderer c2d = gameObject.GetComponent<SpriteRenderer>();
        if (c2d != null)
        {
            Bounds bounds = c2d.sprite.bounds;
        	float lengthOfCell = GameDirector.Instance.playgroundSetting.lengthOfCell;
            // Scales the sprite so that it spans relativeRenderRatio of a cell. For example, with
            // a cell of 1 and a sprite 0.5 wide, the scale is 2 × 0.7 = 1.4.
            float ratio_x = (lengthOfCell / (bounds.extents.x * 2)) * relativeRenderRatio;
            float ratio_y = (lengthOfCell / (bounds.extents.y * 2)) * relativeRenderRatio;
            this.transform.localScale = new Vector2(ratio_x, ratio_y);

            // The final else covers every other mode string, so any unrecognised mode uses
            // stage99balls.
            if (GameDirector.Instance.GameMode == "classic")
            {
                radius = GameDirector.Instance.stage.radiusOfBall;
            }
            else if(GameDirector.Instance.GameMode == "pvp")
            {
                radius = GameDirector.Instance.stagepvp.radiusOfBall;
            }
            else if(GameDirector.Instance.GameMode == "stage")
            {
                radius = GameDirector.Instance.stagestage.radiusOfBall;
            }
            else
            {
                radius = GameDirector.Instance.stage99balls.radiusOfBall;
            }
        }
    }

	public float relativeRenderRatio = 0.7f;
	
	/// <summary>
	/// Used after each reflection: it resets origin, re-estimates the next hit, then moves the ball
	/// onto the new line.
	/// </summary>
	public void setMovement(Vector2 origin, Vector2 direction){
		this.origin = origin;
		this.direction = direction;
        SetEstimatedHit();
        AdjustCurPosition(origin, direction);
    }

    private void SetIgnoreColliders()
    {
        if (radius > 0)
        {
            int bbLayerIndex = LayerMask.NameToLayer("BallBouncingLayer");
            LayerMask BBLayerMask = 1 << bbLayerIndex;
            int bbLayerIndex2 = LayerMask.NameToLayer("BallBouncingLayer2");
            // The mask covers both BallBouncingLayer and BallBouncingLayer2.
            BBLayerMask = (1 << bbLayerIndex | 1 << bbLayerIndex2);

            RaycastHit2D[] hits = Physics2D.CircleCastAll(origin, radius, direction, Mathf.Infinity, BBLayerMask);
            for (int i = 0; i < hits.Length; i++)
            {
                // Hits at distance 0 already overlap the ball at launch; recording them stops
                // GetEstimatedCollision from reporting them as an immediate hit.
                if(hits[i].distance <= 0)
                {
                   ignoreColliders.Add(hits[i].collider);
                }
            }
        }
    }

    /// <summary>
    /// Launch entry point; unlike setMovement, it first collects the colliders overlapping the
    /// start position.
    /// </summary>
    public void setInitMovement(Vector2 origin, Vector2 direction)
    {
        this.origin = origin;
        this.direction = direction;
        SetIgnoreColliders();
        SetEstimatedHit();
        AdjustCurPosition(origin, direction);
    }

    /// <summary>
    /// Keeps the distance already travelled from the new origin but lays it along the new
    /// direction. For example, if the ball is 0.2 past the contact centroid, it ends up 0.2 along
    /// the reflected path.
    /// </summary>
    private void AdjustCurPosition(Vector2 pOrigin, Vector2 pDirection)
    {
        Vector2 curPos = gameObject.transform.position;
        float distance = (curPos - pOrigin).magnitude;
        pDirection.Normalize();
        Vector2 newDirection = distance * pDirection;
        this.gameObject.transform.position = (pOrigin + newDirection);
    }

    private void SetEstimatedHit()
    {
        // With a radius of 0 or less, the previous estimate is left unchanged.
        if (radius > 0)
        {
            RaycastHit2D hit = GetEstimatedCollision(origin, radius, direction, ignoreColliders);
            estimatedHit.distance = hit.distance;
            estimatedHit.hit = hit;
        }    
    }

    /// <summary>
    /// Returns the nearest hit with a positive distance, or a zero-distance hit that is not in
    /// ColToIgnore. Once a zero-distance hit is taken, minDistance is 0 and no positive hit can
    /// replace it. With no qualifying hit, a default RaycastHit2D with a null collider and distance
    /// 0 is returned.
    /// </summary>
    public static RaycastHit2D GetEstimatedCollision(Vector2 pOrigin, float pRadius, Vector2 pDirection, List<Collider2D> ColToIgnore)
    {
        int bbLayerIndex = LayerMask.NameToLayer("BallBouncingLayer");
        LayerMask BBLayerMask = 1 << bbLayerIndex;
        int bbLayerIndex2 = LayerMask.NameToLayer("BallBouncingLayer2");
        BBLayerMask = (1 << bbLayerIndex | 1 << bbLayerIndex2);

        RaycastHit2D[] hits = Physics2D.CircleCastAll(pOrigin, pRadius, pDirection, Mathf.Infinity, BBLayerMask);
        RaycastHit2D temp = new RaycastHit2D();
        float minDistance = Mathf.Infinity;
        for (int i = 0; i < hits.Length; i++)
        {
            if(hits[i].distance < minDistance && hits[i].distance > 0)
            {
                temp = hits[i];
                minDistance = hits[i].distance;
            }  //원 내부에 칠해진영역은 distance가 0 이 나옴. 이걸 막기위해 아래와 같이 수정
            else if(hits[i].distance == 0 && ColToIgnore.IndexOf(hits[i].collider) < 0)
            {
                temp = hits[i];
                minDistance = hits[i].distance;
            }
        }
        return temp;
    }

    /// <summary>
    /// True once the distance travelled from origin reaches the predicted hit distance. An estimate
    /// of 0, as left by a cast with no hit, makes this true on every step.
    /// </summary>
    private bool CheckPassThroughCollision()
    {
        if (direction.magnitude == 0) return false;
        Vector2 curPos = this.transform.position;
        float moveDistance = (curPos - origin).magnitude;
        float margin = 0;
        bool isPassCollision = moveDistance >= estimatedHit.distance + margin;
        return isPassCollision;
    }

	void FixedUpdate(){
        if (!bReturning)
        {
            if (direction.magnitude != 0)
            {
                float ballVelocity = 0;
                if (GameDirector.Instance.GameMode == "classic")
                {
                    ballVelocity = GameDirector.Instance.stage.velocityOfBalls;
                }
                else if(GameDirector.Instance.GameMode == "pvp")
                {
                    ballVelocity = GameDirector.Instance.stagepvp.velocityOfBalls;
                }
                else if(GameDirector.Instance.GameMode == "stage")
                {
                    ballVelocity = GameDirector.Instance.stagestage.velocityOfBalls;
                }
                else
                {
                    
                    ballVelocity  = GameDirector.Instance.stage99balls.velocityOfBalls;
                }
                // direction is not normalised here, so its length scales the speed.
                transform.Translate(direction * Time.deltaTime * ballVelocity);

                CheckEstimatedCollisionEnter2D();
                
                if (!GameDirector.Instance.playgroundSetting.boundFullArea.Contains(this.transform.position))
                {
                    BallReturnStart();
                }
                else if(this.transform.position.y < GameDirector.Instance.playgroundSetting.boundPlayArea.min.y
                         && bTrunOffBounce == false && isBounce == false)
                {
                    //한번도 바운스 된게 없으면, 바운드를 안시키고 바로 지우기
                    if(direction.y < 0)
                    {
                        BallReturnStart();
                    }
                }
            }
        }
        else
        {
            UpdateBallReturn();
        }
	}

    /// <summary>
    /// When the ball has reached the estimate, it casts again from the same origin. If the new
    /// distance agrees within 0.01, the contact is treated as real and reflected. Otherwise the
    /// estimate is replaced, and the ball keeps moving until it reaches the new distance.
    /// </summary>
    private void CheckEstimatedCollisionEnter2D()
    {
        if (CheckPassThroughCollision())
        {
            RaycastHit2D hit = GetEstimatedCollision(origin, radius, direction, ignoreColliders);

            if(Mathf.Abs(hit.distance - estimatedHit.distance) < 0.01f)
            {
                if (hit.collider != null)
                {
                    // cage2 colliders reflect only while bounces remain; otherwise the ball passes
                    // through them.
                    if (hit.collider.tag != "cage2" || isBounce)
                        MakeCollisionReflect(hit.collider);
                }
            }
            else
            {
                estimatedHit.distance = hit.distance;
                estimatedHit.hit = hit;
            }
        }
    }

    private bool _bTrunOffBounce = false;
    /// <summary>
    /// Set when the last cage2 bounce is used up and cleared by the next reflection. While set, the
    /// ball is coloured as non-bouncing, and the early return below the play area is suppressed.
    /// </summary>
    private bool bTrunOffBounce
    {
        get { return _bTrunOffBounce; }
        set
        {
            _bTrunOffBounce = value;
            SetBallColor();
        }
    }
    private int _continuousCageBound = 0;
    /// <summary>
    /// Counts cage hits since the last brick hit. The value is mirrored into countOfCageBound only
    /// in classic and stage modes.
    /// </summary>
    private int continuousCageBound
    {
        get { return _continuousCageBound; }
        set
        {
            _continuousCageBound = value;
            if (GameDirector.Instance.GameMode == "classic")
            {
                GameDirector.Instance.stage.countOfCageBound = _continuousCageBound;
            }
            else if (GameDirector.Instance.GameMode == "stage")
            { 
                GameDirector.Instance.stagestage.countOfCageBound = _continuousCageBound;
            }
        }
    }

    private void MakeCollisionReflect(Collider2D col)
    {
        ReflectManager.ReflectInfo ri = ReflectManager.GetReflectInfo(radius, origin, direction, col, this.gameObject.transform.position, ignoreColliders);
        if (col.tag == "brick")
        {
            Brick bScript = col.gameObject.GetComponent<Brick>();
            // hitPos is the normal scaled by minus the cosine of the angle between reflect and
            // normal. A head-on hit (angle 0) gives -normal; a 90° graze gives a zero vector.
            Vector2 hitPos = (-1)*Mathf.Cos(Mathf.Deg2Rad*Vector2.Angle(ri.reflect, ri.normal))*ri.normal;
            bScript.Hit(damage, hitPos);
            continuousCageBound = 0;
        }else if (col.tag == "cage")
        {
            AudioSource src = col.gameObject.GetComponent<AudioSource>();
            if (src != null && !GameDirector.Instance.asset.isSoundOff)
            {
                src.Play();
            }
            continuousCageBound++;
        }
        // A new contact point starts a fresh ignore list. At the same centroid, for example a
        // corner touching two colliders, the list accumulates so that the next cast skips both.
        if(!ignoreCollidersOrigin.Equals(ri.centroid))
        {
            ignoreColliders.Clear();
        }
        ignoreCollidersOrigin = ri.centroid;
        ignoreColliders.Add(col);
        setMovement(ri.centroid, ri.reflect);

        // Cleared before CallBouncing runs. With SetBouncy(1), the first cage2 hit drops the count
        // to 0 and sets the flag, and the next reflection clears the flag and zeroes the bounces.
        if(bTrunOffBounce == true)
        {
            bTrunOffBounce = false;
            setNoBouncy();
        }
        if (isBounce)
        {
            if(col.tag == "cage2")
            {
                CallBouncing();
                if (!isBounce)
                {
                    bTrunOffBounce = true;
                }
            }
        }

        iRef++;

        logs.Add(string.Format("[{0}][{1}] {2}, esHit.dis:{3} esHit.col:{4} \n", id, iRef, ri.ToString(), estimatedHit.hit.distance, estimatedHit.hit.collider));
        logs.Add(string.Format("[{0}][{1}] bTurnOff:{2}, isBounce:{3}\n", id, iRef, bTrunOffBounce, isBounce));

        // Re-checks at once, so that several contacts within one physics step are all resolved
        // when the remaining travel already passes the next estimate.
        CheckEstimatedCollisionEnter2D();
    }

    List<string> logs = new List<string>();
    private void printLogs()
    {
        string str = string.Empty;
        for (int i = 0; i < logs.Count; i++)
        {
            str += logs[i];
        }
    }

    private bool bReturning = false;
    private Vector2 returnPos;
    private Vector2 returnDir;
    private void UpdateBallReturn()
    {
        if (bReturning)
        {
            Vector2 dir = new Vector2(returnPos.x - this.transform.position.x, returnPos.y - this.transform.position.y);
            dir.Normalize();
            // A zero vector means the ball is exactly at returnPos. A negative dot product with
            // the previous step means it has overshot. Either way, it snaps to the target and
            // finishes.
            if (dir.magnitude == 0 || Vector2.Dot(dir, returnDir) < 0)
            {
                this.transform.position = returnPos;
                BallReturnEnd();
            }
            else
            {
                float speed = 0;
                if(GameDirector.Instance.GameMode == "classic")
                {
                    speed = GameDirector.Instance.stage.velocityOfBalls;
                }
                else if(GameDirector.Instance.GameMode == "pvp")
                {
                    speed = GameDirector.Instance.stagepvp.velocityOfBalls;
                }
                else if (GameDirector.Instance.GameMode == "stage")
                {
                    speed = GameDirector.Instance.stagestage.velocityOfBalls;
                }
                else
                {
                    speed = GameDirector.Instance.stage99balls.velocityOfBalls;
                }
                this.transform.Translate(dir * Time.deltaTime * speed);
                // Stored so that the next step can detect an overshoot; it starts as a zero
                // vector, which gives a dot product of 0 and so never ends the return on the first
                // step.
                returnDir = dir;
            }
        }
    }

    private void BallReturnStart()
    {
        // Guards against restarting a return that is already under way.
        if (!bReturning)
        {
            // Drops the ball to the bottom of the play area at its current x, clamped 0.1 inside
            // the side edges. The stage supplies the point to glide to.
            Vector2 bottomPos = new Vector2(this.transform.position.x, GameDirector.Instance.playgroundSetting.boundPlayArea.min.y);
            if (bottomPos.x < GameDirector.Instance.playgroundSetting.boundPlayArea.min.x)
                bottomPos.x = GameDirector.Instance.playgroundSetting.boundPlayArea.min.x + 0.1f;
            else if (bottomPos.x > GameDirector.Instance.playgroundSetting.boundPlayArea.max.x)
                bottomPos.x = GameDirector.Instance.playgroundSetting.boundPlayArea.max.x - 0.1f;
            if (GameDirector.Instance.GameMode == "classic")
            {
                returnPos = GameDirector.Instance.stage.BallReturnStart(id, bottomPos);
            }
            else if(GameDirector.Instance.GameMode == "pvp")
            {
                returnPos = GameDirector.Instance.stagepvp.BallReturnStart(id, bottomPos);
            }
            else if (GameDirector.Instance.GameMode == "stage")
            {
                returnPos = GameDirector.Instance.stagestage.BallReturnStart(id, bottomPos);
            }
            else
            {
                returnPos = GameDirector.Instance.stage99balls.BallReturnStart(id, bottomPos);
            }

            this.transform.position = bottomPos;
            bReturning = true;
        }
    }

    /// <summary>
    /// Notifies the stage for this id, then destroys the ball's GameObject.
    /// </summary>
    private void BallReturnEnd()
    {
        if (GameDirector.Instance.GameMode == "classic")
        {
            GameDirector.Instance.stage.BallReturnEnd(id);
        }
        else if(GameDirector.Instance.GameMode == "pvp")
        {
            GameDirector.Instance.stagepvp.BallReturnEnd(id);
        }
        else if (GameDirector.Instance.GameMode == "stage")
        {
            GameDirector.Instance.stagestage.BallReturnEnd(id);
        }
        else
        {
            GameDirector.Instance.stage99balls.BallReturnEnd(id);
        }

        bReturning = false;
        printLogs();
        Destroy(this.gameObject);
    }
}

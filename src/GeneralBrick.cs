/*
 * Bricks on the playfield get a unique id, a grid cell, a hit counter (duration) and an optional
 * floating number label on a canvas. Hit lowers duration, spawns a hit effect and raises the hit
 * events; when duration first reaches zero, ClearBrick plays the explosion and hands the brick to
 * the active stage object for removal. If the stage does not take it, Remove destroys it directly.
 * Per-brick and shared static counters limit how many hit effects and sounds run at once, and
 * Update steps an optional fade toward grey started by ChangeColorToGrey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GeneralBrick : BrickAdjustment
{
	/// <summary>
	/// Shared by every brick; GetID pre-increments it, so the first id handed out is 1 and each
	/// constructed brick gets the next one.
	/// </summary>
	static int _idGen = 0;
	protected int _id;
	protected static int GetID()
	{
		return ++_idGen;
	}

	/// <summary>
	/// -1 means the coordinate is still unset; the x and y setters substitute 0 for an unset
	/// partner coordinate when placing the brick.
	/// </summary>
	int _x = -1;
	int _y = -1;

	protected string canvasName { get; set;}

	public GeneralBrick () {
		this.id = GetID();
		// CreateNotation looks up a GameObject with this name and parents the label under it.
		this.canvasName = "CanvasBrickDuration";
	}

	public int id {
		get {
			return this._id;
		}
		private set {
			this._id = value;
		}
	}

	public int x {
		get {
			return this._x;
		}
		set {
			this._x = value;
			// The vertical position set here is replaced two lines below, so the unset-y fallback
			// only affects the x taken from the cell centre.
			var _y = (this._y == -1) ? 0 : this._y;
			transform.position = GameDirector.Instance.playgroundSetting.getBoundsCell(this._x, _y).center;
			// Setting x takes its vertical coordinate from getBoundsCellY for the column rather
			// than from the cell centre, unlike the y setter, which uses the full cell centre.
			transform.position = new Vector2 (transform.position.x, GameDirector.Instance.playgroundSetting.getBoundsCellY (this._x));

            // notation pos
            if (isNotation && TextNotation != null)
            {
                TextNotation.transform.position = transform.position + notationDelta;
            }
		}
	}

	public int y {
		get {
			return this._y;
		}
		set {
			this._y = value;
			var _x = (this._x == -1) ? 0 : this._x;
			transform.position = GameDirector.Instance.playgroundSetting.getBoundsCell (_x, this._y).center;

            // notation pos
            if (isNotation && TextNotation != null)
            {
                TextNotation.transform.position = transform.position + notationDelta;
            }
        }
	}

	public GameObject TextNotation{ get; set; }

	/// <summary>
	/// Offset from the brick to its label; CreateNotation replaces it for the four corner
	/// RenderGroup tags, and both coordinate setters and ChangeNotation reapply it.
	/// </summary>
	public Vector3 notationDelta = new Vector3(-0.01f, -0.01f, 0);

    // notation option
    protected bool isNotation = false;
	public GameObject TextNotationPref;

	#region duration

	int _duration;
	/// <summary>
	/// Set before ClearBrick runs, so further damage on a brick already at or below zero does not
	/// clear it a second time.
	/// </summary>
	bool _isCleared = false;
	public int duration {
		get {
			return this._duration;
		}
		set {
			this._duration = value;
			if (this.duration <= 0 && !this._isCleared) {
				this._isCleared = true;
				ClearBrick ();
			}

            // Runs on every assignment, including the one that cleared the brick, so the label
            // shows zero or a negative value.
            ChangeNotation (this._duration.ToString());
		}
	}

	protected virtual void ClearBrick()
	{
		if (this.explorsionPrefs != null && this.explorsionPrefs.Length > 0) {
            // Scaling by 0.99 keeps the index below the length even when Random.value returns 1:
            // with 3 prefabs, 1 × 0.99 × 3 = 2.97 gives index 2.
            GameObject exps = explorsionPrefs[(int)(UnityEngine.Random.value * 0.99f * explorsionPrefs.Length)];
            GameDirector.Instance.CreatePrefUntil(exps, (Vector2)transform.position, 2f, null);
        }

        if (soundExplosion != null)
        {
            GameDirector.Instance.PlaySound(soundExplosion, UnityEngine.Random.value * 0.1f);
        }

        // BrickCleared is raised before the stage removes the brick, so handlers still find it
        // registered.
        OnBrickCleared(EventArgs.Empty);

        // remove from place holder dictionary
        bool bCleared = false;
		// Any mode other than classic, pvp or stage falls through to stage99balls.
		if (GameDirector.Instance.GameMode == "classic") {
			bCleared = GameDirector.Instance.stage.RemoveBrick (this.id);
		} else if (GameDirector.Instance.GameMode == "pvp") {
			bCleared = GameDirector.Instance.stagepvp.RemoveBrick (this.id);
		} else if (GameDirector.Instance.GameMode == "stage") {
            bCleared = GameDirector.Instance.stagestage.RemoveBrick(this.id);
        } else {
            bCleared = GameDirector.Instance.stage99balls.RemoveBrick(this.id);
        }

		// try remove this object if it isn't synchronized to plcae holder dictionary
		if (!bCleared)
		{
			Remove ();
		}
	}

    public void Remove()
    {
        if (isNotation)
        {
            Destroy(this.TextNotation);
        }
        // Unity destroys the object at the end of the frame, so BrickDestroyed handlers below can
        // still read it.
        Destroy(gameObject);

        OnBrickDestroyed(EventArgs.Empty);
    }

    
    /// <summary>
    /// Static, so the sound cap is shared by all bricks; the per-brick countHitCount caps effects
    /// on this brick only. Both checks use &lt;=, so up to 11 sounds and 6 effects can be active.
    /// </summary>
    static int countHitSound = 0;
    int countHitCount = 0;
    const int LIMIT_HITOBJ_SOUND = 10;
    const int LIMIT_HITOBJ_COUNT = 5;
    #endregion

    #region hit
    public virtual void MoveUp()
    {
        // The MoveAnimator child animates the visual to the cell one row up; _x is changed
        // directly, not through the x setter, so the transform and label are not repositioned
        // here.
        Transform groupMove = transform.Find("MoveAnimator");
        if (groupMove != null)
        {
            Vector2 targetPos = GameDirector.Instance.playgroundSetting.getBoundsCell(this.x-1, this.y).center;
            groupMove.GetComponent<BrickAnimatorPlayerMove>().Play(targetPos);
        }
        _x--;
    }

    public virtual void MoveDown()
    {
        // Same as MoveUp but toward x + 1.
        Transform groupMove = transform.Find("MoveAnimator");
        if (groupMove != null)
        {
            Vector2 targetPos = GameDirector.Instance.playgroundSetting.getBoundsCell(this.x+1, this.y).center;
            groupMove.GetComponent<BrickAnimatorPlayerMove>().Play(targetPos);
        }
        _x++;
    }
    protected GameObject GetHitPref()
    {
        if (hitPref != null) return hitPref;
        if (hitPrefs.Length <= 0) return null;

        int idx = (UnityEngine.Random.value * 0.99f <= 0.1f) ? 0 : 1;
        return hitPrefs[idx];
    }
    public virtual void Hit(int damage)
    {
        // Goes through the duration setter, so a lethal hit clears the brick before the effect
        // check below.
        this.duration -= damage;

        GameObject cHitPref = GetHitPref();
        // No hit effect is spawned once the brick is at or below zero, since the explosion from
        // ClearBrick replaces it.
        if (cHitPref != null && this.duration > 0)
        {
            // create effect
            // if has rendergroup,effect object is created under rendergroup for the different z
            if (transform.Find("RenderGroup") != null)
            {
                StartCoroutine(CreateHitPref(cHitPref));
            }
            else
            {
                GameDirector.Instance.CreatePrefUntil(cHitPref, (Vector2)transform.position, 0.25f, null);
            }
        }

        // Raised on every hit, including the one that cleared the brick, and after BrickCleared in
        // that case.
        OnBrickHit(EventArgs.Empty);
    }

    IEnumerator CreateHitPref(GameObject hitPrefTemp)
    {
		// Over the limit the coroutine ends without spawning anything; the counter drops again
		// when a spawned effect reports Destroyed.
		if (countHitCount <= LIMIT_HITOBJ_COUNT) {
			countHitCount++;

			var hiteffect = Instantiate (hitPrefTemp, gameObject.transform.position, Quaternion.identity);
            if (hiteffect != null)
            {
                BrickHitPref hitprefCode = hiteffect.GetComponent<BrickHitPref>();
                if (hitprefCode != null)
                {
                    hitprefCode.Destroyed += OnHitPrefDestoryed;

                    // Effects start muted; only while global sound is on and the shared sound
                    // count is within its cap does one play audio and get marked unmuted, so
                    // OnHitPrefDestoryed can decrement the sound counter.
                    hitprefCode.isSoundOff = true;
                    AudioSource audioHitPref = hiteffect.GetComponent<AudioSource>();
                    if (audioHitPref != null && GameDirector.Instance.asset.isSoundOff == false && countHitSound <= LIMIT_HITOBJ_SOUND)
                    {
                        countHitSound++;
                        hitprefCode.isSoundOff = false;
                        audioHitPref.Play();
                    }
                }

                // Parenting under RenderGroup at local (0, 0) keeps the effect on the render
                // group's z, and the effect is destroyed after 0.25 s.
                hiteffect.transform.SetParent(gameObject.transform.Find("RenderGroup"));
                hiteffect.transform.localPosition = new Vector2(0, 0);
                yield return new WaitForSeconds(0.25f);
                Destroy(hiteffect);
            }
		}
        
    }

    void OnHitPrefDestoryed(object sender, EventArgs e)
    {
        BrickHitPref sHitpref = (BrickHitPref)sender;
        // Only effects that actually played sound were counted in countHitSound, so only those
        // give their slot back.
        if (sHitpref.isSoundOff == false)
        {
            countHitSound--;
        }
        countHitCount--;
    }
    #endregion

    /// <summary>
    /// The direction is ignored here; overrides can use it.
    /// </summary>
    public virtual void Hit(int damage, Vector2 dir)
    {
        this.Hit (damage);
    }

    protected void CreateNotation()
    {
        Vector3 scaleNotation = new Vector3(1f, 1f, 1f);
        Transform groupRender = transform.Find("RenderGroup");
        float delta = 0.8f;
        if (groupRender != null)
        {
            // Each corner tag moves the label toward that corner and shrinks it to 0.8; any other
            // tag keeps the default delta and full scale.
            switch (groupRender.tag)
            {
                case "brick_lb":
                    this.notationDelta = new Vector3(-0.15f, -0.2f, 0);
                    scaleNotation = Vector3.one * delta;
                    break;
                
                case "brick_lt":
                    this.notationDelta = new Vector3(-0.15f, 0.14f, 0);
                    scaleNotation = Vector3.one * delta;
                    break;

                case "brick_rt":
                    this.notationDelta = new Vector3(0.15f, 0.14f, 0);
                    scaleNotation = Vector3.one * delta;
                    break;

                case "brick_rb":
                    this.notationDelta = new Vector3(0.15f, -0.2f, 0);
                    scaleNotation = Vector3.one * delta;
                    break;
            }
            
        }

        if (this.isNotation && this.TextNotationPref != null)
        {
            this.TextNotation = Instantiate(this.TextNotationPref, transform.position + notationDelta, Quaternion.identity);
            // The 0.8 corner factor also scales z, which ChangeNotation later uses as the
            // reference for x and y, so the corner shrink survives every relabel.
            this.TextNotation.transform.localScale = Vector3.Scale(
                                                        this.TextNotation.transform.localScale
                                                        , scaleNotation);

            GameObject goParent = GameObject.Find(this.canvasName);
            if (goParent != null)
            {
                // With worldPositionStays false the label keeps its local values under the canvas;
                // ChangeNotation sets its world position again on each update.
                this.TextNotation.transform.SetParent(goParent.transform, false);
            }
        }
    }

    protected void ChangeNotation(string notation)
    {
        if (isNotation && this.TextNotation != null)
        {
            Text textComp = TextNotation.GetComponent<Text>();
            Outline outline = TextNotation.GetComponent<Outline>();
            textComp.text = notation;
            TextNotation.transform.position = transform.position + notationDelta;

            // two digits
            if (outline != null &&
                GameDirector.Instance.playgroundSetting.countOfColumns > 10)
            {
                outline.effectDistance = new Vector2(0.018f, 0.018f);
                outline.effectColor = new Color(0f, 0f, 0f, 0.7f);
            }

            // two digits and stage
            float delta = 1;
            if (TextNotation.tag == "brick_dur_sq")
            {
                outline.effectDistance = new Vector2(0.01f, 0.01f);
            }
            // x and y are recomputed from z rather than from their current values, so repeated
            // updates never compound. For example, with z = 0.8 from a corner brick, "1000" gives
            // 0.8 × 0.7 = 0.56 and "99" gives 0.8.
            if (notation.Length >= 4)
            {
                Vector3 s = TextNotation.transform.localScale;
                delta = 0.7f;
                s.x = s.z * delta;
                s.y = s.z * delta;
                TextNotation.transform.localScale = s;
            }
            else if (notation.Length >= 3)
            {
                Vector3 s = TextNotation.transform.localScale;
                delta = 0.85f;
                s.x = s.z * delta;
                s.y = s.z * delta;
                TextNotation.transform.localScale = s;
            }
            else
            {
                Vector3 s = TextNotation.transform.localScale;
                s.x = s.z * delta;
                s.y = s.z * delta;
                TextNotation.transform.localScale = s;
            }
            
        }
    }
    #region sound destructio option

    public GameObject hitPref;
    public GameObject[] hitPrefs;

    public GameObject[] explorsionPrefs;
    
    public AudioClip soundExplosion;
	#endregion

    #region grey option

    /// <summary>
    /// Seconds accumulated since the last greying step; a step runs once it exceeds
    /// greyingFrequency (0.05 s).
    /// </summary>
    float deltaSum; 
	const float greyingFrequency = 0.05f;
	int greyingStep;
	const int greyingStepMax = 10;
	bool isGreying;
	Color greyFrom = Color.white;
	Color greyTo = Color.grey;

    #endregion

    #region event handler

    /// <summary>
    /// Lets OnBrickHit raise BrickFirstHit once per brick, before that hit's BrickHit.
    /// </summary>
    bool IsFirstHit;

    public event EventHandler BrickFirstHit;
    public virtual void OnBrickFirstHit(EventArgs e)
    {
        EventHandler handler = BrickFirstHit;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    public event EventHandler BrickHit;
    public virtual void OnBrickHit(EventArgs e)
    {
        // first hit handler
        if (!IsFirstHit)
        {
            OnBrickFirstHit(EventArgs.Empty);
            IsFirstHit = true;
        }

        // hit handler
        EventHandler handler = BrickHit;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    public event EventHandler BrickDestroyed;
    public virtual void OnBrickDestroyed(EventArgs e)
    {
        EventHandler handler = BrickDestroyed;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    public event EventHandler BrickCleared;
    public virtual void OnBrickCleared(EventArgs e)
    {
        EventHandler handler = BrickCleared;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    void ClearAllEvent()
    {
        BrickFirstHit = null;
        BrickHit = null;
        BrickDestroyed = null;
        BrickCleared = null;
    }
    #endregion

    protected void OnDestroy()
	{
        // Drops all subscribers so handlers are no longer referenced through this brick.
        ClearAllEvent();
    }

    protected void Awake()
    {
        base.Awake();

        // Runs after the base setup so the label sees whatever tags and fields that setup leaves.
        CreateNotation();
    }

    protected void Update()
	{
        if (isGreying) {
			if (deltaSum > greyingFrequency) {
				deltaSum = 0;

				// The step is incremented before the first colour, so the blend runs from t = 0.2
				// + 0.8 × 1/10 = 0.28 up to 1.0 at step 10, then keeps reapplying the final colour
				// every 0.05 s.
				if (greyingStep < greyingStepMax) {
					greyingStep++;
				}

				SetBrickColor(Color.Lerp(greyFrom, greyTo, 0.2f + 0.8f * greyingStep / greyingStepMax));
			}

			deltaSum += Time.deltaTime;
		}
    }

	public void ChangeColorToGrey(bool bGrey)
	{
		if (bGrey) {
			// The fade starts from the brick's current colour and ends at a random shade between
			// grey and light grey (0.9).
			greyFrom = GetBrickColor ();
			greyTo = Color.Lerp (Color.grey, new Color (0.9f, 0.9f, 0.9f), UnityEngine.Random.value);

			greyingStep = 0;
			// Greying begins after a random delay of up to one second, so bricks do not turn grey
			// in unison.
			StartCoroutine (_TurnGreyStart ());
		} else {
			isGreying = false;
			// Turning grey off restores colour through the overridable DrawColor, which defaults
			// to white.
			DrawColor ();
		}
	}

	IEnumerator _TurnGreyStart()
	{
		yield return new WaitForSeconds (UnityEngine.Random.value * 1f);
		isGreying = true;
	}

    #region color

    public virtual void DrawColor()
    {
        SetBrickColor(Color.white);
    }

    public void SetBrickColorExtern(Color clr)
    {
        SetBrickColor(clr);
    }
    public Color GetBrickColorExtern()
    {
        return GetBrickColor();
    }

    protected virtual void SetBrickColor(Color clr)
	{
		// Renderer lookup order is a SpriteRenderer under RenderGroup, otherwise the first one on
		// this object or its children, then the object's own; GetBrickColor uses the same order so
		// reads and writes hit the same sprite.
		Transform groupRender = transform.Find ("RenderGroup");
		SpriteRenderer spRenderer;
		if (groupRender != null) {
			spRenderer = groupRender.GetComponentInChildren<SpriteRenderer> ();
		} else {
			spRenderer = GetComponentInChildren<SpriteRenderer> ();
		}
        if (spRenderer == null)
        {
            spRenderer = GetComponent<SpriteRenderer>();
        }

		if ( spRenderer != null )
		{
			spRenderer.color = clr;
		}
	}

    protected virtual Color GetBrickColor()
    {
        Transform groupRender = transform.Find("RenderGroup");
        SpriteRenderer spRenderer;
        if (groupRender != null)
        {
            spRenderer = groupRender.GetComponentInChildren<SpriteRenderer>();
        }
        else
        {
            spRenderer = GetComponentInChildren<SpriteRenderer>();
        }
        if (spRenderer == null)
        {
            spRenderer = GetComponent<SpriteRenderer>();
        }

        if (spRenderer != null)
        {
            return spRenderer.color;
        }
        // White is returned when no SpriteRenderer is found, matching DrawColor's default.
        return Color.white;
    }
	#endregion


	public void ShowPin()
	{
		// Does nothing on bricks without a RenderGroup/brick_pin child.
		Transform groupBrickPin = transform.Find ("RenderGroup/brick_pin");
		if (groupBrickPin != null) {
			groupBrickPin.gameObject.SetActive (true);
		}
	}
}

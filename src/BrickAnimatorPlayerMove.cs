/*
 * Drives a brick's appear and move animations step by step. The component sits under the brick,
 * hides the parent by zeroing its scale on Awake, and starts its Animator at a random point so
 * bricks are not in step. OnHitAnimationAt receives a step number. During the appear phase each
 * step spins the parent by 12 degrees, and step 60 restores rotation and scale, freezes the
 * Animator and switches to move mode. In move mode each step places the parent between startpos
 * and destination according to this object's z position, and step 60 snaps it to the destination.
 * The brick's text notation is kept aligned with the parent throughout.
 */
using UnityEngine;

public class BrickAnimatorPlayerMove : MonoBehaviour
{
    GameObject notationToFollow;

    int id;


    private float timeDelta;

    Vector2 destination;
    Vector2 startpos;

    float magX;
    float magY;
    bool bPlayStart = true;
    bool bPlayLogic;

    Vector3 oriLocalScale;
    Vector3 oriTextNotationScale;
    private void Awake()
    {
        // Saved before zeroing so the appear sequence can restore the brick's real size.
        oriLocalScale = transform.parent.localScale;
        transform.parent.localScale = new Vector3(0, 0, 0);
    }


    void Start()
    {
        id = (int)(Random.value * 10);

        // GetComponentInParent starts at the parent itself; if nothing is found, a GeneralBrick on
        // this object is used.
        GeneralBrick parentGB = transform.parent.GetComponentInParent<GeneralBrick>();
        if (parentGB == null)
        {
            parentGB = GetComponent<GeneralBrick>();
        }
        if (parentGB != null)
        {
            notationToFollow = parentGB.TextNotation;
            if (notationToFollow != null)
            {
                // Saved so the notation's scale can be put back when the appear sequence finishes.
                oriTextNotationScale = notationToFollow.transform.localScale;
            }
        }
        startpos = transform.parent.position;

        PlayAppear();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Arms OnHitAnimationAt, which ignores steps until this has run. It also resets this object's
    /// world position to the origin, so its z starts at 0 for the move interpolation.
    /// </summary>
    private void PlayInit()
    {
        bPlayLogic = true;
        transform.position = new Vector3(0, 0, 0);
    }

    public void PlayAppear()
    {

        Animator ani = GetComponent<Animator>();
        if (ani != null)
        {
            PlayInit();

            AnimatorStateInfo info = ani.GetCurrentAnimatorStateInfo(0);
            ani.speed = 1;

            // Normalized start time is 0 to 0.5 normally. In brickart and challenge it is 0.5 to 1
            // for plain bricks and 0.3 to 1 for items, so those start further in.
            float percentFlag = Random.value * 0.5f;

            if (GameDirector.Instance.GameMode == "brickart" || GameDirector.Instance.GameMode == "challenge")
            {
                if (transform.parent.tag == "brick")
                {
                    percentFlag = 0.5f + Random.value*0.5f;
                }
                else
                {
                    percentFlag = 0.3f + Random.value * 0.7f;
                }
                
            }
            // Restarts the current state of layer 0 at that normalized time.
            ani.Play(info.fullPathHash, 0, percentFlag);
        }
    }

    public void Play(Vector2 des)
    {
        Animator ani = GetComponent<Animator>();
        if (ani != null)
        {
            startpos = transform.parent.position;
            destination = des;

            // Each unit of z moves one tenth of the offset. Startpos (0,0) and destination (2,1)
            // give magX 0.2 and magY 0.1, so z 5 places the brick at (1, 0.5) and z 10 at the
            // destination.
            Vector2 newdes = destination - startpos;
            magX = newdes.x / 10;
            magY = newdes.y / 10;

            PlayInit();

            AnimatorStateInfo info = ani.GetCurrentAnimatorStateInfo(0);
            ani.speed = 1;
            // Uses a smaller random offset (0 to 0.15) than the appear animation.
            ani.Play(info.fullPathHash, 0, Random.value * 0.15f);
        }
    }


    void OnHitAnimationAt(int i)
    {
        if (!bPlayLogic)
            return;

        // bPlayStart stays true until the appear sequence reaches step 60; after that every step
        // is treated as movement.
        if (bPlayStart)
        {
            PlayAppearTimeStamp(i);
        }
        else
        {
            PlayMovTimeStamp(i);
        }
    }

    void PlayAppearTimeStamp(int i)
    {

        if (i == 60)
        {
            // Final appear step: undo the accumulated spin, ensure full size, freeze the Animator
            // and hand over to move mode.
            transform.parent.rotation = Quaternion.identity;
            transform.parent.localScale = oriLocalScale;
            Animator ani = GetComponent<Animator>();
            ani.speed = 0;
            bPlayStart = false;
            AlignNotationRotation();
            AlignNotationPos();
            if (notationToFollow != null)
            {
                notationToFollow.transform.localScale = oriTextNotationScale;
            }
                
        }
        else
        {
            // Every other step spins by 12 degrees and restores the saved scale, so the brick
            // becomes visible on the first step it receives.
            transform.parent.Rotate(new Vector3(0, 0, 12));
            if (transform.parent.localScale != oriLocalScale)
            {
                transform.parent.localScale = oriLocalScale;
            }
            AlignNotationRotation();
        }

    }

    void PlayMovTimeStamp(int i)
    {
        if (i == 60)
        {
            //合理のかもしれない、実際は時々ずれる
            transform.parent.position = destination;  
            Animator ani = GetComponent<Animator>();
            ani.speed = 0;
            bPlayStart = false;
        }
        else
        {
            // Only x and y are interpolated; the parent's z is set to 0.
            transform.parent.position = new Vector3(magX * this.transform.position.z + startpos.x
                , magY * this.transform.position.z + startpos.y, 0);
        }

        AlignNotationPos();
    }

    public void AlignNotationPos()
    {
        if (notationToFollow != null)
        {
            // notationDelta is read from the parent's GeneralBrick, so the parent needs one
            // whenever a notation is being followed.
            notationToFollow.transform.position = transform.parent.position
                + transform.parent.GetComponent<GeneralBrick>().notationDelta;
        }
    }

    public void AlignNotationRotation()
    {
        if (notationToFollow != null)
        {
            // Centres the notation on the brick without the delta and copies its rotation, so the
            // text spins with the brick during the appear steps.
            notationToFollow.transform.position = transform.parent.position;
            notationToFollow.transform.rotation = transform.parent.rotation;
        }
    }
}

/*
 * Drives a brick's hit animation. Start freezes the Animator at speed 0; Play stores a hit
 * direction and restarts the current state from its beginning at speed 2.5. OnHitAnimationAt moves
 * the parent render group along that direction, scaled by this object's world z, and then puts the
 * notation back over the parent.
 */
using UnityEngine;

//アニメーションを開始
public class BrickRenderGroupAnimatorPlayer : MonoBehaviour
{
    private GameObject notationToFollow = null;
    private float timeDelta;
    private Vector2 direction;
    private int offset;
    //Brick Position Delta
    private float delta = 0.12f;

    // Start is called before the first frame update
    void Start()
    {
        // The search begins at the parent, so the brick is looked for at the parent or above, not
        // on this object first.
        GeneralBrick parentBlock = this.transform.parent.GetComponentInParent<GeneralBrick>();
        if (parentBlock == null) parentBlock = GetComponent<GeneralBrick>();

        if (parentBlock != null)
        {
            notationToFollow = parentBlock.TextNotation;
        }

        //最初は動かないようにする
        Animator animator = GetComponent<Animator>();
        animator.speed = 0;
        if(animator != null)
        {
            // 停止している場合再生する
            AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
            animator.Play(state.fullPathHash, 0);
        }

    }

    void Update()
    {

    }

    public void Play(Vector2 dir) {
        Animator pattern1_animator = this.GetComponent<Animator>();
        // Inactive objects are skipped, and direction keeps its old value.
        if (pattern1_animator != null && pattern1_animator.gameObject.activeSelf) {
            direction = dir;
            AnimatorStateInfo state = pattern1_animator.GetCurrentAnimatorStateInfo(0);

            pattern1_animator.speed = 2.5f;
            pattern1_animator.Play (state.fullPathHash, 0, 0.0f);
        }
    }

    private void OnHitAnimationAt(int i) {
        // The local offset is delta × world z × direction. For example, z 2 and direction (1,0)
        // put the parent at local (0.24, 0, 0). Before any Play, direction is zero, so the parent
        // sits at its local origin.
        this.transform.parent.localPosition =  new Vector3(delta * this.transform.position.z * direction.x ,delta * this.transform.position.z * direction.y, 0);
        AlignNotationPos();
    }

    //現在のビジュアル表示位置を更新する
    public void AlignNotationPos() {
        if (notationToFollow != null) {
            notationToFollow.transform.position = this.transform.parent.position + this.transform.parent.GetComponentInParent<GeneralBrick>().notationDelta;
        }
    }
}

/*
 * Keeps the owning brick's text notation object at this render group's position plus the brick's
 * notationDelta. It also has a helper that restarts an Animator's current state at a random time.
 */
using UnityEngine;

//ブロックの表示グループのアニメーション
public class BrickRenderGroup : MonoBehaviour
{
    private GameObject notationToFollow = null;

    // Start is called before the first frame update
    void Start()
    {
        GeneralBrick parentBlock = GetComponentInParent<GeneralBrick>();
        if (parentBlock == null) parentBlock = GetComponent<GeneralBrick>();

        if (parentBlock != null)
        {
            // Cached once in Start, so a notation object swapped on the brick later is not
            // followed.
            notationToFollow = parentBlock.TextNotation;
        }
    }

    void PlayFirstAniRandomly(Animator ani) {
        if (ani == null) return;
        AnimatorStateInfo state = ani.GetCurrentAnimatorStateInfo(0);
        float time = Random.Range(0.0f, state.length);
        ani.Play (state.fullPathHash, 0, time);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //現在のビジュアル表示位置を更新する
    public void AlignNotationPos() {
        if (notationToFollow != null) {
            // The position is recomputed from the current transform each call, so the call must be
            // repeated after the group moves.
            notationToFollow.transform.position = this.gameObject.transform.position + this.gameObject.transform.GetComponentInParent<GeneralBrick>().notationDelta;
        }
    }


}

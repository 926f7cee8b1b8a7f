using UnityEngine;

public class UIButtonSnsStar : MonoBehaviour {

    private Transform tranFB;
    private Transform tranStar;
    private Transform tranBubble;

    public readonly string SNS = "sns";
    public readonly string STAR = "star";

    public string ButtonType { get; private set; }

    // Use this for initialization
    void Start () {

        // Children are looked up by name; a missing child leaves the field null, which setImage
        // checks before each use.
        tranFB = transform.Find("facebook_hand");
        tranStar = transform.Find("star");
        // The bubble is a sibling found through the parent transform.
        tranBubble = transform.parent.Find("ImageFBbubble");

        // Runs after the lookups because setImage toggles the objects they found.
        CheckButtonState();
    }

    public void CheckButtonState()
    {
        if(GameDirector.Instance.asset.isGetRewardFacebook == true && GameDirector.Instance.asset.isShowStarPopup == false)
        {
            ButtonType = SNS;
        }
        else
        {
            ButtonType = SNS;
        }

        // setImage reads ButtonType, so it must follow the assignment.
        setImage();
    }

    private void setImage()
    {
        // The two modes toggle the hand and star icons oppositely; a ButtonType matching neither
        // leaves both untouched.
        if (ButtonType == STAR)
        {
            if(tranFB != null)
            {
                tranFB.gameObject.SetActive(false);
            }
            if(tranStar != null)
            {
                tranStar.gameObject.SetActive(true);
            }
        }
        else if (ButtonType == SNS)
        {
            if(tranFB != null)
            {
                tranFB.gameObject.SetActive(true);
            }
            if(tranStar != null)
            {
                tranStar.gameObject.SetActive(false);
            }
        }

        // This method only hides the bubble; it does not reactivate it when the reward flag is
        // false.
        if(GameDirector.Instance.asset.isGetRewardFacebook == true
            && tranBubble != null)
        {
            tranBubble.gameObject.SetActive(false);
        }
    }
}

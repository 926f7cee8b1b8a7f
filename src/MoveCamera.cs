using UnityEngine;

public class MoveCamera : MonoBehaviour {
    private Vector3 mouseOrigin;    //Position of cursor when mouse dragging starts
    private bool isPanning;     //Is the camera being panned?
    public float panSpeed = 4f;     //How fast does the camera pan across the stage

    /// <summary>
    /// Moves every frame by the offset from the drag start, not from the last frame, so a held drag
    /// keeps scrolling: half a screen right gives 0.5 * 4 = 2 units per frame.
    /// </summary>
    void Update()
    {
        //When clicked (winodws = right button, touch = single touch)
        if (Input.GetMouseButtonDown(1))
        {
            //Get mouse origin
            mouseOrigin = Input.mousePosition;
            isPanning = true;
        }

        //Disable movements on button release
        if (!Input.GetMouseButton(1)) isPanning = false;

        //Handle movement
        if(isPanning)
        {
            //Grab the current mouse position on the screen
            Vector3 posNow = Camera.main.ScreenToViewportPoint(Input.mousePosition - mouseOrigin);

            //Calculate how much the camera should move based on the speed and normal time
            Vector3 move = new Vector3(posNow.x * panSpeed, posNow.y * panSpeed, 0);
            //Move the camera on it's XY plane
            transform.Translate(move, Space.Self);
        }
    }
}

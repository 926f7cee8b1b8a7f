using UnityEngine;
using RaldaNo.Lang;
public class TestTextLoader : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // The string table is loaded before lookup, and an empty argument is passed through as
        // given.
        MText.LoadStringMap(string.Empty);
        string msg =MText.GetStr( TextID.ID_99balls_info_allclear);

        Debug.Log(msg);
    }

    // Update is called once per frame
    void Update()
    {

    }
}

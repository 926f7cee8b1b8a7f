/*
 * Checks stages 21 through 40 with MapLoader.Validator once at start.
 */
using UnityEngine;

public class MapValidator : MonoBehaviour
{
    void Start()
    {
        for(int i = 21; i <= 40; ++i )
        {
            MapLoader.Validator(i);
        }
    }

    void Update()
    {
        
    }
}

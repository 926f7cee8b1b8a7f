/*
 * Gives a hit prefab a Destroyed event that OnDestroy raises once, after which all subscribers are
 * cleared.
 */
using UnityEngine;

public class BrickHitPref : MonoBehaviour {
    public bool isSoundOff = false;

    void OnDestroy()
    {
        OnDestroyed(System.EventArgs.Empty);
        Destroyed = null;
    }

    public event System.EventHandler Destroyed;

    public virtual void OnDestroyed(System.EventArgs e)
    {
        System.EventHandler handler = Destroyed;
        if (handler != null)
        {
            handler(this, e);
        }
    }
}

/*
 * Turns off every LaserSightScript under this object, inactive children included, and sets each
 * one's LineRenderer, if present, to a width of 0.075.
 */
using UnityEngine;

public class DisableLaserSights : MonoBehaviour
{
    private LineRenderer lr;

    public void DisableLS()
    {
        foreach (var ls in GetComponentsInChildren<LaserSightScript>(true))
        {
            ls.enabled = false;
            lr = ls.GetComponent<LineRenderer>();
            if (lr != null)
            {
                lr.startWidth = 0.075f;
                lr.endWidth = 0.075f;
            }
        }
    }
}

/*
 * Spins this RectTransform about its z axis at speed degrees per second, scaled by each frame's
 * time.
 */
using UnityEngine;

public class LoadingAnimator : MonoBehaviour
{

    RectTransform myTransform;

    [Tooltip("Angular Speed in degrees per seconds")]
    public float speed = 180f;

    void Awake()
    {
        myTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        myTransform.Rotate(0f, 0f, speed * Time.deltaTime);
    }
}

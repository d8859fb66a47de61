using System.Collections;
using UnityEngine;

/// <summary>
/// A targeting effect that turns itself off totalLifeTime seconds after it is turned on.
/// </summary>
public class TargetingSystemEffect : MonoBehaviour
{
    public float totalLifeTime = 1f;

    void OnEnable()
    {
        StartCoroutine(LifeTimeCor());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator LifeTimeCor()
    {
        yield return new WaitForSeconds(totalLifeTime);
        gameObject.SetActive(false);
    }
}

using UnityEngine;
using System.Collections;

/// <summary>
/// Pooled visual effect that lives for maxLifeTime and then returns to its pool. maxLifeTime is
/// often set right after spawning, so the lifetime loop reads it live.
/// </summary>
public class HitEffect : MonoBehaviour
{
    public float maxLifeTime = 1f;

    private void Awake()
    {
        FindComponents();
    }

    private void OnEnable()
    {
        StartCoroutine(Shoot());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Restarts the lifetime. An instance that was already switched off is switched on again, which
    /// starts it from the beginning.
    /// </summary>
    public void Recharge()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            return;
        }

        StopAllCoroutines();
        StartCoroutine(Shoot());
    }

    protected virtual IEnumerator Shoot()
    {
        float lifetime = 0f;
        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }
        gameObject.Recycle();
    }

    protected virtual void FindComponents()
    {
    }
}

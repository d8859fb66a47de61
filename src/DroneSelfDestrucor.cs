/*
 * Kills its own character a set time after it is enabled, draining an optional indicator from full
 * to empty in the meantime.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DroneSelfDestrucor : MonoBehaviour
{
    public Image indicator;
    public float totalLifeTime = 5f;

    float lifeTime;

    CharacterStats cs;

    void OnEnable()
    {
        cs = GetComponent<CharacterStats>();
        StartCoroutine(Lifetime());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// The fill is remaining time over total time, e.g. 3 s elapsed of 5 gives 0.4. When the time
    /// is up the character takes 1000 damage. OnDisable stops this coroutine, so disabling the
    /// object early cancels the damage.
    /// </summary>
    IEnumerator Lifetime()
    {
        lifeTime = 0;
        if (indicator != null)
        {
            indicator.fillAmount = 1f;
        }
        while (lifeTime < totalLifeTime)
        {
            if (indicator != null)
            {
                indicator.fillAmount = (totalLifeTime - lifeTime) / totalLifeTime;
            }
            lifeTime += Time.deltaTime;
            yield return null;
        }
        cs.TakeDamage(1000, transform.position, Bullet.BulletType.Ballistic, 777);
    }
}

using System.Collections;
using UnityEngine;

/// <summary>
/// Area blast that damages colliders within explosionRadius after a prewarm delay and disables
/// itself half a second later.
/// </summary>
public class BulletSphereDamage : Bullet
{
    public int maxHits;
    public float prewarmTime;
    public float explosionRadius;

    private float lifetime;

    protected Collider[] colliders;
    protected float damageReduceDist;
    protected int hits;
    protected int hittableLayerMask = 22528;


    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = GetComponent<Transform>();
    }

    private void OnEnable()
    {
        StartCoroutine(Hit());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator Hit()
    {
        // Waits one frame so that SetBullet, right after the spawn, has set the shooter's ids and
        // damage even when the hit falls at once.
        yield return null;

        lifetime = 0f;
        // The hit falls 0.5 s before prewarmTime ends; the last 0.5 s are spent after the hit.
        while (lifetime < prewarmTime - 0.5f)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        colliders = Physics.OverlapSphere(transform.position, explosionRadius, hittableLayerMask);

        hits = 0;
        foreach (Collider other in colliders)
        {
            SetDamage(other, myTransform.position, 1f, false, false, false);

            hits++;
            // At most maxHits colliders are damaged.
            if (hits >= maxHits) break;
        }

        lifetime = 0f;
        while (lifetime < 0.5f)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        transform.gameObject.SetActive(false);
    }
}

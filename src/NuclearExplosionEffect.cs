/*
 * Plays a pooled nuclear explosion: a light flash and a rising mushroom head, after which the
 * object goes back to its pool.
 */
using UnityEngine;
using System.Collections;

public class NuclearExplosionEffect : HitEffect
{
    public Transform mushroomHead;

    private Light explosionLight;
    private Vector3 mushroomHeadDestination = new Vector3(0, 6, 0);
    private Vector3 mushroomHeadStartPos = new Vector3(0, 2, 0);

    private float targetLightIntensity = 0.5f;

    protected override IEnumerator Shoot()
    {
        // Both values are reset on each play because the object is recycled and reused.
        explosionLight.intensity = 0f;
        mushroomHead.localPosition = mushroomHeadStartPos;
        float lifetime = 0;

        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            float coeff = lifetime / maxLifeTime;

            // The light rises from 0 to 0.5 over the first 0.5 s and falls back to 0 by 2 s. After
            // that it is no longer changed.
            if (lifetime < 2f)
            {
                if (lifetime < 0.5f)
                {
                    explosionLight.intensity = Mathf.Lerp(0, targetLightIntensity, lifetime / 0.5f);
                }
                else
                {
                    explosionLight.intensity = Mathf.Lerp(targetLightIntensity, 0, (lifetime - 0.5f) / 1.5f);
                }
            }
            // The lerp factor grows with lifetime. With maxLifeTime 4, lifetime 2 and a frame time
            // of 0.02, the head covers 0.5 × 0.02 × 15 = 0.15 of the remaining distance.
            mushroomHead.localPosition = Vector3.Lerp(mushroomHead.localPosition, mushroomHeadDestination, coeff * Time.deltaTime * 15);

            yield return null;
        }
        gameObject.Recycle();
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        // Shoot relies on this light being found first.
        explosionLight = GetComponentInChildren<Light>();
    }
}

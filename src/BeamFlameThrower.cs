/*
 * Runs a short flame attack: each time the object is enabled, a coroutine runs for maxLifeTime
 * seconds, periodically casts a ray forward and passes any collider it hits to SetDamage, then
 * deactivates the object. The flame is shown by switching the particle emission rate between the
 * rate read in FindComponents and zero. The flame is turned off during the last half second, so
 * visible particles can fade before the object deactivates.
 */
using System.Collections;
using UnityEngine;

public class BeamFlameThrower : Bullet
{
    public float maxLifeTime = 1;
    public float hetEverySeconds = 0.2f;
    public ParticleSystem flamePs;
    private float lifetime;
    private float hitCoolDownTime;
    private float startEmRate;
    private ParticleSystem.EmissionModule emissionModule;

    private RaycastHit rcHit;
    private Transform hittedObject;
    private string hittedObjectName;
    bool flameIsActive = false;

    protected override void FindComponents()
    {
        base.FindComponents();

        myTransform = GetComponent<Transform>();
        // A system set in the inspector is kept; otherwise the one on this object is used.
        if (flamePs == null) flamePs = GetComponent<ParticleSystem>();
        if (flamePs != null)
        {
            emissionModule = flamePs.emission;
            // Only the constant part of rateOverTime is stored, and SetFlame(true) restores
            // emission to that single value.
            startEmRate = emissionModule.rateOverTime.constant;
        }
        SetFlame(false);
    }

    void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(Shoot());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator Shoot()
    {
        lifetime = 0;
        hitCoolDownTime = 0;
        SetFlame(true);
        while (lifetime < maxLifeTime)
        {
            // The timer starts at zero and must pass hetEverySeconds, so the first ray is not cast
            // on the first frame; at 0.2 s and 60 fps it comes around the thirteenth frame.
            if (hitCoolDownTime > hetEverySeconds)
            {
                if (Physics.Raycast(myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask))
                {
                    SetDamage(rcHit.collider, rcHit.point, 1, false, false, false);
                }
                hitCoolDownTime = 0;
            }

            // With maxLifeTime 1 the flame stops once lifetime passes 0.5; flameIsActive makes
            // this happen once.
            if (maxLifeTime - lifetime < 0.5f && flameIsActive) { SetFlame(false); }

            hitCoolDownTime += Time.deltaTime;
            lifetime += Time.deltaTime;
            yield return null;
        }
        // Deactivating the object runs OnDisable, and the next enable restarts Shoot with its
        // timers at zero.
        transform.gameObject.SetActive(false);
    }

    void SetFlame(bool flameActive)
    {
        if (flamePs == null) { return; }
        if (flameActive == true)
        {
            emissionModule.rateOverTime = startEmRate;
            flameIsActive = true;
        }
        else
        {
            emissionModule.rateOverTime = 0;
            flameIsActive = false;
        }
    }
}

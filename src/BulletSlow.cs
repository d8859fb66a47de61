/*
 * Moves the bullet along its local forward axis by bulletSpeed per update, counts the distance
 * flown and disables it once that passes shootDistance. Trigger contacts go through
 * ProcessCollision. It scales damage down near the end of long shots and stops taking further hits
 * once SetDamage reports one. With destroyWithDelay, DisableBullet hides the body but lets the
 * trail fade before the object is recycled. OnEnable restores all of this for the next activation.
 */
using System.Collections;
using UnityEngine;

public class BulletSlow : Bullet
{
    public bool destroyWithDelay;
    [Space(10)]
    public bool makeCurveTrail;
    public bool curveTrail2d;
    /// <summary>
    /// Above zero, this sets the post-hit wait and makes the trail's lifetime six times this value.
    /// For example, 0.5 gives a 3 s trail and a 0.5 s fade.
    /// </summary>
    public float trailDisappearTime;
    public float curveStep;
    public float curvePower;
    [Space(10)]
    public Transform trailTransform;

    protected bool start;
    /// <summary>
    /// Holds the result of SetDamage, so one activation deals at most one successful hit.
    /// </summary>
    protected bool collided;

    protected float travelledDistance;
    protected float waitBeforeDestroyTime;
    protected float maxWaitBeforeDestroyTime;

    private float distanceSinceCurveStep;
    private float alphaProp;
    private int gradCount;


    protected Renderer myRenderer;
    protected Collider myCollider;
    protected ParticleSystem myParticleSystem;
    protected TrailRenderer myTrailRenderer;
    protected Component myHalo;

    protected ParticleSystem.EmissionModule emission;
    protected float[] initialAlphas;

    private Gradient gradient;
    private GradientAlphaKey[] initialAlphaKeys;
    private GradientAlphaKey[] tempAlphaKeys;


    /// <summary>
    /// Relies on FindComponents having already cached the collider and other components. Clearing
    /// the trail first drops the points left from the previous flight.
    /// </summary>
    private void OnEnable()
    {
        if (myTrailRenderer != null) myTrailRenderer.Clear();

        start = true;
        collided = false;

        if (destroyWithDelay)
        {
            if (myRenderer != null) myRenderer.enabled = true;
            myCollider.enabled = true;
            if (myParticleSystem != null) emission.enabled = true;

            // Restores the alpha keys that the previous fade lowered. It also fills gradient and
            // tempAlphaKeys, which WaitBeforeDestroy reuses.
            if (initialAlphas != null) ResetTrailGradient();
        }

        UpdateManager.Register(this);
    }

    private void OnDisable()
    {
        // Resetting the distance makes the next activation start at zero, which also holds
        // ProcessCollision off until the bullet first moves.
        travelledDistance = 0f;
        StopAllCoroutines();

        UpdateManager.Unregister(this);
    }

    /// <summary>
    /// Writes each stored starting alpha back into a copy of the trail gradient and assigns it.
    /// This assumes the key count still equals initialAlphas.Length.
    /// </summary>
    protected void ResetTrailGradient()
    {
        gradient = myTrailRenderer.colorGradient;
        tempAlphaKeys = gradient.alphaKeys;

        for (int i = 0; i < tempAlphaKeys.Length; i++)
        {
            tempAlphaKeys[i].alpha = initialAlphas[i];
        }

        gradient.alphaKeys = tempAlphaKeys;
        myTrailRenderer.colorGradient = gradient;
    }



    public void ManagedUpdate()
    {
        if (!start)
            return;

        myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);
        travelledDistance += Time.deltaTime * bulletSpeed;

        if (makeCurveTrail)
        {
            // The offset changes only once the distance flown since the last change exceeds
            // curveStep. For example, with curveStep 1 at speed 50 and 0.02 s frames (1 unit per
            // frame), it changes every second frame.
            if (distanceSinceCurveStep > curveStep)
            {
                distanceSinceCurveStep = 0f;
                if (curveTrail2d)
                {
                    trailTransform.localPosition = new Vector3(Random.Range(-curvePower, curvePower), Random.Range(-curvePower, curvePower), 0f);
                }
                else
                {
                    trailTransform.localPosition = new Vector3(Random.Range(-curvePower, curvePower), 0f, 0f);
                }
            }
            distanceSinceCurveStep += Time.deltaTime * bulletSpeed;
        }

        if (travelledDistance > shootDistance)
        {
            DisableBullet();
            return;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!start)
            return;

        if (collided)
            return;

        ProcessCollision(other);
    }


    /// <summary>
    /// Uses the same gates as OnTriggerEnter, so a bullet already overlapping a collider still
    /// registers a hit once it has moved.
    /// </summary>
    protected void OnTriggerStay(Collider other)
    {
        if (!start)
            return;

        if (collided)
            return;

        ProcessCollision(other);
    }


    protected void ProcessCollision(Collider other)
    {
        // Skips contacts made before any movement, such as overlaps on the activation frame.
        if (travelledDistance < 0.01f)
            return;

        otherBullet = other.GetComponent<Bullet>();
        if (otherBullet != null)
        {
            if (otherBullet.PlayerId == PlayerId)
                return;
        }

        // Damage falls off only for shots of at least 15 units with reduceDamageWithDistance set.
        // It is full up to 60% of shootDistance, then (1 - ratio) / 0.4, floored at 0.1. For
        // example, shootDistance 20 and travelled 16 give a ratio of 0.8, so 0.2 / 0.4 = 0.5.
        if (shootDistance >= 15f && reduceDamageWithDistance)
        {
            if (travelledDistance / shootDistance < 0.6f)
            {
                distanceDamageReduceCoeff = 1f;
            }
            else
            {
                distanceDamageReduceCoeff = 1f - travelledDistance / shootDistance;
                distanceDamageReduceCoeff = distanceDamageReduceCoeff / 0.4f;
                distanceDamageReduceCoeff = distanceDamageReduceCoeff < 0.1f ? 0.1f : distanceDamageReduceCoeff;
            }
        }
        else
        {
            distanceDamageReduceCoeff = 1f;
        }

        // Damage
        collided = SetDamage(other, myTransform.position, distanceDamageReduceCoeff, true, true, false);
    }

    protected override void DisableBullet()
    {
        base.DisableBullet();

        start = false;

        if (destroyWithDelay)
        {

            StartCoroutine(WaitBeforeDestroy());
        }
        else
        {
            myTransform.rotation = Quaternion.identity;
            gameObject.Recycle();
        }
    }

    protected override void FindComponents()
    {
        base.FindComponents();

        myTransform = GetComponent<Transform>();

        myRenderer = myTransform.GetComponent<MeshRenderer>();
        if (myRenderer == null) myRenderer = GetComponentInChildren<MeshRenderer>();

        myCollider = myTransform.GetComponent<Collider>();

        myParticleSystem = myTransform.GetComponent<ParticleSystem>();
        if (myParticleSystem == null) myParticleSystem = GetComponentInChildren<ParticleSystem>();

        if (myParticleSystem != null) emission = myParticleSystem.emission;

        myTrailRenderer = myTransform.GetComponent<TrailRenderer>();
        if (myTrailRenderer == null) myTrailRenderer = GetComponentInChildren<TrailRenderer>();

        // A disabled trail counts as none, so the delayed wait is zero and no alpha keys are
        // stored.
        if (myTrailRenderer != null && myTrailRenderer.enabled)
        {
            maxWaitBeforeDestroyTime = myTrailRenderer.time;

            if (trailDisappearTime > 0f)
            {
                // Keeps trail points alive well past the fade, so the alpha fade rather than the
                // trail's own lifetime hides them before the object is recycled.
                myTrailRenderer.time = trailDisappearTime * 6;
                maxWaitBeforeDestroyTime = trailDisappearTime;

                initialAlphaKeys = myTrailRenderer.colorGradient.alphaKeys;
                gradCount = initialAlphaKeys.Length;

                initialAlphas = new float[gradCount];
                for (int i = 0; i < initialAlphas.Length; i++)
                {
                    initialAlphas[i] = initialAlphaKeys[i].alpha;
                }
            }
        }
        else
        {
            maxWaitBeforeDestroyTime = 0f;
        }

    }



    /// <summary>
    /// Turns off body, collider and emission, then each frame scales the inner alpha keys by the
    /// remaining fraction of the wait. For example, halfway through a 0.5 s wait the scale is 0.5.
    /// The first and last keys keep their alpha, and a zero wait skips the loop.
    /// </summary>
    protected IEnumerator WaitBeforeDestroy()
    {
        if (myRenderer != null) myRenderer.enabled = false;
        myCollider.enabled = false;
        if (myParticleSystem != null) emission.enabled = false;

        waitBeforeDestroyTime = 0f;
        while (waitBeforeDestroyTime < maxWaitBeforeDestroyTime)
        {
            waitBeforeDestroyTime += Time.deltaTime;

            if (trailDisappearTime > 0f)
            {
                alphaProp = 1f - waitBeforeDestroyTime / maxWaitBeforeDestroyTime;
                for (int i = 0; i < tempAlphaKeys.Length; i++)
                {
                    if (i != 0 && i != gradCount - 1)
                    {
                        tempAlphaKeys[i].alpha = initialAlphas[i] * alphaProp;
                    }
                }

                gradient.alphaKeys = tempAlphaKeys;
                myTrailRenderer.colorGradient = gradient;
            }

            yield return null;
        }

        myTransform.rotation = Quaternion.identity;
        gameObject.Recycle();
    }
}

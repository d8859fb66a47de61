/*
 * Extends BulletSlow with steering toward one character of another team, picked on the frame after
 * enabling and kept for the rest of the flight. With lockAngle set, the pick is the best-scored
 * visible candidate inside a forward cone; otherwise it is the nearest one. Each Update estimates
 * the target's per-frame motion, aims ahead of it and turns toward that point at a rate set by
 * homingSensitivity, then moves forward and checks range. With homingSensitivity zero, no target
 * is sought and the bullet flies straight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletSmart : BulletSlow
{
    public float homingSensitivity;
    public bool  heightCorrected;
    public float lockAngle;

    private bool  changeDirectionCooldown;

    private Transform        LockOnTarget;
    private Transform        target;
    private Quaternion       rotation;
    private Vector3          oneFrameAgo;
    private Vector3          targetPositionCorrected;
    private Vector3          targetSpeed;
    private Vector3          rayDirection;
    private float            distanceToTarget;
    private float            shellTimeToTarget;
    private float            distance;
    private float            damageReduceDist;
    private float            targetDistance;
    protected   float        targetAngle;
    protected   float        targetPriorityCoeff;
    protected   float        targetPriorityCoeffMax;
    protected   float        angle;
    private Collider[]       colliders;
    private int              maxHits;
    private int              hits;
    private RaycastHit       hit;
    private int              hittableLayerMask = 22528;


    private ParticleSystem.EmissionModule em;

    List<SearchableCharacter> scTemp = new List<SearchableCharacter>();


    private void OnEnable()
    {
        if (myTrailRenderer != null) myTrailRenderer.Clear();

        LockOnTarget = null;
        start = true;
        collided = false;

        if (destroyWithDelay)
        {
            if (myRenderer != null) myRenderer.enabled = true;
            myCollider.enabled = true;
            if (myParticleSystem != null)
            {
                em = myParticleSystem.emission;

                em.enabled = true;
            }

            // The previous shot's fade lowered the trail alphas, so they are restored first.
            if (initialAlphas != null) ResetTrailGradient();
        }

        if (homingSensitivity != 0f)
            StartCoroutine(WaitForLock());
    }

    private IEnumerator WaitForLock()
    {
        yield return null;

        // The target is chosen once per activation and never searched for again during this
        // flight.
        LockOnTarget = lockAngle > 0f ? FindNewTargetAdvanced() : FindNewTarget();
        if (LockOnTarget != null) oneFrameAgo = LockOnTarget.position;
    }


    private void Update()
    {
        if (!start)
            return;
        

        if(LockOnTarget != null)
        {
            targetSpeed = LockOnTarget.position - oneFrameAgo;
            oneFrameAgo = LockOnTarget.position;

            distanceToTarget = Vector3.Distance(LockOnTarget.position, myTransform.position);
            // Gives the seconds needed to reach the target; dividing by deltaTime in the lead
            // turns this into frames. For example, 30 units at speed 60 is 0.5 s, or 25 frames at
            // 0.02 s, so a target moving 0.1 per frame is led by 0.1 × 25 × 3 = 7.5 units.
            shellTimeToTarget = distanceToTarget / bulletSpeed;


            // oneFrameAgo is taken when the target is locked, so the first locked frame's lead is
            // the target's own move too.
            targetPositionCorrected = LockOnTarget.position + targetSpeed * (shellTimeToTarget / Time.deltaTime) * 3f;

            if (heightCorrected)
            {
                // Aims at the target's height plus twice the height gap. For example, a bullet at
                // y 1 and a target at y 2 aim at y 4.
                targetPositionCorrected.y = 3 * LockOnTarget.position.y - 2 * myTransform.position.y;
            }
            relativePos = targetPositionCorrected - myTransform.position;
            rotation = Quaternion.LookRotation(relativePos);
            // Each frame turns a fraction homingSensitivity × deltaTime of the remaining angle.
            // For example, 5 × 0.02 turns 10% of the way.
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, rotation, homingSensitivity * Time.deltaTime);
        }
       
        myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);
        travelledDistance += Time.deltaTime * bulletSpeed;

        
        if (travelledDistance > shootDistance)
        {
            DisableBullet();
            return;
        }
        
    }

    /// <summary>
    /// Returns the nearest character of another team that is not invisible and is strictly closer
    /// than shootDistance, or null if none is. There is no line-of-sight or angle check.
    /// </summary>
    private Transform FindNewTarget()
    {
        targetDistance = shootDistance;
        target = null;

        foreach (SearchableCharacter sc in CharacterStats.searhableCharacters)
        {
            if (sc.scTeamId == teamId) continue;
            if (sc.IsInvisible) continue;

            distance = Vector3.Distance(sc.scTransform.position, myTransform.position);
            if (distance < targetDistance)
            {
                targetDistance = distance;
                target = sc.scTransform;
            }
        }

        return targetDistance < shootDistance ? target : null;
    }

    /// <summary>
    /// Keeps characters that are within shootDistance, within lockAngle of forward and have a clear
    /// ray. It scores each as distance fraction times angle fraction, and the lowest score wins.
    /// For example, with shootDistance 20 and lockAngle 30, 10 units at 15° scores 0.25, while 16
    /// units at 6° scores 0.16 and wins.
    /// </summary>
    private Transform FindNewTargetAdvanced()
    {
        targetDistance = shootDistance;
        targetAngle = lockAngle;
        // Candidates score at most 1, so the first one always replaces this value; ties keep the
        // earlier candidate.
        targetPriorityCoeffMax = 99f;
        target = null;

        scTemp.Clear();
        foreach (SearchableCharacter sc in CharacterStats.searhableCharacters)
        {
            if (sc.scTeamId == teamId) continue;
            if (sc.IsInvisible) continue;
            if (Vector3.Distance(sc.scTransform.position, myTransform.position) > shootDistance) continue;
            if (Mathf.Abs(Vector3.Angle(myTransform.forward, sc.scTransform.position - myTransform.position)) > lockAngle) continue;

            if (CanSeeTarget(sc.scTransform))
            {
                scTemp.Add(sc);
            }
        }

        if (scTemp.Count == 0)
            return null;

        
        foreach (SearchableCharacter sc in scTemp)
        {
            distance = Vector3.Distance(sc.scTransform.position, myTransform.position);
            angle = Vector3.Angle(myTransform.forward, sc.scTransform.position - myTransform.position);

            targetPriorityCoeff = (distance / shootDistance) * (angle / lockAngle);

            if (targetPriorityCoeff < targetPriorityCoeffMax)
            {
                targetPriorityCoeffMax = targetPriorityCoeff;
                target = sc.scTransform;
            }
        }
        
        return target;
    }

    /// <summary>
    /// Returns true only when the first hit on the mask within 50 units is the target's own
    /// transform. Targets farther than 50 units, or behind another collider on those layers, are
    /// rejected.
    /// </summary>
    private bool CanSeeTarget(Transform targetTransform)
    {
        rayDirection = targetTransform.position - myTransform.position;
        
        if (Physics.Raycast(myTransform.position, rayDirection, out hit, 50f, hittableLayerMask))
        {
            if (hit.transform == targetTransform)
                return true;
        }

        return false;
    }

    private float AngleBetweenVectors(Vector3 vec1, Vector3 vec2)
    {
        return Mathf.Abs(Vector3.Angle(Vector3.forward, vec2 - vec1));
    }
}

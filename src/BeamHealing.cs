/*
 * Keeps a beam locked on the nearest visible character whose team id differs from playerId and
 * lies inside a cone in front of the parent. The beam applies SetDamage at intervals to whatever
 * the ray toward that character hits, and it is drawn as an arc. OnEnable starts StickyBeam, which
 * runs each frame until maxLifeTime ends and the object deactivates. On each frame it drops a
 * target that has left the cone, casts a ray to set hitDistance, places hitEffectStatic at that
 * depth, and calls FindNewTargetAdvanced on its own timer. Update runs independently and curves
 * the line renderer from this object to hitEffectStatic around centerTransform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeamHealing : Bullet
{
    public float maxLifeTime = 0.3f;
    public float lockAngle;
    public float hetEverySeconds = 0.2f;
    public float renderLightningEverySec = 0.2f;
    public float searchTargetEverySec = 0.25f;
    public int numberOfSegments = 8;
    public Color startColor = Color.white;
    public Color endColor = Color.white;
    public Transform hitEffectStatic;
    public Transform centerTransform;
    public LineRenderer lineRenderer;
    /// <summary>
    /// This mask is used only for the line-of-sight check in CanSeeTarget; the damage ray uses
    /// layerMask.
    /// </summary>
    protected int hittableLayerMask = 1 << 11 | 1 << 12 | 1 << 14;

    private float lifetime;
    private float hitCoolDownTime;
    private float renderLightningTime;
    private float searchTargetTime;
    private float timeSpan;
    private float distance;
    private float targetDistance;
    private float step;
    private float stepProgress;
    private RaycastHit hit;
    private Transform target;
    private Transform healingTarget;
    private Transform parentTransform;
    private float hitDistance;
    private Vector3 endPoint;
    private Vector3 targetDirection;
    private Vector3 center;
    private Vector3 relCenter;
    private Vector3 aimRelCenter;
    private Vector3 theArc = new Vector3(0f, 0f, 0f);

    private RaycastHit rcHit;
    private Quaternion rotation;

    protected List<SearchableCharacter> scTemp = new List<SearchableCharacter>();

    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = this.transform;
        parentTransform = myTransform.parent;
        lineRenderer.useWorldSpace = false;
        lineRenderer.startColor = startColor;
        lineRenderer.endColor = endColor;
        // This is the spacing between line points as a fraction of the arc: 8 segments give a step
        // of 1/7, so the points fall at 0, 1/7, …, 1.
        step = 1 / (float)(numberOfSegments - 1);
        lineRenderer.positionCount = numberOfSegments;
        // A negative damage replaces the inherited layerMask with a fixed mask for the damage ray.
        if (damage < 0) { layerMask = 23297; }
    }

    void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(StickyBeam());
    }

    void Update()
    {
        if (hitEffectStatic != null)
        {
            center = centerTransform.position;
            // Slerping the two offsets from the center, rather than lerping the endpoints, bends
            // the line around centerTransform instead of drawing it straight.
            relCenter = myTransform.position - center;
            aimRelCenter = hitEffectStatic.position - center;
            // Progress starts one step below zero so that the first pass sets point 0 at progress
            // 0 and the last sets point numberOfSegments−1 at progress 1.
            float progress = -step;
            int i = -1;
            while (i < numberOfSegments - 1)
            {
                progress += step;
                i += 1;
                theArc = Vector3.Slerp(relCenter, aimRelCenter, progress);
                lineRenderer.SetPosition(i, theArc + center);
            }
        }
    }

    IEnumerator StickyBeam()
    {
        lifetime = 0;
        hitCoolDownTime = 0;
        renderLightningTime = 0;

        while (lifetime < maxLifeTime)
        {

            if (healingTarget != null)
            {
                targetDirection = healingTarget.position - myTransform.position;
                // A target is dropped once it is more than lockAngle degrees off the parent's
                // forward direction; with a lockAngle of 30, a target at 40° is lost.
                if (Mathf.Abs(Vector3.Angle(parentTransform.forward, targetDirection)) > lockAngle)
                {
                    healingTarget = null;
                }
            }

            if (healingTarget != null)
            {
                // The ray stops at the first collider on layerMask, so an object between the beam
                // and the target takes the damage and shortens hitDistance.
                if (Physics.Raycast(myTransform.position, targetDirection, out rcHit, shootDistance, layerMask))
                {
                    hitDistance = rcHit.distance;
                    if (hitCoolDownTime > hetEverySeconds)
                    {
                        SetDamage(rcHit.collider, rcHit.point, 1, false, false, false);
                        hitCoolDownTime = 0;
                    }
                }
                else
                {
                    // Nothing was hit within range, so the effect is placed at full shootDistance.
                    hitDistance = shootDistance;
                }
            }

            // When there is no target, hitDistance keeps its last value, so the effect stays where
            // it was.
            if (hitEffectStatic != null)
                hitEffectStatic.localPosition = new Vector3(0, 0, hitDistance);

            // look for new target
            if (lockAngle > 0 && searchTargetTime > searchTargetEverySec)
            {
                // A search always replaces the current target; a null result clears it.
                healingTarget = FindNewTargetAdvanced();
                searchTargetTime = 0;
            }

            // A single deltaTime advances every timer, which keeps them in step.
            timeSpan = Time.deltaTime;
            renderLightningTime += timeSpan;
            searchTargetTime += timeSpan;
            hitCoolDownTime += timeSpan;
            lifetime += timeSpan;

            yield return null;
        }
        transform.gameObject.SetActive(false);
    }

    protected Transform FindNewTargetAdvanced()
    {
        // Starting at shootDistance means a candidate that passes the shootDistance + 1 filter but
        // lies beyond shootDistance is never picked; with a range of 10, a character at 10.5 is
        // skipped.
        targetDistance = shootDistance;
        target = null;
        scTemp.Clear();

        foreach (SearchableCharacter se in CharacterStats.searhableCharacters)
        {
            if (se.scTransform == transform) { continue; }
            if (se.scTeamId == playerId) { continue; }
            if (Vector3.Distance(se.scTransform.position, myTransform.position) > shootDistance + 1) { continue; }
            if (Mathf.Abs(Vector3.Angle(parentTransform.forward, se.scTransform.position - myTransform.position)) > lockAngle) { continue; }

            if (CanSeeTarget(se.scTransform)) { scTemp.Add(se); }
        }

        if (scTemp.Count == 0) { return null; }

        foreach (SearchableCharacter se in scTemp)
        {
            distance = Vector3.Distance(se.scTransform.position, myTransform.position);
            // The strict comparison keeps the earlier entry in the list when two candidates are at
            // equal distance.
            if (distance < targetDistance)
            {
                targetDistance = distance;
                target = se.scTransform;
            }
        }

        return target;
    }

    protected bool CanSeeTarget(Transform targetTransform)
    {
        Vector3 direction = targetTransform.position - myTransform.position;
        // This returns true only if the first hittableLayerMask collider on the ray belongs to the
        // target itself; a blocker, or nothing within shootDistance + 1, gives false.
        if (Physics.Raycast(myTransform.position, direction, out hit, shootDistance + 1, hittableLayerMask))
        {
            if (hit.transform == targetTransform) { return true; }
        }
        return false;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}

/*
 * Moves a child fakeBullet forward along local z until hitDistance is covered, then hides it,
 * fades or waits out the trail and recycles the object. Update steps through four states: wait one
 * frame, place the trail and count one frame of distance without moving, move with trail jitter,
 * then run the wait. OnEnable resets the object to the first state, and Awake caches components
 * once.
 */
using UnityEngine;

public class FakeFastBullet : MonoBehaviour
{
	[Header("If >0f, trail disappears slowly in that time, if 0f, desappears in simple way")]
	public float fadeTime;
	public Transform fakeBullet;
	public TrailRenderer myTrailRenderer;
	public Transform trailTransform;
	public bool rotateTrail;
	public bool curveTrail2d;
	public float rotateTrailSpeed;
	public float curveStep = 2f;
	public float curvePower = 0.2f;
	public float trailChance = 1f;
	public float fakeBuletSpeed = 300f;

	private float hitDistance = 30f;
	private float travelledDistance;
	private float distanceSinceCurveStep;
	private float waitBeforeDestroyTime;
	private float maxWaitBeforeDestroyTime;
	private Transform myTransform;
	private GradientAlphaKey[] initialAlphaKeys;
	private float[] initialAlphas;
	private GradientAlphaKey[] tempAlphaKeys;
	private Gradient gradient;
	private int gradCount;
	private float alphaProp;

	private int stateId;

	private Vector3 fakeBuletSpeedVector;

	private bool makeCurveTrail;
	private Renderer myRenderer;
	private LineRenderer myLineRenderer;

	void Awake()
	{
		FindComponents();

	}

	/// <summary>
	/// Stops one unit short of the given distance, so 31 gives 30. OnEnable does not reset the
	/// value, so it is kept across reuses.
	/// </summary>
	public void SetDistance(float _distance)
	{
		hitDistance = _distance - 1;
	}

	private void OnEnable()
	{

		travelledDistance = 0f;
		fakeBullet.localPosition = new Vector3(0, 0, Random.Range(0,3f));
		fakeBullet.localRotation = Quaternion.identity;

		if (myRenderer != null)
			myRenderer.enabled = true;
		if (myLineRenderer != null)
			myLineRenderer.enabled = true;
		

		if (myTrailRenderer != null)
		{
			gradient = myTrailRenderer.colorGradient;

			if (trailChance < 1f)
			{
				// With a trailChance below 1 the trail appears with that probability.
				if (Random.Range(0f, 1f) < trailChance)
				{
					myTrailRenderer.enabled = true;

					if (fadeTime > 0f)
						ResetTrailGradient();

					myTrailRenderer.Clear();
				}
				else
				{
					myTrailRenderer.enabled = false;
				}
			}
			else
			{
				if (fadeTime > 0f)
					ResetTrailGradient();

				myTrailRenderer.Clear();
			}
		}


		stateId = 0;
	}

	private void Update()
	{
		if (stateId == 0)
		{
			stateId = 1;
		}
		else if (stateId == 1)
		{
			if (makeCurveTrail)
			{
				// When curving, gives the trail a random roll of up to 90° around z and centres it
				// before the first move.
				trailTransform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 90f));
				trailTransform.localPosition = Vector3.zero;
			}

			travelledDistance += Time.deltaTime * fakeBuletSpeed;


			stateId = 2;
		}
		else if (stateId == 2)
		{

			// The check runs before moving, so the last move can pass hitDistance by up to one
			// frame's travel.
			if (travelledDistance < hitDistance)
			{
				fakeBullet.localPosition += fakeBuletSpeedVector * Time.deltaTime;
				travelledDistance += Time.deltaTime * fakeBuletSpeed;


				if (makeCurveTrail)
				{
					// OnEnable does not reset this counter. At 300 units/s and 0.016 s frames,
					// each frame adds 4.8, which is more than the default 2, so the offset then
					// changes every frame.
					if (distanceSinceCurveStep > curveStep)
					{
						distanceSinceCurveStep = 0f;

						if (curveTrail2d)
						{
							trailTransform.localPosition = new Vector3(Random.Range(-curvePower, curvePower), Random.Range(-curvePower, curvePower), 0f);
						}
						else
						{
							// Rotating mode turns the body around z by rotateTrailSpeed degrees
							// per step and keeps the trail on the positive x side, between 0.75
							// and 1 of curvePower.
							if (rotateTrail)
							{
								fakeBullet.Rotate(0f, 0f, rotateTrailSpeed);
								trailTransform.localPosition = new Vector3(Random.Range(curvePower * 0.75f, curvePower), 0f, 0f);
							}
							else
							{
								trailTransform.localPosition = new Vector3(Random.Range(-curvePower, curvePower), 0f, 0f);
							}
						}
					}
					distanceSinceCurveStep += Time.deltaTime * fakeBuletSpeed;
				}
			}
			else
			{
				if (myRenderer != null)
					myRenderer.enabled = false;
				if (myLineRenderer != null)
					myLineRenderer.enabled = false;

				waitBeforeDestroyTime = 0f;
				
				stateId = 3;
			}
		
		}
		else if(stateId == 3)
		{
			if (waitBeforeDestroyTime < maxWaitBeforeDestroyTime)
			{
				waitBeforeDestroyTime += Time.deltaTime;

				// A trail that this shot left off has nothing to fade.
				if (fadeTime > 0f && myTrailRenderer.enabled)
				{
					// Inner keys scale by the remaining fraction of the wait; the first and last
					// keys keep their alpha.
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

				
			}
			else
			{
				myTransform.rotation = Quaternion.identity;
				
				gameObject.Recycle();
			}
		}
	}

	private void ResetTrailGradient()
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

	private void OnDisable()
	{
		
	}

	/// <summary>
	/// Runs only from Awake, so trail time, fade wait, stored alphas, speed vector and curve flag
	/// are computed only here.
	/// </summary>
	private void FindComponents()
	{
		myTransform = transform;

		if (myTrailRenderer == null)
			myTrailRenderer = fakeBullet.GetComponentInChildren<TrailRenderer>();

		myRenderer = fakeBullet.GetComponent<Renderer>();
		myLineRenderer = fakeBullet.GetComponent<LineRenderer>();

		// A renderer disabled on the object is dropped, so it is never switched on or off later.
		if (myRenderer != null && myRenderer.enabled == false)
			myRenderer = null;

		if (myTrailRenderer != null)
		{
			maxWaitBeforeDestroyTime = myTrailRenderer.time;

			if (fadeTime > 0f)
			{
				// The trail lives twice the fade, and the wait equals fadeTime; for example, 0.3
				// gives a 0.6 s trail and a 0.3 s wait. Without fadeTime, the wait is the trail's
				// own time.
				myTrailRenderer.time = fadeTime * 2;
				maxWaitBeforeDestroyTime = fadeTime;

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

		fakeBuletSpeedVector = new Vector3(0, 0, fakeBuletSpeed);

		makeCurveTrail = trailTransform != null;
	}

}

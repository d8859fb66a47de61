/*
 * Local spawn point that, while enabled, spawns pooled copies of its prefab with a muzzle flash at
 * a fixed rate until its resource runs out. A random 0–5 s delay on Start holds back the first
 * spawn. After each spawn, a cooldown coroutine blocks Update and turns the spawner 90° about its
 * vertical axis.
 */
using UnityEngine;
using System.Collections;

public class SpawnerLocal : MonoBehaviour
{
    public GameObject enemyPrefab;
    public GameObject flashPrefab;
    public int startSpownResource;
    public float spownRate = 200f;
    int spownResource;
    Transform barrelEndTransform;
    Transform spownPointTransform;
    bool spowning;
    bool cooldown;
    float angle;

    void Start()
    {
        barrelEndTransform = transform.Find("BarrelEnd").GetComponent<Transform>();
        spownPointTransform = transform.Find("SpownPoint").GetComponent<Transform>();
        StartCoroutine(StartCooldown());
    }

    void Update()
    {
        // The cooldown flag is set in the coroutine's first step, which runs inside
        // StartCoroutine, so no second spawn can happen in the same frame. The wait is 60 /
        // spownRate, so 200 gives 0.3 s between spawns.
        if (spowning && !cooldown && spownResource > 0)
        {
            ObjectPoolExtensions.Spawn(flashPrefab, barrelEndTransform.position, barrelEndTransform.rotation);
            ObjectPoolExtensions.Spawn(enemyPrefab, spownPointTransform.position, spownPointTransform.rotation);

            angle += 90;
            spownResource--;

            StartCoroutine(WaitForCooldown(60f / spownRate));
        }
    }

    private IEnumerator StartCooldown()
    {
        cooldown = true;

        float coolDownTime = Random.Range(0f, 5f);
        float cooldownTimePassed = 0;

        while (cooldownTimePassed < coolDownTime)
        {
            cooldownTimePassed += Time.deltaTime;
            yield return null;
        }

        cooldown = false;
    }

    /// <summary>
    /// The rotation uses the angle that Update already advanced, so the first spawn uses the enable
    /// angle and each later spawn is 90° further round.
    /// </summary>
    private IEnumerator WaitForCooldown(float coolDownTime)
    {
        cooldown = true;
        transform.eulerAngles = new Vector3(0, angle, 0);

        float cooldownTimePassed = 0;

        while (cooldownTimePassed < coolDownTime)
        {
            cooldownTimePassed += Time.deltaTime;
            yield return null;
        }
        cooldown = false;
    }
    /// <summary>
    /// OnEnable runs before Start on the first enable, so the random initial delay still applies
    /// then. On later enables, spawning resumes at once with a full resource.
    /// </summary>
    void OnEnable()
    {
        ObjectPoolExtensions.CreatePool(flashPrefab, 5);
        angle = transform.rotation.eulerAngles.y;
        StopAllCoroutines();
        spownResource = startSpownResource;
        spowning = true;
        cooldown = false;
    }

    /// <summary>
    /// Clearing spowning stops Update from spawning regardless of any cooldown still running.
    /// </summary>
    void OnDisable()
    {
        spowning = false;
        cooldown = false;
    }
}

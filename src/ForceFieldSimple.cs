/*
 * Timed shield that grows from zero to fullSize, holds, then shrinks back and deactivates itself,
 * starting over on each enable. It registers with the root NetworkAgent and picks its collision
 * layer by whether that agent's team matches the local player's team. Damage has no effect on it.
 */
using UnityEngine;
using System.Collections;

public class ForceFieldSimple : ForceField
{
    public float fullSize = 1f;
    public float totalLifeTime = 5f;
    public float prewarmTime = 0.5f;

    float lifetime;
    float size;

    Transform myTransform;
    NetworkAgent networkAgent;

    void Awake()
    {
        myTransform = transform;
        networkAgent = transform.root.GetComponent<NetworkAgent>();
        if (networkAgent != null)
        {
            networkAgent.ForceFieldSimple = this;
        }
    }

    void OnEnable()
    {
        StartCoroutine(ForceFieldLifetime());
        if (networkAgent != null)
        {
            if (networkAgent.TeamId == PlayerSpawner.TeamId)
            {
                gameObject.layer = 21;
            }
            else
            {
                gameObject.layer = 22;
            }
        }
    }

    /// <summary>
    /// Growing and shrinking each take prewarmTime, and the hold takes totalLifeTime minus both, so
    /// one run lasts about totalLifeTime. With 5 s and 0.5 s, that is 0.5 s growing, 4 s holding
    /// and 0.5 s shrinking. Size is computed from elapsed time after it is advanced, so the last
    /// growth frame can land slightly past fullSize.
    /// </summary>
    protected IEnumerator ForceFieldLifetime()
    {
        lifetime = 0;

        while (lifetime < prewarmTime)
        {
            lifetime += Time.deltaTime;
            size = lifetime / prewarmTime * fullSize;
            myTransform.localScale = new Vector3(size, size, size);
            yield return null;
        }

        ///// ForceField prewarmed ////

        lifetime = 0;

        while (lifetime < totalLifeTime - 2 * prewarmTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

         ///// ForceField lifetime ended ////

        lifetime = 0;

        while (lifetime < prewarmTime)
        {
            lifetime += Time.deltaTime;
            size = (prewarmTime - lifetime) / prewarmTime * fullSize;
            myTransform.localScale = new Vector3(size, size, size);
            yield return null;
        }

        ///// ForceField despawned ////
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Left empty so hits never change this shield.
    /// </summary>
    public override void RecieveDamage(float damage)
    {
        
    }

    /// <summary>
    /// The base call does nothing. This repeats the team-based layer choice made in OnEnable.
    /// </summary>
    public override void CheckLocalControl()
    {
        base.CheckLocalControl();
        if (networkAgent == null)
        {
            return;
        }
        if (networkAgent.TeamId == PlayerSpawner.TeamId)
        {
            gameObject.layer = 21; // My team bullet layer
        }
        else
        {
            gameObject.layer = 22;
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}

/*
 * Area freeze effect spawned as a Bullet. One frame after it is enabled, it collects every listed
 * character from another team within freezeDistance and applies a Frost effect to each, one target
 * per frame. It then stays active for totalLifetime before deactivating. The Bullet pool override
 * creates the ice cube pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FrozenField : Bullet
{
    public GameObject iceCubePrefab;
    public float freezeDistance = 10f;
    public float freezeTime = 10f;
    public float totalLifetime = 2f;

    float lifetime;

    CharacterStats cs;
    SearchableCharacter sc;

    List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
    List<SearchableCharacter> frozenSc = new List<SearchableCharacter>();

    float freezeTimeCorrected;

    protected override void FindComponents()
    {
        myTransform = GetComponent<Transform>();
    }

    protected override void CreatePool()
    {
        ObjectPoolExtensions.CreatePool(iceCubePrefab, 10);
    }

    void OnEnable()
    {
        StartCoroutine(Freeze());
    }

    IEnumerator Freeze()
    {
        yield return null;
        searchableCharacters = CharacterStats.searhableCharacters;
        frozenSc.Clear();

        for (int a = 0; a < searchableCharacters.Count; a++)
        {
            sc = searchableCharacters[a];
            if (sc.scTeamId != TeamId && Vector3.Distance(myTransform.position, sc.scTransform.position) < freezeDistance)
            {
                frozenSc.Add(sc);
            }
        }

        // Players get half the duration, e.g. a freezeTime of 10 gives 5 s for a player and 10 s
        // for anyone else. Strength is fixed at 0.8 and the effect is credited to playerId. The
        // null check skips characters that were destroyed after being selected.
        for(int i = 0; i < frozenSc.Count; i++)
        {
            sc = frozenSc[i];
            if (sc != null)
            {
                freezeTimeCorrected = sc.scIsPlayer ? freezeTime / 2 : freezeTime;
                specialBulletEffectApplyer = sc.GetComponent<SpecialBulletEffectApplyer>();

                if (specialBulletEffectApplyer != null)
                {
                    specialBulletEffectApplyer.ApplyEffect(Bullet.BulletSpecialEffect.Frost, 0.8f, freezeTimeCorrected, playerId);
                }
            }
            yield return null;
        }

        // totalLifetime starts counting after the last target, so the object lives about one frame
        // per target plus totalLifetime.
        lifetime = 0;

        while (lifetime < totalLifetime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clearing the target list and stopping the coroutine lets a pooled instance start fresh on
    /// its next enable.
    /// </summary>
    void OnDisable()
    {
        frozenSc.Clear();
        StopAllCoroutines();
    }
}

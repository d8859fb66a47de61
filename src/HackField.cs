/*
 * Area hack effect spawned as a Bullet. One frame after it is enabled, it finds non-player
 * characters from other teams within hackDistance and hacks each active Ai on behalf of playerId.
 * It attaches a hit effect to each target that lasts as long as the hack, handling one target per
 * frame. It then stays active for totalLifeTime and deactivates itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HackField : Bullet
{
    public float hackDistance = 5f;
    public float hackTime = 15f;
    public float totalLifeTime;
    float actHackTime;
    float lifeTime;
    int actorPower;
    GameObject hackEffect;
    Ai ai;
    HitEffect hackEffectHE;

    List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
    List<SearchableCharacter> hackedSc = new List<SearchableCharacter>();

    void OnEnable()
    {
        StartCoroutine(Hack());
    }

    IEnumerator Hack()
    {
        yield return null;
        searchableCharacters = CharacterStats.searhableCharacters;
        hackedSc.Clear();

        for (int a = 0; a < searchableCharacters.Count; a++)
        {
            // Player characters are excluded, so only AI can be hacked.
            if (searchableCharacters[a].scTeamId != teamId && !searchableCharacters[a].scIsPlayer && Vector3.Distance(myTransform.position, searchableCharacters[a].scTransform.position) < hackDistance)
            {
                hackedSc.Add(searchableCharacters[a]);
            }
        }

        for (int i = 0; i < hackedSc.Count; i++)
        {
            if (hackedSc[i] != null)
            {
                ai = hackedSc[i].GetComponent<Ai>();
                if (ai != null && ai.isActiveAndEnabled)
                {
                    // Stronger actors are hacked for less time: the duration is hackTime divided
                    // by power raised to 0.15, and a power of 0 counts as 1 to give the full time.
                    // E.g. 15 s at power 10 gives about 15/1.41 ≈ 10.6 s.
                    actorPower = hackedSc[i].scPower;
                    if (actorPower == 0)
                    {
                        actorPower = 1;
                    }
                    actHackTime = hackTime / Mathf.Pow(actorPower, 0.15f);
                    Debug.Log("hack time " + actHackTime);
                    ai.Hack(playerId, actHackTime);

                    // The effect gets a random rotation about the vertical axis and is parented to
                    // the target so it follows it.
                    hackEffect = hitEffectPrefab.Spawn(hackedSc[i].scTransform.position, Quaternion.Euler(0, Random.Range(0, 360), 0));
                    hackEffectHE = hackEffect.GetComponent<HitEffect>();

                    if (hackEffectHE != null)
                    {
                        hackEffectHE.maxLifeTime = actHackTime;
                    }

                    hackEffect.transform.SetParent(hackedSc[i].scTransform);
                }
            }
            yield return null;
        }

        lifeTime = 0;

        while (lifeTime < totalLifeTime)
        {
            lifeTime += Time.deltaTime;
            yield return null;
        }

        // Deactivating the object also ends this coroutine, since Unity stops coroutines on an
        // inactive object.
        gameObject.SetActive(false);
    }

    protected override void FindComponents()
    {
        myTransform = GetComponent<Transform>();
    }
}

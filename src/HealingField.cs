/*
 * Healing area spawned as a Bullet. After a one-frame delay, and for totalLifetime seconds, it
 * repeatedly heals every same-team character within healingDistance by healingPower, then
 * deactivates itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealingField : Bullet
{
    public float healingDistance = 5f;
    public float healingPower = 50f;
    public float healingRate = 60f;

    public float totalLifetime = 5f;

    float lifetime;
    float cooldownTime;
    float maxCooldownTime;

    CharacterStats cs;

    List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();

    protected override void FindComponents()
    {
        myTransform = GetComponent<Transform>();
        // Sets the seconds between heals to 60 / healingRate, so 60 gives one heal per second and
        // 120 gives one every 0.5 s.
        maxCooldownTime = 60 / healingRate;
    }

    void OnEnable()
    {
        StartCoroutine(Healing());
    }

    IEnumerator Healing()
    {
        yield return null;

        lifetime = 0f;
        cooldownTime = 0f;

        // The check comes after the yield and fires only once the cooldown passes the interval, so
        // nothing is healed on the first frame. Time left over past the interval is thrown away on
        // reset, so 5 s at one heal per second lands about five heals.
        while (lifetime < totalLifetime)
        {
            lifetime += Time.deltaTime;
            cooldownTime += Time.deltaTime;
            yield return null;
            if (cooldownTime > maxCooldownTime)
            {
                cooldownTime = 0f;
                Heal();
            }
        }
        gameObject.SetActive(false);
    }
    void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// The team match includes the field's own team; characters without CharacterStats are skipped.
    /// </summary>
    void Heal()
    {
        searchableCharacters = CharacterStats.searhableCharacters;

        for (int a = 0; a < searchableCharacters.Count; a++)
        {
            if (searchableCharacters[a].scTeamId == teamId && Vector3.Distance(myTransform.position, searchableCharacters[a].scTransform.position) < healingDistance)
            {
                cs = searchableCharacters[a].scTransform.GetComponent<CharacterStats>();
                if (cs != null)
                {
                    cs.TakeHealth(healingPower);
                }
            }
        }
    }
}

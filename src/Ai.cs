using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Marks a character as AI: its normal speed, the aim point of its mortars, weapon changes by id,
/// and the hack that makes it fight for another player for a while.
/// </summary>
public class Ai : MonoBehaviour
{
    private Coroutine hackCor;

    private NetworkAgent networkAgent;
    private WeaponManager weaponManager;

    /// <summary>
    /// The NavMeshAgent's speed at start, which a freeze scales down from; 0 without an agent.
    /// </summary>
    public float MaxSpeed { get; private set; }

    public bool IsHacked
    {
        get { return hackCor != null; }
    }

    public int HackerPlayerId { get; private set; }
    public int HackerTeamId { get; private set; }

    /// <summary>
    /// The position of the nearest visible character of another team (bonus objects aside), or
    /// this character's own position when there is none.
    /// </summary>
    public Vector3 TargetPositionCorrected
    {
        get
        {
            int myTeamId = networkAgent != null ? networkAgent.TeamIdAi : 777;
            Vector3 myPosition = transform.position;
            Vector3 target = myPosition;
            float nearest = float.MaxValue;
            List<SearchableCharacter> characters = CharacterStats.searhableCharacters;
            for (int i = 0; i < characters.Count; i++)
            {
                SearchableCharacter sc = characters[i];
                if (sc == null || sc.scTeamId == myTeamId || sc.scTeamId == 999 || sc.IsInvisible)
                {
                    continue;
                }
                float distance = Vector3.Distance(myPosition, sc.scTransform.position);
                if (distance < nearest)
                {
                    nearest = distance;
                    target = sc.scTransform.position;
                }
            }
            return target;
        }
    }

    void Awake()
    {
        networkAgent = GetComponent<NetworkAgent>();
        weaponManager = GetComponent<WeaponManager>();
        NavMeshAgent navMeshAgent = GetComponent<NavMeshAgent>();
        if (navMeshAgent != null)
        {
            MaxSpeed = navMeshAgent.speed;
        }
    }

    void OnDisable()
    {
        // A pooled character comes back unhacked.
        StopAllCoroutines();
        hackCor = null;
    }

    public void WeaponChange(int weaponId)
    {
        if (weaponManager != null)
        {
            weaponManager.WeaponChange(weaponId);
        }
    }

    /// <summary>
    /// For the given seconds this character's shots carry the hacker's ids, so it fights for the
    /// hacker's team. A new hack restarts the time.
    /// </summary>
    public void Hack(int playerId, float duration)
    {
        HackerPlayerId = playerId;
        // The hacker's team is the team of any character it owns (itself or its drones).
        HackerTeamId = playerId;
        List<SearchableCharacter> characters = CharacterStats.searhableCharacters;
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i] != null && characters[i].scPlayerId == playerId)
            {
                HackerTeamId = characters[i].scTeamId;
                break;
            }
        }
        if (hackCor != null)
        {
            StopCoroutine(hackCor);
        }
        hackCor = StartCoroutine(HackCor(duration));
    }

    IEnumerator HackCor(float duration)
    {
        yield return new WaitForSeconds(duration);
        hackCor = null;
    }
}

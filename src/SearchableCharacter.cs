using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What targeting, fields and counters need to know about a live character. CharacterStats adds it
/// to the character and keeps it in CharacterStats.searhableCharacters while the character lives.
/// </summary>
public class SearchableCharacter : MonoBehaviour
{
    public Transform scTransform;
    public int scPower;
    public int scTeamId;
    public int scPlayerId;
    public bool scIsPlayer;
    public CharacterStats csCharacterStats;

    /// <summary>
    /// Set while the character is cloaked; seeking shots skip it.
    /// </summary>
    public bool IsInvisible { get; set; }

    /// <summary>
    /// isBoss and isBase are not kept: nothing reads them.
    /// </summary>
    public void SetSearchableCharacter(Transform t, int power, int teamId, int playerId, bool isPlayer, bool isBoss, bool isBase, CharacterStats cs)
    {
        scTransform = t;
        scPower = power;
        scTeamId = teamId;
        scPlayerId = playerId;
        scIsPlayer = isPlayer;
        csCharacterStats = cs;
    }

    /// <summary>
    /// Counts the live characters of a team (byTeam true) or of a player (byTeam false).
    /// </summary>
    public static int CountSearchableCharacters(int id, bool byTeam)
    {
        int count = 0;
        List<SearchableCharacter> characters = CharacterStats.searhableCharacters;
        for (int i = 0; i < characters.Count; i++)
        {
            SearchableCharacter sc = characters[i];
            if (sc == null)
            {
                continue;
            }
            if (byTeam ? sc.scTeamId == id : sc.scPlayerId == id)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// The radar arrow of the character, if it has one, shows only for characters of another team
    /// than the local player's.
    /// </summary>
    public void ReinitializeRadarArrow()
    {
        ComponentFinder cf = GetComponent<ComponentFinder>();
        if (cf == null)
        {
            return;
        }
        Transform radar = cf.Radar();
        if (radar != null)
        {
            radar.gameObject.SetActive(scTeamId != PlayerSpawner.TeamId);
        }
    }
}

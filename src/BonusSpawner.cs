/*
 * Rolls random bonus drops: GetBonusPack first passes an overall percentage check, then picks
 * bonusDropCount prefabs by weighted chance, returning them in one list that is reused across
 * calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

[System.Serializable]
public class BonusPrefab
{
    public GameObject bp;
    public int dropChance;
}

public class BonusSpawner : MonoBehaviour
{
    public float overallDropChance;
    public int bonusDropCount;
    public List<BonusPrefab> bonusPrefabs = new List<BonusPrefab>();
    private List<GameObject> bonusPack = new List<GameObject>();
    private int totalDropChance;
    private int dropPointer;
    private int dropCounter;

    void OnEnable()
    {
        // Raises the spawner one unit on Y on every enable, so repeated enables stack.
        transform.position = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
    }

    public List<GameObject> GetBonusPack()
    {
        // return null for no drop
        if (Random.Range(0.0f, 100.0f) > overallDropChance)
            return null;

        // sum up the drop chances of all bonus prefabs
        totalDropChance = 0;
        // each call returns only its own drops
        bonusPack.Clear();
        foreach (BonusPrefab item in bonusPrefabs)
        {
            totalDropChance += item.dropChance;
        }

        // gather bonus pack according to bonusDropCount
        for(int i = 0; i < bonusDropCount; i++)
        {
            dropCounter = 0;
            // The pointer falls in 1..totalDropChance because the upper bound is exclusive; with
            // chances 30 and 70, a pointer of 31 passes the first running sum of 30 and lands on
            // the second prefab at 100.
            dropPointer = Random.Range(0, totalDropChance) + 1;
            for(int j = 0; j < bonusPrefabs.Count; j++)
            {
                dropCounter += bonusPrefabs[j].dropChance;
                if(dropPointer <= dropCounter)
                {
                    bonusPack.Add(bonusPrefabs[j].bp);
                    break;
                }
            }
        }

        return bonusPack;
    }
}

/*
 * Networked spawn point. SpawnEnemy plays an optional pooled muzzle flash on every client, but
 * only the Photon master client creates the prefab as a scene object and gives it fixed player and
 * team ids chosen by spawnObjType. Each call also uses up one unit of a resource that is refilled
 * on each enable. Nothing here runs on a timer, so spawning happens only when other code calls
 * SpawnEnemy.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public enum SpawnObjType
    {
        Enemy,
        Bonus,
    }
    public SpawnObjType spawnObjType;
    public GameObject enemyPrefab;
    public GameObject flashPrefab;
    public int startSpownResource;
    public float spownRate = 60f;
    private int playerId;
    private int teamId;
    private GameObject spawnedObject;
    private NetworkAgent na;
    private int spownResource;
    private Transform barrelEndTransform;
    private Transform spownPointTransform;
    private float angle;
    private int enemyPower;
    private int playersCount;
    private float enemyPowerIncreaseCoeff;

    void Start()
    {
        // Children named BarrelEnd and SpownPoint must exist; otherwise Find returns null and the
        // GetComponent call throws.
        barrelEndTransform = transform.Find("BarrelEnd").GetComponent<Transform>();
        spownPointTransform = transform.Find("SpownPoint").GetComponent<Transform>();

        if (spawnObjType == SpawnObjType.Bonus)
        {
            // Bonus and enemy spawns get different fixed ids, which are passed to SetCharacter.
            playerId = 999;
            teamId = 999;
        }
        else
        {
            playerId = 777;
            teamId = 777;
        }
    }

    public GameObject getEnemyPrefab()
    {
        return enemyPrefab;
    }

    public void SpawnEnemy()
    {
        if (flashPrefab != null)
        {
            ObjectPoolExtensions.Spawn(flashPrefab, barrelEndTransform.position, barrelEndTransform.rotation);
        }
        if (PhotonNetwork.isMasterClient)
        {
            // InstantiateSceneObject loads the prefab by name, placing it at the barrel position
            // with the spawn point's rotation.
            spawnedObject = PhotonNetwork.InstantiateSceneObject(enemyPrefab.name, barrelEndTransform.position, spownPointTransform.rotation, 0, null);
            na = spawnedObject.GetComponent<NetworkAgent>();
            if (na != null)
            {
                na.SetCharacter(playerId, teamId);
            }
        }
        // Both counters change on every client, even where nothing is instantiated, and
        // spownResource is not checked before it is decremented.
        angle += 90;
        spownResource--;
    }

    /// <summary>
    /// Refills the resource and creates a pool of 5 flashes on each enable.
    /// </summary>
    void OnEnable()
    {
        if (flashPrefab != null)
        {
            ObjectPoolExtensions.CreatePool(flashPrefab, 5);
        }
        angle = transform.rotation.z;
        StopAllCoroutines();
        spownResource = startSpownResource;
    }

    void OnDisable()
    {

    }
}

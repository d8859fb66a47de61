using UnityEngine;

/// <summary>
/// Base of every shot, beam and damaging field: holds the shooter's ids and the damage settings,
/// and applies a hit to whatever collider a subclass reports.
/// </summary>
public class Bullet : MonoBehaviour
{
    public enum BulletType { Ballistic, Energy, Explosive, Laser, Melee }
    public enum BulletSpecialEffect { Frost, Fire, Healing }

    public BulletType bulletType = BulletType.Ballistic;
    /// <summary>
    /// Prefab damage; SetBullet replaces it unless it is given -999. Negative damage heals.
    /// </summary>
    public float damage;
    public float bulletSpeed;
    public float shootDistance;
    public int layerMask;
    public bool reduceDamageWithDistance;
    public GameObject hitEffectPrefab;

    [Space(10)]
    public bool hasSpecialEffect;
    public BulletSpecialEffect specialEffect;
    public float specialEffectPower;
    public float specialEffectTime;

    protected int playerId;
    protected int teamId;
    protected float distanceDamageReduceCoeff = 1f;
    protected Vector3 relativePos;
    protected Transform myTransform;
    protected Bullet otherBullet;
    protected SpecialBulletEffectApplyer specialBulletEffectApplyer;

    /// <summary>
    /// Value that Shooter and CharacterStats pass to keep the prefab's own damage.
    /// </summary>
    private const float keepPrefabDamage = -999f;

    public int PlayerId
    {
        get { return playerId; }
        set { playerId = value; }
    }

    public int TeamId
    {
        get { return teamId; }
        set { teamId = value; }
    }

    /// <summary>
    /// Subclasses have no Awake, so the components and pools are set up here, before their first
    /// OnEnable.
    /// </summary>
    private void Awake()
    {
        FindComponents();
        CreatePool();
    }

    /// <summary>
    /// Called right after the bullet is spawned or re-enabled: sets the owner and team, and the
    /// damage unless it is -999.
    /// </summary>
    public void SetBullet(int playerId, int teamId, float damage)
    {
        this.playerId = playerId;
        this.teamId = teamId;

        if (damage != keepPrefabDamage)
        {
            this.damage = damage;
        }
    }

    /// <summary>
    /// Applies damage * coeff to what other belongs to and returns true when it counted as a hit.
    /// A shield gets RecieveDamage; a character gets TakeDamage and the special effect. Shields and
    /// characters of the bullet's own team are passed through unless friendlyFire is set; a heal
    /// (negative damage) reaches characters of the bullet's own team only. Any other
    /// collider (walls, other bullets) counts as a hit only when hitObstacles is set. Each hit spawns
    /// the hit effect at point, and disableOnHit then stops a travelling bullet.
    /// </summary>
    protected bool SetDamage(Collider other, Vector3 point, float coeff, bool disableOnHit, bool hitObstacles, bool friendlyFire)
    {
        if (other == null)
            return false;

        ForceField forceField = other.GetComponent<ForceField>();
        CharacterStats characterStats = other.GetComponent<CharacterStats>();

        if (forceField != null)
        {
            if (!friendlyFire && IsOwnTeam(forceField.transform.root.GetComponent<NetworkAgent>()))
                return false;

            forceField.RecieveDamage(damage * coeff);
        }
        else if (characterStats != null)
        {
            bool ownTeam = IsOwnTeam(characterStats.GetComponent<NetworkAgent>());
            if (damage < 0 ? !ownTeam : !friendlyFire && ownTeam)
                return false;

            characterStats.TakeDamage(damage * coeff, point, bulletType, playerId);

            if (hasSpecialEffect)
            {
                SpecialBulletEffectApplyer applyer = characterStats.GetComponent<SpecialBulletEffectApplyer>();
                if (applyer != null)
                {
                    applyer.ApplyEffect(specialEffect, specialEffectPower, specialEffectTime, playerId);
                }
            }
        }
        else if (!hitObstacles)
        {
            return false;
        }

        if (hitEffectPrefab != null)
        {
            hitEffectPrefab.Spawn(point, Quaternion.identity);
        }

        if (disableOnHit)
        {
            DisableBullet();
        }

        return true;
    }

    private bool IsOwnTeam(NetworkAgent networkAgent)
    {
        return networkAgent != null && networkAgent.TeamId == teamId;
    }

    /// <summary>
    /// Stops the shot. The base keeps the object as it is; subclasses hide, recycle or fade it.
    /// </summary>
    protected virtual void DisableBullet()
    {
    }

    protected virtual void FindComponents()
    {
        myTransform = transform;
    }

    /// <summary>
    /// Pools the hit effect so hits take it from the pool.
    /// </summary>
    protected virtual void CreatePool()
    {
        if (hitEffectPrefab != null)
        {
            hitEffectPrefab.CreatePool();
        }
    }
}

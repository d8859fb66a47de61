using System.Collections.Generic;
using Photon;
using UnityEngine;

/// <summary>
/// The network identity of one character: its owner and team ids, the values the owning client
/// publishes to the remote copies (health, shield scale, weapon id, tilt angle), the shot and
/// ability RPCs, and the death that credits the killer and removes the character.
/// </summary>
public class NetworkAgent : PunBehaviour, IPunObservable
{
    [SerializeField]
    private int playerId;
    [SerializeField]
    private int teamId;

    private bool destroyed;

    private CharacterStats characterStats;
    private WeaponManager weaponManager;
    private AbilitiesManager abilitiesManager;
    private MovingMetricsHelper movingMetricsHelper;
    private Ai ai;

    public int PlayerId { get { return playerId; } }
    public int TeamId { get { return teamId; } }

    /// <summary>
    /// The ids stamped on this character's bullets: the hacker's while its Ai is hacked.
    /// </summary>
    public int PlayerIdAi { get { return ai != null && ai.IsHacked ? ai.HackerPlayerId : playerId; } }
    public int TeamIdAi { get { return ai != null && ai.IsHacked ? ai.HackerTeamId : teamId; } }

    /// <summary>
    /// True on the one client that simulates this character: offline, for an object without a
    /// PhotonView, or when the PhotonView is mine.
    /// </summary>
    public bool LocalControl
    {
        get
        {
            if (PhotonNetwork.offlineMode)
            {
                return true;
            }
            PhotonView view = photonView;
            return view == null || view.isMine;
        }
    }

    public bool LocalGame { get { return PhotonNetwork.offlineMode; } }

    /// <summary>
    /// The material set of the owner, applied to the wreck.
    /// </summary>
    public int MaterialId { get; set; }

    // Synchronised values: the local copy writes them, remote copies read them.
    public float CurrentHealth { get; set; }
    public float MaxHealth { get; set; }
    public float ForceFieldScale { get; set; }
    public int ActiveVeaponNum { get; set; }
    public float WpRotAngle { get; set; }
    public float WpRotSpeed { get; set; }
    public bool HaveMultipleWeapons { get; set; }

    public ForceFieldNetworked ForceFieldNetworked { get; set; }
    public ForceFieldSimple ForceFieldSimple { get; set; }

    void Awake()
    {
        characterStats = GetComponent<CharacterStats>();
        weaponManager = GetComponent<WeaponManager>();
        abilitiesManager = GetComponent<AbilitiesManager>();
        movingMetricsHelper = GetComponent<MovingMetricsHelper>();
        ai = GetComponent<Ai>();
    }

    void OnEnable()
    {
        // A pooled character dies again after it is spawned anew, and comes back at full health
        // (CharacterStats sets its health up once per instance).
        destroyed = false;
        if (characterStats != null && characterStats.currentHealth <= 0)
        {
            characterStats.SetAlive(1f);
        }
    }

    public string PlayerName()
    {
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (player.ID == playerId)
            {
                return player.NickName;
            }
        }
        return null;
    }

    /// <summary>
    /// Stores the ids, registers the character as searchable and lets every part re-read its
    /// control and team.
    /// </summary>
    public void SetCharacter(int _playerId, int _teamId)
    {
        playerId = _playerId;
        teamId = _teamId;

        // A player's team is also kept on its score counter, which team counts read.
        if (GetComponent<PlayerController>() != null)
        {
            NetworkScoreCounter counter = NetworkScoreCounter.GetCounter(playerId);
            if (counter != null)
            {
                counter.teamId = teamId;
            }
        }

        if (characterStats != null)
        {
            characterStats.SetSearhableCharacter();
            characterStats.CheckLocalControl();
        }
        if (weaponManager != null)
        {
            weaponManager.CheckLocalControl();
            // The weapon manager publishes later changes itself; this publishes the current one.
            if (LocalControl)
            {
                ActiveVeaponNum = weaponManager.ActiveWeaponNum;
            }
        }
        if (movingMetricsHelper != null)
        {
            movingMetricsHelper.CheckLocalControl();
        }
        if (ForceFieldNetworked != null)
        {
            ForceFieldNetworked.CheckLocalControl();
        }
        if (ForceFieldSimple != null)
        {
            ForceFieldSimple.CheckLocalControl();
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(playerId);
            stream.SendNext(teamId);
            stream.SendNext(CurrentHealth);
            stream.SendNext(MaxHealth);
            stream.SendNext(ForceFieldScale);
            stream.SendNext(ActiveVeaponNum);
            stream.SendNext(WpRotAngle);
        }
        else
        {
            int newPlayerId = (int)stream.ReceiveNext();
            int newTeamId = (int)stream.ReceiveNext();
            if (newPlayerId != playerId || newTeamId != teamId)
            {
                SetCharacter(newPlayerId, newTeamId);
            }
            CurrentHealth = (float)stream.ReceiveNext();
            MaxHealth = (float)stream.ReceiveNext();
            ForceFieldScale = (float)stream.ReceiveNext();
            ActiveVeaponNum = (int)stream.ReceiveNext();
            WpRotAngle = (float)stream.ReceiveNext();

            // Until the owner has set its health up there is nothing to apply.
            if (characterStats != null && MaxHealth > 0)
            {
                characterStats.UpdateHealth();
            }
            if (weaponManager != null)
            {
                weaponManager.WeaponChange(ActiveVeaponNum);
            }
        }
    }

    /// <summary>
    /// Only the owner sends; the shot already ran here, so it goes to the other clients.
    /// </summary>
    public void SendShootRPC(int weaponIndex, Quaternion rotation, Vector3 position)
    {
        if (!LocalControl || photonView == null)
        {
            return;
        }
        photonView.RPC("ShootRPC", PhotonTargets.Others, weaponIndex, rotation, position);
    }

    [PunRPC]
    void ShootRPC(int weaponIndex, Quaternion rotation, Vector3 position)
    {
        if (weaponManager != null)
        {
            weaponManager.ShootRPC(weaponIndex, rotation, position);
        }
    }

    public void SendAbilityRPC(int abilityType, int abilityId)
    {
        if (!LocalControl || photonView == null)
        {
            return;
        }
        photonView.RPC("AbilityRPC", PhotonTargets.Others, abilityType, abilityId);
    }

    [PunRPC]
    void AbilityRPC(int abilityType, int abilityId)
    {
        if (abilitiesManager != null)
        {
            abilitiesManager.UseAbility(abilityType, abilityId);
        }
    }

    /// <summary>
    /// Network-instantiates the prefab and gives it this character's ids, so a drone counts as
    /// one of its owner's characters and a shot hits only other teams.
    /// </summary>
    public GameObject ClientSpawn(string prefabName, bool protector, Vector3 position, Quaternion rotation)
    {
        GameObject spawned = PhotonNetwork.Instantiate(prefabName, position, rotation, 0);
        if (spawned == null)
        {
            return null;
        }
        NetworkAgent na = spawned.GetComponent<NetworkAgent>();
        if (na != null)
        {
            na.SetCharacter(playerId, teamId);
        }
        else
        {
            Bullet bullet = spawned.GetComponent<Bullet>();
            if (bullet != null)
            {
                bullet.SetBullet(PlayerIdAi, TeamIdAi, -999f);
            }
        }
        return spawned;
    }

    /// <summary>
    /// The death of this character. CharacterStats calls it on every update while health stays at
    /// or below zero, so only the first call counts.
    /// </summary>
    public void Destroy(int lastHitterId)
    {
        if (destroyed)
        {
            return;
        }
        destroyed = true;

        bool isPlayer = GetComponent<PlayerController>() != null;
        // A character's own id (a self-destructing drone) credits nobody.
        bool credited = lastHitterId != playerId;
        int rewardScore = characterStats != null ? characterStats.GetRewardScore() : 0;

        if (credited && lastHitterId == PlayerSpawner.PlayerId && characterStats != null)
        {
            ScoreManager.ChangeScore(rewardScore);
            CrystalsManager.ChangeExperienceCount(characterStats.GetRewardExp());
        }

        NetworkScoreCounter killer = credited ? NetworkScoreCounter.GetCounter(lastHitterId) : null;
        if (killer != null)
        {
            killer.kills++;
            killer.score += rewardScore;
        }

        if (isPlayer)
        {
            NetworkScoreCounter victim = NetworkScoreCounter.GetCounter(playerId);
            if (victim != null)
            {
                victim.deaths++;
            }

            if (killer != null && PlayerSpawner.TeamBasedGameMode)
            {
                Director director = ObjectFinder.GetDirector();
                if (director != null)
                {
                    if (killer.teamId == 0)
                    {
                        director.TeamRedScore++;
                    }
                    else if (killer.teamId == 1)
                    {
                        director.TeamBlueScore++;
                    }
                }
            }

            if (NetworkMsgVisualizer.instance != null)
            {
                KillMessage.KillMessageType type = KillMessage.KillMessageType.Regular;
                if (lastHitterId == PlayerSpawner.PlayerId)
                {
                    type = KillMessage.KillMessageType.MyFrag;
                }
                else if (playerId == PlayerSpawner.PlayerId)
                {
                    type = KillMessage.KillMessageType.MeFragged;
                }
                NetworkMsgVisualizer.ShowKillMessage(lastHitterId, playerId, teamId, type);
            }
        }

        // The controlling client drops the bonuses once for everyone.
        BonusSpawner bonusSpawner = GetComponent<BonusSpawner>();
        if (bonusSpawner != null && LocalControl)
        {
            List<GameObject> bonusPack = bonusSpawner.GetBonusPack();
            if (bonusPack != null)
            {
                foreach (GameObject bonus in bonusPack)
                {
                    if (LocalGame)
                    {
                        bonus.Spawn(transform.position, Quaternion.identity);
                    }
                    else
                    {
                        PhotonNetwork.InstantiateSceneObject(bonus.name, transform.position, Quaternion.identity, 0, null);
                    }
                }
            }
        }

        if (characterStats != null)
        {
            characterStats.CharacterDeath();
        }

        // Online, a networked character is removed by its owner for every client. Anything else is
        // recycled to its pool, or destroyed when it never came from one.
        if (!LocalGame && photonView != null)
        {
            if (photonView.isMine)
            {
                PhotonNetwork.Destroy(gameObject);
            }
        }
        else
        {
            gameObject.Recycle();
        }
    }
}

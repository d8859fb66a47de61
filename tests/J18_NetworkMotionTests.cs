/*
 * Tests for ship state synchronisation between an owner copy and a remote copy. Ship builds both
 * copies with the same components in the same order. Sync streams each observed component of the
 * owner into its counterpart on the remote copy, and the tests then run frames and check the
 * remote position, platform tilt, health and received values.
 */
using UnityEngine;
using Xunit;
using static J13J19Scene;

public class J18_NetworkMotionTests
{
    // The up of a weapon platform rolled 30 degrees to the right, as a ship turned 90 degrees off its course tilts.
    static readonly Vector3 Tilted = new Vector3(0.5f, 0.866f, 0f);

    // A ship as its prefab holds it; owner 1 is this client's copy, another owner a remote copy.
    static GameObject Ship(string name, int ownerId)
    {
        GameObject go = Off(name);
        go.AddComponent<PhotonView>().ownerId = ownerId;
        go.AddComponent<NetworkAgent>();
        go.AddComponent<NetworkTransformAgent>();
        go.AddComponent<LagCompensator>();
        ComponentFinder parts = go.AddComponent<ComponentFinder>();
        parts.weaponPlatform = new GameObject("WeaponPlatform").transform;
        parts.weaponPlatform.SetParent(go.transform, false);
        go.AddComponent<MovingMetricsHelper>().calculateWpRotAngle = true;
        go.AddComponent<SpaceshipAnimationControl>();
        go.SetActive(true);
        return go;
    }

    // One network update: every observed component of the owner writes, the remote copy's same component reads.
    static void Sync(GameObject owner, GameObject remote)
    {
        IPunObservable[] from = owner.GetComponents<IPunObservable>();
        IPunObservable[] to = remote.GetComponents<IPunObservable>();
        // Components are paired by index, so both copies must list their observers in the same
        // order. Ship guarantees this by adding them identically. A fresh stream per pair means
        // each reader sees only its counterpart's writes.
        for (int i = 0; i < from.Length; i++)
        {
            PhotonStream stream = new PhotonStream(true);
            from[i].OnPhotonSerializeView(stream, new PhotonMessageInfo());
            to[i].OnPhotonSerializeView(new PhotonStream(false, stream.ToArray()), new PhotonMessageInfo());
        }
    }

    static Transform Platform(GameObject ship)
    {
        return ship.GetComponent<ComponentFinder>().weaponPlatform;
    }

    [Fact]
    public void J18_RemoteCopyFollowsAndTiltsLikeTheOwner()
    {
        Begin();
        Online("1", 10);
        GameObject owner = Ship("Mine", 1);
        GameObject remote = Ship("Theirs", 2);
        owner.GetComponent<NetworkAgent>().SetCharacter(1, 1);
        Engine.Run(2f / 60f);

        // The owner moves 3 units along x over 60 frames, with a sync each frame. The remote copy
        // must then report a 90 degree platform angle, trail within 1 unit, and tilt.
        for (int i = 0; i < 60; i++)
        {
            owner.transform.position += new Vector3(3f / 60f, 0f, 0f);
            Engine.Frame();
            Sync(owner, remote);
        }
        Assert.Equal(90f, remote.GetComponent<NetworkAgent>().WpRotAngle, 1);
        Near(owner.transform.position, remote.transform.position, 1f);
        Near(Tilted, Platform(remote).up, 0.05f);

        // After 60 still frames the remote copy has caught up within 0.05 and its platform is
        // upright again.
        for (int i = 0; i < 60; i++)
        {
            Engine.Frame();
            Sync(owner, remote);
        }
        Near(owner.transform.position, remote.transform.position, 0.05f);
        Near(Vector3.up, Platform(remote).up, 0.05f);
        NoErrors();
    }

    [Fact]
    public void J18_OwnerValuesReachTheRemoteCopyThroughTheStream()
    {
        Begin();
        Online("0", 10);
        GameObject owner = Ship("Mine", 1);
        GameObject remote = Ship("Theirs", 2);
        NetworkAgent mine = owner.GetComponent<NetworkAgent>();
        mine.SetCharacter(1, 1);
        mine.CurrentHealth = 40f;
        mine.MaxHealth = 120f;
        mine.ForceFieldScale = 0.5f;
        mine.ActiveVeaponNum = 20;
        // The moving speed is sent as a vector (0, 0, 4) and arrives as LinearMovingSpeed 4.
        owner.GetComponent<NetworkTransformAgent>().SetSynchronizedValues(new Vector3(0f, 0f, 4f), 0f);

        Sync(owner, remote);
        NetworkAgent theirs = remote.GetComponent<NetworkAgent>();
        // Player and team ids, both healths, the force field scale and the weapon number all
        // arrive. The remote copy never takes local control.
        Assert.Equal(new[] { 1f, 1f, 40f, 120f, 0.5f, 20f }, new[] { theirs.PlayerId, theirs.TeamId, theirs.CurrentHealth, theirs.MaxHealth, theirs.ForceFieldScale, (float)theirs.ActiveVeaponNum });
        Assert.Equal(4f, remote.GetComponent<NetworkTransformAgent>().LinearMovingSpeed);
        Assert.False(theirs.LocalControl);
    }

    [Fact]
    public void J18_LagCompensatorEasesTheRemoteCopyTowardTheReceivedPosition()
    {
        Begin();
        Online("1", 10);
        GameObject owner = Ship("Mine", 1);
        GameObject remote = Ship("Theirs", 2);
        owner.transform.position = new Vector3(10f, 0f, 0f);
        Engine.Frame();
        Sync(owner, remote);

        // The first frame closes 5/60 of the 10-unit gap, about 0.83 units. Within 2 s the remote
        // copy reaches the received position, while the owner stays where it was placed.
        Engine.Frame();
        Near(new Vector3(10f * 5f / 60f, 0f, 0f), remote.transform.position);
        Engine.Run(2f);
        Near(new Vector3(10f, 0f, 0f), remote.transform.position);
        Near(new Vector3(10f, 0f, 0f), owner.transform.position, 1e-4f);
    }

    [Fact]
    public void J18_FirstUpdateIsNotExtrapolatedByTheTimeSinceStart()
    {
        Begin();
        Online("1", 10);
        GameObject owner = Ship("Mine", 1);
        GameObject remote = Ship("Theirs", 2);
        // The owner reports a velocity of 1, and the remote copy predicts with it. The 5 s that
        // pass before the first update must not count as lag, so the remote copy stays at the
        // origin.
        owner.GetComponent<LagCompensator>().myVelocity = new Vector3(1f, 0f, 0f);
        remote.GetComponent<LagCompensator>().velocityPredictionValue = 1f;
        Engine.Run(5f);
        Sync(owner, remote);

        Engine.Run(2f);
        Near(Vector3.zero, remote.transform.position);
    }

    [Fact]
    public void J18_TiltFollowsThePlatformAngleOnlyWhileMoving()
    {
        Begin();
        Online("1", 10);
        GameObject owner = Ship("Mine", 1);
        GameObject remote = Ship("Theirs", 2);
        NetworkAgent mine = owner.GetComponent<NetworkAgent>();
        NetworkTransformAgent motion = owner.GetComponent<NetworkTransformAgent>();

        // The same 90 degree angle gives no tilt at zero speed and a 30 degree roll at speed 3.
        mine.WpRotAngle = 90f;
        motion.SetSynchronizedValues(Vector3.zero, 0f);
        Sync(owner, remote);
        Engine.Run(1f);
        Near(Vector3.up, Platform(remote).up, 0.01f);

        mine.WpRotAngle = 90f;
        motion.SetSynchronizedValues(new Vector3(3f, 0f, 0f), 0f);
        Sync(owner, remote);
        Engine.Run(1f);
        Near(Tilted, Platform(remote).up, 0.05f);
    }

    [Fact]
    public void J18_ARemoteCopyShowsTheHealthOfItsFirstUpdate()
    {
        Begin();
        Online("1", 10);
        Hud();
        GameObject remote = Off("Theirs");
        remote.AddComponent<PhotonView>().ownerId = 2;
        NetworkAgent agent = remote.AddComponent<NetworkAgent>();
        CharacterStats stats = remote.AddComponent<CharacterStats>();
        stats.maxHealth = 375f;
        remote.AddComponent<ComponentFinder>();
        remote.SetActive(true);
        PhotonStream stream = new PhotonStream(true);
        // This update is written by hand in the order the agent reads it, with health 120 of a
        // maximum of 375.
        foreach (object value in new object[] { 2, 2, 120f, 375f, 1f, 0, 0f })
        {
            stream.SendNext(value);
        }

        agent.OnPhotonSerializeView(new PhotonStream(false, stream.ToArray()), new PhotonMessageInfo());
        // Two frames after the first update, the stats show the received health and keep the
        // maximum of 375.
        Engine.Run(2f / 60f);
        Assert.Equal(120f, stats.currentHealth);
        Assert.Equal(375f, stats.maxHealth);
        NoErrors();
    }
}

/*
 * Tests the arena's game rules, each on a fresh Arena, because xUnit makes a new JobTests per test
 * and the field initializer clears and rebuilds the scene. Tests act as client 1 by setting
 * LocalClientId and drive time with Engine.Frame. Time.time keeps running across tests, and
 * counter tallies are read first and compared relative to that.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using Xunit;

public class JobTests
{
    readonly Arena arena = new();

    Vector3 RigCamera => arena.Rig.head.position;

    [Fact]
    public void PlayersJoinTheirTeamsPointsInTurnAndOnlyTheHostsRigMovesThroughOriginElseCamera()
    {
        var (blue, red) = (arena.Spawns.bluePoints, arena.Spawns.redPoints);
        Assert.Equal((0, 1), (arena.Host.TeamIdServer, arena.Remote.TeamIdServer));
        // The host and the remote each take their team's first point, and the rig camera is
        // expected on blue 0 as well.
        Assert.Equal((blue[0].position, red[0].position, blue[0].position), (arena.Host.transform.position, arena.Remote.transform.position, RigCamera));
        Assert.Equal((arena.BlueMaterial, arena.RedMaterial),
            (arena.Host.body.GetComponent<Renderer>().material, arena.Remote.head.GetComponent<Renderer>().material));
        // Tuple items run left to right: id 3 is odd and takes red 1, the second red point after
        // the remote's; id 2 then takes blue 1.
        Assert.Equal((red[1].position, blue[1].position), (arena.Player(3).transform.position, arena.Player(2).transform.position));
        arena.Spawns.bluePoints = new Transform[0];
        // With no blue points, player 0 is expected to stay where Point left it, at the origin,
        // and the rig camera is expected not to move.
        Assert.Equal((Vector3.zero, blue[0].position), (arena.Player(0).transform.position, RigCamera));
        arena.Rig.root = arena.Rig.head;
        arena.Host.TryTeleportRig(new Vector3(3, 0, 3));
        Assert.Equal(new Vector3(3, 0, 3), RigCamera);
    }

    [Fact]
    public void OnlyTheOwnersAvatarFollowsTheRigAndItsBodyEases()
    {
        var (rig, host) = (arena.Rig, arena.Host);
        rig.head.localPosition = new Vector3(0.4f, 1.7f, 0.2f);
        var (body, remoteHead) = (host.body.position, arena.Remote.head.position);
        Engine.Frame();
        Assert.Equal((rig.root.position, rig.head.position, rig.rightHand.position),
            (host.root.position, host.head.position, host.rightHand.position));
        // The body must end at least 0.01 closer to the head than before, yet not on it: it eases
        // rather than snaps.
        Assert.InRange((rig.head.position - host.body.position).magnitude, 0.01f, (rig.head.position - body).magnitude - 0.01f);
        // The remote is owned by client 1, not the local id 0, and its head is expected to stay
        // put.
        Assert.Equal(remoteHead, arena.Remote.head.position);
    }

    [Fact]
    public void TheGunGoesToTheGrabbingClientAndBack() => GrabAndRelease(arena.GunGrab);

    [Fact]
    public void TheCrateGoesToTheSelectingClientAndBack() => GrabAndRelease(arena.Crate);

    /// <summary>
    /// As client 1, a grab should hand ownership to 1 and make the body kinematic; a release
    /// returns it to the server, id 0.
    /// </summary>
    void GrabAndRelease(XRGrabInteractable item)
    {
        var (net, body) = (item.GetComponent<NetworkObject>(), item.GetComponent<Rigidbody>());
        arena.Network.LocalClientId = 1;
        item.Select();
        Assert.Equal((1ul, true), (net.OwnerClientId, body.isKinematic));
        item.Deselect();
        Assert.Equal((0ul, false), (net.OwnerClientId, body.isKinematic));
    }

    [Fact]
    public void OnlyTheOwnersHeldGunFiresAlongItsMuzzleAtMostAtItsFireRateAndWithABulletPrefab()
    {
        Assert.Null(arena.Fire());
        arena.GunGrab.Select();
        arena.Muzzle.rotation = Quaternion.LookRotation(new Vector3(1, 0, 1));
        var bullet = arena.Fire();
        Assert.Equal((arena.Muzzle.position, arena.Muzzle.forward * 120), (bullet.transform.position, bullet.GetComponent<Rigidbody>().linearVelocity));
        // A shot 0.15 s after the last is too soon; after 0.1 s more, 0.25 s in all, the gun is
        // expected to fire.
        Engine.Frame(0.15f);
        Assert.Null(arena.Fire());
        Engine.Frame(0.1f);
        Assert.NotNull(arena.Fire());
        Engine.Frame(0.25f);
        // Client 1 takes the gun, so the host's trigger is then expected to fire nothing.
        arena.Network.LocalClientId = 1;
        arena.GunGrab.Select();
        arena.Network.LocalClientId = 0;
        Assert.Null(arena.Fire());
        arena.GunGrab.Select();
        Engine.Set(arena.Gun, "bulletPrefab", null);
        Assert.Null(arena.Fire());
    }

    [Fact]
    public void ABulletSlowsOnAWallHurtsAPlayerAndLivesItsLifetime()
    {
        arena.GunGrab.Select();
        var bullet = arena.Fire();
        var body = bullet.GetComponent<Rigidbody>();
        (body.angularVelocity, body.linearVelocity) = (new Vector3(0, 0, 20), new Vector3(0, 0, 100));
        Arena.Hit(bullet, arena.Wall);
        // A wall hit keeps 35% of each velocity: (0, 0, 100) becomes (0, 0, 35) and spin 20
        // becomes 7.
        Assert.Equal((new Vector3(0, 0, 35), new Vector3(0, 0, 7)), (body.linearVelocity, body.angularVelocity));
        Engine.Frame(0.25f);
        var hit = arena.Fire();
        // The first bullet is now 4.95 s old and must still fly; 0.1 s more takes it past its
        // lifetime.
        Engine.Frame(4.7f);
        Assert.True(bullet);
        Arena.Hit(hit, arena.Remote);
        // A hit on a player is expected to leave 90 hp and destroy the bullet.
        Assert.Equal((90, false), (Arena.Hp(arena.Remote), (bool)hit));
        Engine.Frame(0.1f);
        Assert.False(bullet);
    }

    [Fact]
    public void TheKillingHitRestoresHpAndSendsTheOwnersRigToItsTeamsSpawn()
    {
        Engine.Frame();
        var (health, blue) = (arena.Host.GetComponent<TargetHealth>(), arena.Counter.Blue);
        health.maxHp = 50;
        health.OnNetworkSpawn();
        health.ApplyDamageServerRpc(40);
        Assert.Equal((10, blue), (Arena.Hp(arena.Host), arena.Counter.Blue));
        arena.Rig.root.position = new Vector3(50, 0, 50);
        health.ApplyDamageServerRpc(10);
        Assert.Equal((50, blue + 1), (Arena.Hp(arena.Host), arena.Counter.Blue));
        Assert.Equal(arena.Spawns.bluePoints[0].position, RigCamera);
        Assert.True(arena.Rig.GetComponent<CharacterController>().enabled);
        Assert.Equal(arena.Rig.root.position, arena.Host.root.position);
    }

    [Fact]
    public void SentHomeAPlayerTakesItsSpawnTheOwnersRigFollowsAndItsTeamCounts()
    {
        var (blue, red, rig, home) = (arena.Counter.Blue, arena.Counter.Red, RigCamera, new Vector3(-12, 0, 5));
        arena.Remote.ServerTeleportHome(home);
        Assert.Equal((home, red + 1, rig), (arena.Remote.transform.position, arena.Counter.Red, RigCamera));
        arena.Rig.root.position = home;
        // With the rig moved off first, the host's trip to the old camera point must bring the
        // camera back there.
        arena.Host.ServerTeleportHome(rig);
        Assert.Equal((rig, blue + 1, rig), (arena.Host.transform.position, arena.Counter.Blue, RigCamera));
    }

    [Fact]
    public void OnlyIdZeroCountsBlueAndASecondCounterDestroysItself()
    {
        var (blue, red) = (arena.Counter.Blue, arena.Counter.Red);
        foreach (var id in new[] { 0, 5 }) arena.Counter.AddTeleport(id);
        Assert.Equal((blue + 1, red + 1), (arena.Counter.Blue, arena.Counter.Red));
        // AddComponent runs Awake at once, so the second manager's GameObject is already destroyed
        // and tests false.
        Assert.False(new GameObject("Second").AddComponent<TeleportCounterManager>().gameObject);
        Assert.Same(arena.Counter, TeleportCounterManager.Instance);
    }

    [Fact]
    public void TheLabelsShowTheSwappedTalliesFollowAChangeAndWaitForAManager()
    {
        Engine.Frame();
        arena.Counter.AddTeleport(0);
        // Each label is expected to show the other team's tally.
        Assert.Equal(($"{arena.Counter.Red}", $"{arena.Counter.Blue}"), (arena.BlueLabel.text, arena.RedLabel.text));
        Object.Destroy(arena.Counter.gameObject);
        var label = new GameObject("Label").AddComponent<TextMeshProUGUI>();
        label.text = "-";
        Arena.Scoreboard(label, label);
        Engine.Frame();
        Assert.Equal("-", label.text);
    }
}

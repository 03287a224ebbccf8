/*
 * Builds one host scene and keeps handles to its parts for the walk-through and the tests. The
 * constructor clears the static scene list and starts the host first. It then adds the spawn
 * points, game manager, teleport counter and scoreboard, the host's rig, players for clients 0 and
 * 1, a gun with a bullet prefab, a crate and a wall. Fire and Hit play the hand's trigger and the
 * physics report. Hp reads a private field by reflection.
 */
using System.Linq;
using TMPro;
using Unity.Netcode;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit.Interactables;

// The engine's part: the arena's scene as the engine loads it, host started.
public class Arena
{
    public readonly Material RedMaterial = new("Red"), BlueMaterial = new("Blue");
    public readonly NetworkManager Network;
    public readonly TeamSpawnPoints Spawns;
    public readonly TeleportCounterManager Counter;
    public readonly TextMeshProUGUI BlueLabel, RedLabel;
    public readonly VRRigReference Rig;
    public readonly NetworkPlayer Host, Remote;
    public readonly NetcodeGun Gun;
    public readonly XRGrabInteractable GunGrab;
    public readonly Transform Muzzle;
    public readonly NetworkServerGrabInteractable Crate;
    public readonly Collider Wall;

    public Arena()
    {
        // Engine.Objects is static and outlives each Arena, so clearing it first keeps an earlier
        // test's objects out of Bullets, Camera.main and frame updates.
        Engine.Clear();
        (Network = Add<NetworkManager>("Network manager")).StartHost();
        Spawns = Add<TeamSpawnPoints>("Spawn points");
        // Two points per team: GetSpawnPoint takes them in turn with index % Length, so a third
        // blue call gets Blue 1 again.
        Spawns.bluePoints = new[] { Point("Blue 1", new(-10, 0, -2)), Point("Blue 2", new(-10, 0, 2)) };
        Spawns.redPoints = new[] { Point("Red 1", new(10, 0, -2)), Point("Red 2", new(10, 0, 2)) };
        Add<GameManager>("Game manager");
        (Counter = Add<TeleportCounterManager>("Teleport counter")).NetworkObject.Spawn();
        Scoreboard(BlueLabel = Add<TextMeshProUGUI>("Blue label"), RedLabel = Add<TextMeshProUGUI>("Red label"));

        Rig = Add<VRRigReference>("XR rig");
        // Root is the rig object itself, and head and hands are its children, so setting
        // root.position moves them by the same offset.
        Rig.root = Rig.transform;
        Rig.head = Point("Head", new(0, 1.6f, 0), Rig.root);
        Rig.leftHand = Point("Left hand", new(-0.3f, 1.2f, 0.3f), Rig.root);
        Rig.rightHand = Point("Right hand", new(0.3f, 1.2f, 0.3f), Rig.root);
        // The head's camera is the XROrigin camera, so MoveCameraToWorldLocation shifts the rig by
        // the gap between the target and the head.
        Rig.gameObject.AddComponent<XROrigin>().Camera = Rig.head.gameObject.AddComponent<Camera>();
        Rig.gameObject.AddComponent<CharacterController>();
        (Host, Remote) = (Player(0), Player(1));

        // Engine.Prefab keeps the bullet out of the scene list, so Bullets does not count it and
        // it gets no Start or Update; Instantiate copies its components onto each clone.
        var bullet = Engine.Prefab("Bullet");
        bullet.AddComponent<NetworkObject>();
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<ProjectileBullet>();
        Gun = Add<NetcodeGun>("gun", new(0, 1, 1));
        Engine.Set(Gun, "muzzle", Muzzle = Point("Muzzle", new(0, 0.1f, 0.3f), Gun.transform));
        Engine.Set(Gun, "bulletPrefab", bullet.GetComponent<NetworkObject>());
        Gun.NetworkObject.Spawn();
        GunGrab = Gun.GetComponent<XRGrabInteractable>();
        (Crate = Add<NetworkServerGrabInteractable>("crate", new(2, 0, 0))).GetComponent<NetworkObject>().Spawn();
        Wall = Add<Collider>("Wall", new(0, 0, 20));
    }

    public ProjectileBullet[] Bullets =>
        Engine.Objects.Select(o => o.GetComponent<ProjectileBullet>()).Where(b => b != null).ToArray();

    public static int Hp(NetworkPlayer player) =>
        Engine.Get<NetworkVariable<int>>(player.GetComponent<TargetHealth>(), "hp").Value;

    public static void Scoreboard(TextMeshProUGUI blueText, TextMeshProUGUI redText)
    {
        var board = Add<TeleportCounterUI>("Scoreboard");
        Engine.Set(board, "blueText", blueText);
        Engine.Set(board, "redText", redText);
    }

    /// <summary>
    /// Builds a player whose five parts all start at its own position. SpawnWithOwnership comes
    /// last, so OnNetworkSpawn runs with every part, material and component already in place.
    /// </summary>
    public NetworkPlayer Player(ulong clientId)
    {
        var player = Add<NetworkPlayer>("Player " + clientId);
        Transform Part(string name) => Point(name, default, player.transform);
        (player.root, player.head, player.leftHand, player.rightHand, player.body) =
            (Part("Avatar"), Part("Avatar head"), Part("Left hand"), Part("Right hand"), Part("Body"));
        player.head.gameObject.AddComponent<Renderer>();
        player.body.gameObject.AddComponent<Renderer>();
        (player.redMaterial, player.blueMaterial) = (RedMaterial, BlueMaterial);
        player.gameObject.AddComponent<TargetHealth>();
        player.gameObject.AddComponent<PlayerRespawnSimple>();
        // Hit puts this collider into the Collision it sends to a bullet.
        player.gameObject.AddComponent<Collider>();
        player.gameObject.AddComponent<NetworkObject>().SpawnWithOwnership(clientId);
        return player;
    }

    // The trigger of the hand on the gun: the bullet fired, or null.
    public ProjectileBullet Fire()
    {
        // Counts bullets before and after the trigger, so a refused pull gives null rather than an
        // older bullet; Instantiate appends each clone, so the last one is the shot just fired.
        var before = Bullets.Length;
        GunGrab.Activate();
        return Bullets.Length > before ? Bullets[^1] : null;
    }

    // The physics engine's report of a bullet striking something.
    public static void Hit(Component bullet, Component target) =>
        bullet.gameObject.SendMessage("OnCollisionEnter", new Collision(target.GetComponent<Collider>()));

    static T Add<T>(string name, Vector3 position = default) where T : Component =>
        Point(name, position).gameObject.AddComponent<T>();

    /// <summary>
    /// The parent is set before localPosition because the local setter adds the parent's current
    /// position; with no parent the value is a world position.
    /// </summary>
    static Transform Point(string name, Vector3 position = default, Transform parent = null)
    {
        var point = new GameObject(name).transform;
        point.parent = parent;
        point.localPosition = position;
        return point;
    }
}

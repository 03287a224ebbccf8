/*
 * Walks one Arena through a scripted session and prints each step. The steps are team placement,
 * the host's avatar over three frames after the rig moves, and ownership and kinematic state as
 * clients grab and release the gun and crate. Then come shots and their limits, a wall hit and a
 * bullet's expiry, and ten hits on each player with teleport tallies and labels.
 */
using System;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit.Interactables;

var arena = new Arena();
var (host, remote, rig) = (arena.Host, arena.Remote, arena.Rig);
void Say(string line) => Console.WriteLine(line);
void Hand(ulong client, XRGrabInteractable item, bool grip)
{
    arena.Network.LocalClientId = client;
    if (grip) item.Select(); else item.Deselect();
    Say($"   client {client} {(grip ? "grabs" : "releases")} the {item.gameObject.name}: owner "
        + $"{item.GetComponent<NetworkObject>().OwnerClientId}, kinematic {item.GetComponent<Rigidbody>().isKinematic}");
    // Hand acts as another client by switching LocalClientId, and resets it to 0 so later Fire
    // calls and frames run as the host.
    arena.Network.LocalClientId = 0;
}

Say("1. Both players join");
foreach (var p in new[] { host, remote })
    Say($"   player {p.OwnerClientId}: team {p.TeamIdServer} at {p.transform.position}, {p.body.GetComponent<Renderer>().material.name}");
Say($"   host's rig camera at {rig.head.position}");

Say("2. The headset and hands move: the host's avatar follows, player 1's stays");
rig.head.localPosition = new Vector3(0.4f, 1.7f, 0.2f);
rig.leftHand.localPosition = new Vector3(-0.5f, 1.3f, 0.6f);
rig.rightHand.localPosition = new Vector3(0.5f, 1.3f, 0.6f);
for (var frame = 1; frame <= 3; frame++)
{
    Engine.Frame();
    Say($"   frame {frame}: host head {host.head.position}, hands {host.leftHand.position} {host.rightHand.position}, body {host.body.position};"
        + $" player 1 head {remote.head.position}");
}

Say("3. The gun");
Hand(1, arena.GunGrab, true);
Hand(1, arena.GunGrab, false);
Hand(0, arena.GunGrab, true);
// The muzzle is turned too, since rotation here does not pass to children; its forward becomes
// (0.71, 0, 0.71).
arena.Gun.transform.rotation = arena.Muzzle.rotation = Quaternion.LookRotation(new Vector3(1, 0, 1));
// Count tests each bullet with Object's implicit bool, so a refused pull's null counts as zero.
Say($"   two trigger pulls at once fire {new[] { arena.Fire(), arena.Fire() }.Count(b => b)} bullet");
Engine.Frame(0.25f);
var bullet = arena.Fire();
var body = bullet.GetComponent<Rigidbody>();
Say($"   0.25 s later, turned: muzzle forward {arena.Muzzle.forward}, bullet velocity {body.linearVelocity}");

Say("4. The crate");
Hand(1, arena.Crate, true);
Hand(1, arena.Crate, false);

Say("5. Bullets");
body.angularVelocity = new Vector3(0, 0, 20);
Arena.Hit(bullet, arena.Wall);
Say($"   one spinning at (0, 0, 20) hits the wall: velocity {body.linearVelocity}, spin {body.angularVelocity}");
Engine.Frame(4.9f);
Say($"   at 4.9 s it is {(bullet ? "flying" : "despawned")}");
Engine.Frame(0.2f);
Say($"   at 5.1 s it is {(bullet ? "flying" : "despawned")}");
foreach (var target in new[] { remote, host })
{
    // Select is lazy: the frames, shots and hits run only when string.Join reads hp below, and
    // that happens before Bullets.Length in the same string.
    var hp = Enumerable.Range(0, 10).Select(_ =>
    {
        Engine.Frame(0.25f);
        Arena.Hit(arena.Fire(), target);
        return Arena.Hp(target);
    });
    Say($"   ten hits on player {target.OwnerClientId}: hp {string.Join(", ", hp)}; bullets left: {arena.Bullets.Length}");
    Say($"   player {target.OwnerClientId} at {target.transform.position}; host's rig camera at {rig.head.position}");
    Say($"6. teleports blue {arena.Counter.Blue}, red {arena.Counter.Red}; "
        + $"labels blue \"{arena.BlueLabel.text}\", red \"{arena.RedLabel.text}\"");
}

/*
 * A networked XR gun. When a client grabs it, a server RPC gives ownership to that client and
 * makes the body kinematic; on release, ownership goes back to the server and physics resumes. A
 * trigger press on the owning, holding client passes a local cooldown and sends the muzzle pose to
 * the server. The server repeats the cooldown with its own clock and spawns a moving networked
 * bullet. XR listeners exist only on client instances, between network spawn and despawn.
 */
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit.Interactables;

[RequireComponent(typeof(NetworkObject))]
[RequireComponent(typeof(NetworkTransform))]
[RequireComponent(typeof(NetworkRigidbody))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(XRGrabInteractable))]
public class NetcodeGun : NetworkBehaviour
{
    [Header("Muzzle & Bullet")]
    [SerializeField] private Transform muzzle;
    /// <summary>
    /// The prefab must carry a Rigidbody, because the fire RPC reads it without a null check.
    /// </summary>
    [SerializeField] private NetworkObject bulletPrefab;
    /// <summary>
    /// Units per second, multiplied by the muzzle direction; for example, 120 times a unit forward
    /// vector gives a speed of 120.
    /// </summary>
    [SerializeField] private float muzzleVelocity = 120f;

    /// <summary>
    /// Shots per second; the cooldown is 1 / fireRate, so 5 gives 0.2 s. A value of 0 makes the
    /// next allowed time infinite.
    /// </summary>
    [Header("Fire control")]
    [SerializeField] private float fireRate = 5f;

    XRGrabInteractable grab;
    Rigidbody          rb;
    NetworkRigidbody   netRb;

    /// <summary>
    /// The client gate and the server gate advance independently, each on its own instance's clock.
    /// </summary>
    float   nextFireTime, nextServerFireTime;
    /// <summary>
    /// Set only by this instance's own select events, so it says nothing about other clients.
    /// </summary>
    bool    isHeldLocal;

    void Awake()
    {
        grab  = GetComponent<XRGrabInteractable>();
        rb    = GetComponent<Rigidbody>();
        netRb = GetComponent<NetworkRigidbody>();

        // With no muzzle assigned, shots use the gun's own position and forward axis.
        if (muzzle == null) muzzle = transform;
        // Release adds no throw velocity; the body simply becomes non-kinematic again on the
        // server.
        grab.throwOnDetach = false;
    }

    public override void OnNetworkSpawn()
    {
        // A pure server never subscribes, so grab and fire requests come only from client
        // instances, including a host.
        if (!IsClient) return;
        grab.selectEntered.AddListener(OnGrab);
        grab.selectExited.AddListener(OnRelease);
        grab.activated    .AddListener(OnActivate);
    }
    public override void OnNetworkDespawn()
    {
        if (!IsClient) return;
        grab.selectEntered.RemoveListener(OnGrab);
        grab.selectExited.RemoveListener(OnRelease);
        grab.activated    .RemoveListener(OnActivate);
    }

    void OnGrab(UnityEngine.XR.Interaction.Toolkit.SelectEnterEventArgs a)
    {
        isHeldLocal = true;
        // The server ignores this argument and trusts the RPC sender id instead.
        GrabServerRpc(NetworkManager.LocalClientId);
    }
    void OnRelease(UnityEngine.XR.Interaction.Toolkit.SelectExitEventArgs a)
    {
        isHeldLocal = false;
        ReleaseServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    void GrabServerRpc(ulong clientId, ServerRpcParams rpc = default)
    {
        if (NetworkManager == null || !NetworkManager.IsListening) return;

        // The new owner comes from RPC metadata, so a client cannot claim the gun for someone
        // else.
        ulong senderId = rpc.Receive.SenderClientId;
        if (NetworkObject.OwnerClientId != senderId)
            NetworkObject.ChangeOwnership(senderId);

        // Kinematic while held, so gravity and collisions don't fight the hand's movement.
        rb.isKinematic = true;
        netRb.SetIsKinematic(true);
    }
    [ServerRpc(RequireOwnership = false)]
    void ReleaseServerRpc()
    {
        if (NetworkManager == null || !NetworkManager.IsListening) return;

        // Ownership is removed only when a client holds it; an already server-owned gun is left as
        // is.
        if (NetworkObject.OwnerClientId != NetworkManager.ServerClientId)
            NetworkObject.RemoveOwnership();

        rb.isKinematic = false;
        netRb.SetIsKinematic(false);
    }

    void OnActivate(UnityEngine.XR.Interaction.Toolkit.ActivateEventArgs a)
    {
        // Ownership arrives only after the server handles GrabServerRpc, so presses before that
        // are dropped.
        if (!IsOwner || !isHeldLocal) return;
        if (Time.time < nextFireTime) return;

        // For example, a press at 10.0 s with fireRate 5 blocks presses until 10.2 s.
        nextFireTime = Time.time + 1f / fireRate;
        FireServerRpc(muzzle.position, muzzle.forward);
    }

    /// <summary>
    /// A plain ServerRpc needs ownership, so only the current holder's requests arrive.
    /// </summary>
    [ServerRpc]
    void FireServerRpc(Vector3 origin, Vector3 dir)
    {
        if (NetworkManager == null || !NetworkManager.IsListening) return;
        if (Time.time < nextServerFireTime) return;
        nextServerFireTime = Time.time + 1f / fireRate;

        // The cooldown is already spent when the prefab is missing.
        if (bulletPrefab == null) return;

        // LookRotation points the bullet's forward axis along the shot direction.
        var go = Instantiate(bulletPrefab.gameObject,
            origin,
            Quaternion.LookRotation(dir));
        go.GetComponent<Rigidbody>().linearVelocity = dir * muzzleVelocity;
        go.GetComponent<NetworkObject>().Spawn();
    }
}

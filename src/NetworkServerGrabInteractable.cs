/*
 * A grab interactable that gives network authority to whichever client selects it. Each select
 * override runs the base XR logic, then calls a server RPC that any client may send. The server
 * changes ownership and sets the kinematic state on both the Rigidbody and the NetworkRigidbody.
 */
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit.Interactables;

[RequireComponent(typeof(NetworkObject))]
[RequireComponent(typeof(NetworkTransform))]
[RequireComponent(typeof(NetworkRigidbody))]
[RequireComponent(typeof(Rigidbody))]
public class NetworkServerGrabInteractable : XRGrabInteractable
{
    NetworkObject     netObj;
    NetworkRigidbody  netRb;
    Rigidbody         rb;

    protected override void Awake()
    {
        base.Awake();
        netObj = GetComponent<NetworkObject>();
        netRb  = GetComponent<NetworkRigidbody>();
        rb     = GetComponent<Rigidbody>();
    }

    protected override void OnSelectEntered(UnityEngine.XR.Interaction.Toolkit.SelectEnterEventArgs args)
    {
        base.OnSelectEntered(args);
        RequestGrabServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    void RequestGrabServerRpc(ServerRpcParams rpc = default)
    {
        // The owner becomes the RPC sender, so the selecting client drives the synced transform.
        netObj.ChangeOwnership(rpc.Receive.SenderClientId);
        rb.isKinematic = true;
        netRb.SetIsKinematic(true);
    }

    protected override void OnSelectExited(UnityEngine.XR.Interaction.Toolkit.SelectExitEventArgs args)
    {
        base.OnSelectExited(args);
        RequestReleaseServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    void RequestReleaseServerRpc(ServerRpcParams rpc = default)
    {
        // Release returns the object to server ownership and server physics.
        netObj.RemoveOwnership();
        rb.isKinematic = false;
        netRb.SetIsKinematic(false);
    }
}

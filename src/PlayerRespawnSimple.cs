/*
 * Moves the owning player's local XR rig to a pose sent by the server. Start caches the rig's
 * XROrigin and CharacterController, and the player component, but only on the owner. The client
 * RPC then repositions the rig and snaps this object and the player root onto it.
 */
using Unity.Netcode;
using Unity.XR.CoreUtils;
using UnityEngine;

public class PlayerRespawnSimple : NetworkBehaviour
{
    private XROrigin xrOrigin;
    private CharacterController localCC;
    private NetworkPlayer netPlayer;

    private void Start()
    {
        // Non-owners keep null references, which later makes the RPC a no-op for them.
        if (!IsOwner) return;
        if (VRRigReference.Singleton == null)
        {
            Debug.LogError("VRRigReference.Singleton не найден!");
            return;
        }
        var rigGO = VRRigReference.Singleton.root.gameObject;
        xrOrigin = rigGO.GetComponent<XROrigin>();
        localCC = rigGO.GetComponent<CharacterController>();
        netPlayer = GetComponent<NetworkPlayer>();
        if (xrOrigin == null)
            Debug.LogError("На VR-Rig root нет XROrigin!");
        if (localCC == null)
            Debug.LogError("На VR-Rig root нет CharacterController!");
    }

    [ClientRpc]
    public void TeleportOwnerClientRpc(Vector3 camPos, Quaternion camRot)
    {
        // This also stops the teleport when Start failed to find an XROrigin.
        if (!IsOwner || xrOrigin == null) return;

        // An enabled CharacterController can override direct position changes, so it is switched
        // off during the move.
        if (localCC) localCC.enabled = false;

        // The rig is rotated first, so the camera offset is resolved in the new orientation.
        xrOrigin.transform.rotation = camRot;
        xrOrigin.MoveCameraToWorldLocation(camPos);

        // Uses the rig's final pose, so avatar and rig agree in the same frame.
        transform.SetPositionAndRotation(
            VRRigReference.Singleton.root.position,
            VRRigReference.Singleton.root.rotation);

        if (netPlayer != null && netPlayer.root != null)
            netPlayer.root.SetPositionAndRotation(
                VRRigReference.Singleton.root.position,
                VRRigReference.Singleton.root.rotation);

        if (localCC) localCC.enabled = true;

    }
}

using Unity.Netcode;
using UnityEngine;
using Unity.XR.CoreUtils;

/// <summary>
/// Программно синхронизирует трансформ головы/рук/корпуса владельца,
/// выбирает команду (RED/BLUE) по чётности id клиента и телепортирует
/// игрока в командный спавн после попадания.
/// </summary>
public class NetworkPlayer : NetworkBehaviour
{
    /// <summary>
    /// -1 until the server assigns a team on spawn.
    /// </summary>
    readonly NetworkVariable<int> teamId = new(-1, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    /// <summary>
    /// Vector3.zero means "no spawn yet"; TryTeleportRig ignores it.
    /// </summary>
    readonly NetworkVariable<Vector3> spawnPos = new(Vector3.zero, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

    [Header("Transforms")]
    public Transform root, head, leftHand, rightHand, body;

    [Header("Materials")]
    public Material redMaterial;
    public Material blueMaterial;

    public int TeamIdServer => teamId.Value;
    /* ─────────────────────────────────────────────── */
    /*  Networking callbacks                           */
    /* ─────────────────────────────────────────────── */
    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();

        /* Сервер: выдаём команду + стартовую точку */
        if (IsServer)
        {
            // Even client ids go to team 0 (blue) and odd ids to team 1 (red); id 0 is the
            // host/server.
            teamId.Value = OwnerClientId % 2 == 0 ? 0 : 1;
            spawnPos.Value = TeamSpawnPoints.Instance.GetNext(teamId.Value);
            transform.SetPositionAndRotation(spawnPos.Value, Quaternion.identity);
        }

        /* Всем: красим по teamId */
        ApplyTeamMaterial(teamId.Value);
        // Runs on every peer. Later team changes recolour the avatar too.
        teamId.OnValueChanged += (_, v) => ApplyTeamMaterial(v);

        /* Владельцу: сразу телепортируем VR-Rig в стартовую точку */
        if (IsOwner)
        {
            TryTeleportRig(spawnPos.Value);          // стартовый спавн
            // Every later spawnPos change (a respawn) moves the local rig.
            spawnPos.OnValueChanged += (_, p) => TryTeleportRig(p);   // респавн ↪
        }

    }
    /// <summary>
    /// Moves the local XR rig so its camera lands on worldSpawnPos. Non-owners and the zero
    /// placeholder are ignored.
    /// </summary>
    public void TryTeleportRig(Vector3 worldSpawnPos)
    {

        print("TeleportRIG");
        if (!IsOwner) return;                         // только свой VR-rig
        if (worldSpawnPos == Vector3.zero) return;     // позиция ещё не в NV

        print("NEXT TeleportRIG");

        XROrigin xr = VRRigReference.Singleton.root
                                       .GetComponent<XROrigin>();

        /* 1. Если XROrigin найден — пусть он делает всё сам.       */
        if (xr != null)
        {
            // ключевой метод: подвигает rig
            xr.MoveCameraToWorldLocation(worldSpawnPos);

            return;
        }

        /* 2. Fallback (если компонент не добавлен) —               */
        /*    расчёт по Camera.main                                 */
        Camera cam = Camera.main;
        if (cam == null) return;

        // Shifts the whole rig by the camera's offset: camera at (1,0,2) and target (5,0,5) move
        // the rig by (4,0,3).
        Vector3 delta = worldSpawnPos - cam.transform.position;
        VRRigReference.Singleton.root.position += delta;
    }


    public void ServerTeleportHome(Vector3 newPos)
    {
        if (!IsServer) return;

        spawnPos.Value = Vector3.zero;   // a home equal to the last must still move the rig
        spawnPos.Value = newPos;
        // The server copy moves at once; the owner's rig follows through spawnPos.OnValueChanged.
        transform.SetPositionAndRotation(newPos, Quaternion.identity);
        TeleportCounterManager.Instance?.AddTeleport(teamId.Value);
    }

    void ApplyTeamMaterial(int id)
    {
        // Team 0 is blue. Anything else is red, including the unassigned -1.
        var mat = id == 0 ? blueMaterial : redMaterial;
        foreach (var r in GetComponentsInChildren<Renderer>(true))
            r.material = mat;
    }
    Vector3 _currentVelocity = Vector3.zero;

    /// <summary>
    /// The owner copies the local rig pose onto the networked avatar every frame, after Update has
    /// run.
    /// </summary>
    void LateUpdate()
    {
        if (!IsOwner) return;

        root.SetPositionAndRotation(
            VRRigReference.Singleton.root.position,
            VRRigReference.Singleton.root.rotation);

        head.SetPositionAndRotation(
            VRRigReference.Singleton.head.position,
            VRRigReference.Singleton.head.rotation);

        leftHand.SetPositionAndRotation(
            VRRigReference.Singleton.leftHand.position,
            VRRigReference.Singleton.leftHand.rotation);

        rightHand.SetPositionAndRotation(
            VRRigReference.Singleton.rightHand.position,
            VRRigReference.Singleton.rightHand.rotation);

        // The body trails the head with about 0.1 s of smoothing instead of snapping to it.
        body.position = Vector3.SmoothDamp(
            body.position,
            VRRigReference.Singleton.head.position,
            ref _currentVelocity, 0.1f);
    }
}

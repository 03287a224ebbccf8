/*
 * A server-written health value. Damage that brings it to zero or below resets it and sends the
 * owning player back to a spawn point, both on the server and on the owning client.
 */
using Unity.Netcode;
using UnityEngine;

public class TargetHealth : NetworkBehaviour
{
    public int maxHp = 100;

    NetworkVariable<int> hp = new(100);

    public override void OnNetworkSpawn()
    {
        // Only the server writes it, and only at spawn, so maxHp edits take effect from the next
        // spawn.
        if (IsServer) hp.Value = maxHp;
    }

    [ServerRpc(RequireOwnership = false)]
    public void ApplyDamageServerRpc(int dmg, ServerRpcParams rpc = default)
    {
        // Only calls made on the server apply, such as a bullet's collision handler. For example,
        // hp 10 and dmg 10 gives 0, which triggers the respawn.
        if (rpc.Receive.SenderClientId != NetworkManager.ServerClientId) return;
        hp.Value -= dmg;
        if (hp.Value <= 0)
        {
            // respawn – восстановить здоровье и вернуть игрока в спавн
            hp.Value = maxHp;

            var spawnPoint = GameManager.Instance.GetSpawnPoint(OwnerClientId);
            GetComponent<NetworkPlayer>().ServerTeleportHome(spawnPoint.position);

            GetComponent<PlayerRespawnSimple>()
            .TeleportOwnerClientRpc(
             spawnPoint.position,
             spawnPoint.rotation);

        }
    }
}

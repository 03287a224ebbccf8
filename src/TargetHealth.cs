using Unity.Netcode;
using UnityEngine;

public class TargetHealth : NetworkBehaviour
{
    public int maxHp = 100;

    NetworkVariable<int> hp = new(100);

    [ServerRpc(RequireOwnership = false)]
    public void ApplyDamageServerRpc(int dmg)
    {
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

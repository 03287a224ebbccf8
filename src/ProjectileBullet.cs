/*
 * A bullet whose lifetime and hits are handled only on the server. It despawns after lifeTime
 * seconds, or on hitting a TargetHealth after dealing damage. Other collisions slow it down.
 */
using Unity.Netcode;
using UnityEngine;

public class ProjectileBullet : NetworkBehaviour
{
    [SerializeField] private float lifeTime = 5f;
    [SerializeField] private int damage = 10;

    float spawnTime;
    Rigidbody _rb;

    void Awake() => spawnTime = Time.time;

    void Update()
    {
        if (IsServer && Time.time - spawnTime > lifeTime)
            NetworkObject.Despawn();
    }

    private void OnEnable()
    {
        if (TryGetComponent(out Rigidbody foundRb))
            _rb = foundRb;
    }

    void OnCollisionEnter(Collision col)
    {
        if (!IsServer) return;

        if (col.collider.TryGetComponent(out TargetHealth th))
        {
            th.ApplyDamageServerRpc(damage);
            NetworkObject.Despawn();
            return;
        }
        if (_rb == null) return;

        float slow = 0.35f;
        // Each non-target hit keeps 35% of speed: 120 becomes 42, then 14.7.
        _rb.linearVelocity *= slow;
        _rb.angularVelocity *= slow;
    }
}

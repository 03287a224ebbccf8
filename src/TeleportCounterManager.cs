using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(NetworkObject))]
public class TeleportCounterManager : NetworkBehaviour
{
    /// <summary>
    /// Only one manager survives; any later copy destroys its own GameObject in Awake.
    /// </summary>
    public static TeleportCounterManager Instance { get; private set; }

    // NOTE: use custom names to avoid colliding with public C# properties (Blue/Red).
    private readonly NetworkVariable<int> blueCount = new NetworkVariable<int>(0);
    private readonly NetworkVariable<int> redCount = new NetworkVariable<int>(0);

    public int Blue => blueCount.Value;
    public int Red => redCount.Value;

    public NetworkVariable<int> BlueNV => blueCount;
    public NetworkVariable<int> RedNV => redCount;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject); // keep counts across scenes
    }

    // Server only: increase the counter for a team
    public void AddTeleport(int teamId)
    {
        // Clients return without changing anything, because only the server may write these
        // network variables.
        if (!IsServer) return;
        // Any id other than 0 counts for red, including negative and out-of-range ids.
        if (teamId == 0) blueCount.Value++;   // id 0
        else             redCount.Value++;    // id 1
    }
}

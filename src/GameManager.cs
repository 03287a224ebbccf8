using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    int blueIndex = 0, redIndex = 0;

    void Awake() => Instance = this;

    // The next spawn point of the client's team: even ids blue, odd ids red, as NetworkPlayer gives teams.
    public Transform GetSpawnPoint(ulong clientId)
    {
        var points = TeamSpawnPoints.Instance;
        if (clientId % 2 == 0)
            return points.bluePoints[blueIndex++ % points.bluePoints.Length];

        return points.redPoints[redIndex++ % points.redPoints.Length];
    }
}

/*
 * A scene-wide spawn provider that hands out spawn points per team in round-robin order.
 */
using UnityEngine;

public class TeamSpawnPoints : MonoBehaviour
{
    public static TeamSpawnPoints Instance;
    [Header("Blue team (id 0)")] public Transform[] bluePoints;
    [Header("Red team (id 1)")] public Transform[] redPoints;

    int blueIndex = 0, redIndex = 0;

    void Awake() => Instance = this;

    public Vector3 GetNext(int teamId)
    {
        if (teamId == 0 && bluePoints.Length > 0)
            return bluePoints[blueIndex++ % bluePoints.Length].position;

        if (teamId == 1 && redPoints.Length > 0)
            return redPoints[redIndex++ % redPoints.Length].position;

        // An unknown team or an empty list gives zero, which TryTeleportRig treats as "not yet
        // set".
        return Vector3.zero;
    }
}

/*
 * Publishes rig transforms via a static reference set on wake.
 */
using UnityEngine;

public class VRRigReference : MonoBehaviour
{
    public static VRRigReference Singleton;
    public Transform root, head, leftHand, rightHand;

    void Awake() => Singleton = this;
}

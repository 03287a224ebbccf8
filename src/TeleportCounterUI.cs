/*
 * Keeps two text labels in step with the shared teleport counters: once the counter singleton
 * exists, it subscribes to both counters' change events, rewrites the labels on each change, and
 * unsubscribes when destroyed.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;

public class TeleportCounterUI : NetworkBehaviour
{
    [SerializeField] private TextMeshProUGUI blueText; // Blue’s station count (displayed first)
    [SerializeField] private TextMeshProUGUI redText;  // Red’s station count (displayed second)

    private void Start()
    {
        TryHook(true);
    }

    private void OnDestroy()
    {
        TryHook(false);
    }

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
        if (IsClient) TryHook(true);
    }

    private void TryHook(bool hook)
    {
        var inst = TeleportCounterManager.Instance;
        if (inst == null) return;

        if (hook)
        {
            // Removing before adding keeps a single subscription per counter when both Start and
            // OnNetworkSpawn hook, so each change refreshes the labels only once.
            inst.BlueNV.OnValueChanged -= OnChanged;
            inst.RedNV.OnValueChanged -= OnChanged;
            inst.BlueNV.OnValueChanged += OnChanged;
            inst.RedNV.OnValueChanged += OnChanged;
        }
        else
        {
            inst.BlueNV.OnValueChanged -= OnChanged;
            inst.RedNV.OnValueChanged -= OnChanged;
        }

        UpdateLabels();
    }

    /// <summary>
    /// Old and new values are ignored; the labels re-read both counters.
    /// </summary>
    private void OnChanged(int _, int __) => UpdateLabels();

    private void UpdateLabels()
    {
        var inst = TeleportCounterManager.Instance;
        if (inst == null) return;

        blueText.text = inst.Red.ToString();
        redText.text  = inst.Blue.ToString();
    }
}

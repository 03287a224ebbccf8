// A stand-in for the XR Interaction Toolkit 3, XR Core Utils and TextMeshPro, not those packages.
// Select, Deselect and Activate are the host's hand: grip, release and trigger.
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class SelectEnterEventArgs { }
    public class SelectExitEventArgs { }
    public class ActivateEventArgs { }
}

namespace UnityEngine.XR.Interaction.Toolkit.Interactables
{
    public class XRGrabInteractable : MonoBehaviour
    {
        public bool throwOnDetach { get; set; } = true;
        public UnityEvent<SelectEnterEventArgs> selectEntered { get; } = new();
        public UnityEvent<SelectExitEventArgs> selectExited { get; } = new();
        public UnityEvent<ActivateEventArgs> activated { get; } = new();

        protected virtual void Awake() { }
        protected virtual void OnSelectEntered(SelectEnterEventArgs args) => selectEntered.Invoke(args);
        protected virtual void OnSelectExited(SelectExitEventArgs args) => selectExited.Invoke(args);

        public void Select() => OnSelectEntered(new SelectEnterEventArgs());
        public void Deselect() => OnSelectExited(new SelectExitEventArgs());
        /// <summary>
        /// Fires activated even when nothing holds the item; in the XR Interaction Toolkit,
        /// activation comes from an interactor that is selecting it.
        /// </summary>
        public void Activate() => activated.Invoke(new ActivateEventArgs());
    }
}

namespace Unity.XR.CoreUtils
{
    public class XROrigin : MonoBehaviour
    {
        public Camera Camera { get; set; }

        public bool MoveCameraToWorldLocation(Vector3 desiredWorldLocation)
        {
            transform.position += desiredWorldLocation - Camera.transform.position;
            return true;
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; }
    }
}

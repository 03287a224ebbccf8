// A stand-in for Netcode for GameObjects, not the package: this process is the host; an RPC runs where it is called.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        public static NetworkManager Singleton { get; private set; }
        public ulong LocalClientId { get; set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsListening { get; private set; }

        public bool StartHost()
        {
            Singleton = this;
            LocalClientId = ServerClientId;
            return IsServer = IsClient = IsListening = true;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public NetworkObject NetworkObject => GetComponent<NetworkObject>();
        public bool IsServer => NetworkManager.IsServer;
        public bool IsClient => NetworkManager.IsClient;
        public bool IsOwner => OwnerClientId == NetworkManager.LocalClientId;
        public ulong OwnerClientId => NetworkObject.OwnerClientId;

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId { get; private set; }

        public void Spawn() => SpawnWithOwnership(NetworkManager.ServerClientId);

        public void SpawnWithOwnership(ulong clientId)
        {
            OwnerClientId = clientId;
            foreach (var b in GetComponentsInChildren<NetworkBehaviour>(true)) b.OnNetworkSpawn();
        }

        public void Despawn()
        {
            foreach (var b in GetComponentsInChildren<NetworkBehaviour>(true)) b.OnNetworkDespawn();
            Destroy(gameObject);
        }

        public void ChangeOwnership(ulong newOwnerClientId) => OwnerClientId = newOwnerClientId;
        public void RemoveOwnership() => OwnerClientId = NetworkManager.ServerClientId;
    }

    public enum NetworkVariableReadPermission { Everyone }
    public enum NetworkVariableWritePermission { Server }

    public class NetworkVariable<T>
    {
        T value;
        public Action<T, T> OnValueChanged;

        /// <summary>
        /// Read and write permissions are ignored here; in Netcode for GameObjects a client cannot
        /// write a variable whose write permission is Server.
        /// </summary>
        public NetworkVariable(T value = default, NetworkVariableReadPermission read = default,
            NetworkVariableWritePermission write = default) => this.value = value;

        public T Value
        {
            get => value;
            set
            {
                var previous = this.value;
                if (EqualityComparer<T>.Default.Equals(previous, value)) return;
                this.value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership { get; set; } = true;
    }

    public class ClientRpcAttribute : Attribute { }

    public struct ServerRpcParams
    {
        public ServerRpcReceiveParams Receive;
    }

    public struct ServerRpcReceiveParams
    {
        /// <summary>
        /// Gives whichever client id is local at the moment, whereas Netcode gives the id of the
        /// client that sent the RPC.
        /// </summary>
        public ulong SenderClientId => NetworkManager.Singleton.LocalClientId;
    }
}

namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour { }

    public class NetworkRigidbody : NetworkBehaviour
    {
        public void SetIsKinematic(bool isKinematic) => GetComponent<Rigidbody>().isKinematic = isKinematic;
    }
}

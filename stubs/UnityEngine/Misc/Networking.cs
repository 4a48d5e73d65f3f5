// Stand-in for the Unity engine: UnityEngine.Networking (UNet). There is no server or client: the components
// hold their values, writers and readers really encode, and commands are not sent.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Imitates UNet with no transport: server and client never run, so every status flag stays
    /// false, commands go nowhere, and writers and readers only encode into memory.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { }

    public struct NetworkInstanceId
    {
        public uint Value { get; }
        public NetworkInstanceId(uint value) { Value = value; }
    }

    /// <summary>
    /// Always false, even after NetworkManager.StartHost, which in Unity starts a server and a
    /// local client so that both active flags become true.
    /// </summary>
    public static class NetworkServer { public static bool active { get { return false; } } }
    public static class NetworkClient { public static bool active { get { return false; } } }

    public static class NetworkCRC
    {
        static readonly Dictionary<string, int> behaviours = new Dictionary<string, int>();
        public static void RegisterBehaviour(string name, int channel) { behaviours[name] = channel; }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public bool isServer { get { return NetworkServer.active; } }
        public NetworkInstanceId netId { get; }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);
        static readonly Dictionary<int, CmdDelegate> commands = new Dictionary<int, CmdDelegate>();

        public bool isLocalPlayer { get { return false; } }
        public bool hasAuthority { get { return false; } }
        protected uint syncVarDirtyBits { get; private set; }

        public virtual int GetNetworkChannel() { return 0; }
        public virtual float GetNetworkSendInterval() { return 0.1f; }
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
            syncVarDirtyBits |= dirtyBit;
            fieldValue = value;
        }
        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { commands[cmdHash] = func; }
        // No server to send to.
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName) { }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;
        public NetworkWriter() { writer = new BinaryWriter(stream); }

        public void Write(short value) { writer.Write(value); }
        public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
        public void Write(Vector3 value) { writer.Write(value.x); writer.Write(value.y); writer.Write(value.z); }
        public void Write(Color value) { writer.Write(value.r); writer.Write(value.g); writer.Write(value.b); writer.Write(value.a); }
        /// <summary>
        /// Uses the .NET 7-bit variable-length int, not UNet's own packed format, so the bytes
        /// differ from Unity's; ReadPackedUInt32 decodes this same encoding.
        /// </summary>
        public void WritePackedUInt32(uint value) { writer.Write7BitEncodedInt((int)value); }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;
        internal NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer)); }

        public Vector3 ReadVector3() { return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()); }
        public Color ReadColor() { return new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()); }
        public uint ReadPackedUInt32() { return (uint)reader.Read7BitEncodedInt(); }
    }

    public class NetworkManager : MonoBehaviour
    {
        public string networkAddress = "localhost";
        public bool isNetworkActive { get; private set; }
        public void StartHost() { isNetworkActive = true; }
        public void StopHost() { isNetworkActive = false; }
        public void StartClient() { isNetworkActive = true; }
        public void StopClient() { isNetworkActive = false; }
    }

    [RequireComponent(typeof(NetworkManager))]
    public class NetworkManagerHUD : MonoBehaviour
    {
        [NonSerialized] public NetworkManager manager;
        void Awake() { manager = GetComponent<NetworkManager>(); }
    }
}

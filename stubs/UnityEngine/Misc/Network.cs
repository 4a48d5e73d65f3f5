// Stand-in for the Unity engine: the legacy networking (Network, NetworkView, BitStream); there is no
// connection, so this program is never a client and nothing is sent.
namespace UnityEngine
{
    public enum NetworkStateSynchronization { Off, ReliableDeltaCompressed, Unreliable }

    public struct NetworkMessageInfo
    {
        public double timestamp;
    }

    public static class Network
    {
        public static bool isClient { get { return false; } }
        public static double time { get { return Time.realtimeSinceStartup; } }
    }

    public sealed class NetworkView : Behaviour
    {
        public Component observed { get; set; }
        public NetworkStateSynchronization stateSynchronization { get; set; } = NetworkStateSynchronization.ReliableDeltaCompressed;
    }

    // Serialize writes or reads a value; with no connection there is nothing to read, so values stay.
    public sealed class BitStream
    {
        public void Serialize(ref Vector3 value) { }
        public void Serialize(ref Quaternion value) { }
    }
}

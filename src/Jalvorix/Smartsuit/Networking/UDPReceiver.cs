/*
 * Streams datagrams from a range of ports to subclasses. RestartListening opens one socket and one
 * background thread per port. Each thread blocks on Receive, raises OnThreadedData off the main
 * thread, then queues HandleData for the main thread. StopListening closes the sockets, which
 * makes each blocked Receive throw so its thread returns.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>
    /// Listens for UDP datagrams on a range of ports, one socket and thread each. Every datagram
    /// is raised on its socket thread (OnThreadedData), then handed to HandleData on the main thread.
    /// </summary>
    public abstract class UDPReceiver : Threadable
    {
        public delegate void ThreadedDel(byte[] data, IPEndPoint point);
        public event ThreadedDel OnThreadedData;

        public int portRangeStart = 14041;
        public int portRangeEnd = 14041;

        private readonly List<UdpClient> clients = new List<UdpClient>();

        protected abstract void HandleData(byte[] data, IPEndPoint point);

        public void RestartListening(int start, int end)
        {
            // The old sockets are closed first, so a port that is also in the new range can be
            // bound again.
            StopListening();
            portRangeStart = start;
            portRangeEnd = end;
            // The range is inclusive: 14041 to 14043 opens three sockets, and an end below the
            // start opens none.
            for (int port = start; port <= end; port++)
            {
                try
                {
                    var client = new UdpClient(new IPEndPoint(IPAddress.Any, port));
                    clients.Add(client);
                    var thread = new Thread(() => Listen(client));
                    // These are background threads, so they don't keep the process alive.
                    thread.IsBackground = true;
                    thread.Start();
                }
                catch (SocketException e)
                {
                    // A port that can't be bound is logged and skipped, and the rest of the range
                    // still opens.
                    Debug.LogError("Cannot listen on port " + port + ": " + e.Message);
                }
            }
        }

        private void Listen(UdpClient client)
        {
            while (true)
            {
                var point = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try { data = client.Receive(ref point); }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset) { continue; }
                catch (System.Exception) { return; }

                var threaded = OnThreadedData;
                if (threaded != null) threaded(data, point);
                AddTaskToMainThread(() => HandleData(data, point));
            }
        }

        public void StopListening()
        {
            foreach (var client in clients)
                client.Close();
            clients.Clear();
        }

        protected new void OnDestroy()
        {
            base.OnDestroy();
            StopListening();
        }
    }
}

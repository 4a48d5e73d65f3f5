/*
 * Scans the machine's network interfaces and logs each running Wi-Fi or Ethernet adapter that has
 * an IPv4 address, gathering those addresses into a list local to GetNetworks. The scan runs on
 * demand from the component's context menu in the Unity inspector; Start and Update do nothing.
 */
using UnityEngine;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;

namespace Jalvorix.Network
{
    public class WiFiUtil : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void GetNetworks()
        {
            //Get Active Interface
            List<IPAddress> ips = new List<IPAddress>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.OperationalStatus == OperationalStatus.Up)
                {
                    NetworkInterfaceType _type1 = NetworkInterfaceType.Wireless80211;
                    NetworkInterfaceType _type2 = NetworkInterfaceType.Ethernet;
                    if ((ni.NetworkInterfaceType == _type1 || ni.NetworkInterfaceType == _type2))
                    {
                        // An interface can carry several unicast addresses, including IPv6 ones;
                        // only IPv4 entries pass the next check, and each passing address is
                        // logged once.
                        foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                // Besides the type check, the adapter's name must contain one of
                                // these exact substrings; Contains is case-sensitive, so an
                                // adapter named "wifi" is skipped.
                                if (ni.Name.Contains("Ethernet") || ni.Name.Contains("WiFi") || ni.Name.Contains("Wi-Fi"))
                                {
                                    ips.Add(ip.Address);
                                    Debug.Log(ni.Description + ", " + ni.Name);
                                }


                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Lets the scan be started from the component's menu in the inspector.
        /// </summary>
        [ContextMenu("fisk network")]
        public void myNetwork()
        {
            GetNetworks();
        }
    }
}

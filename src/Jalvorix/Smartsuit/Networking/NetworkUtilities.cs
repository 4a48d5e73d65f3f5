/*
 * Finds this machine's IPv4 addresses, either by walking the active network interfaces or by
 * resolving the host name through DNS. It can also pick the local address that shares its first
 * three octets with a given address.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System.Collections.Generic;
using System;
using System.Net.NetworkInformation;

namespace Jalvorix.Smartsuit.Networking {
	public static class NetworkUtilities {

		internal static IPAddress GetIPFromHost (string host)
		{
			return null;
		}

		internal static List<IPAddress> MyIpAddresses () {
			List<IPAddress> addresses = new List<IPAddress> ();

			// Returns the same addresses as GetIPaddresses, copied into a list.
			IPAddress[] hostAddresses = GetIPaddresses();

			foreach (IPAddress ip in hostAddresses) {
				addresses.Add (ip);
			}

			return addresses;
		}

		internal static IPAddress[] GetIPaddresses(string inNetwork = "") {
			List<IPAddress> addresses = new List<IPAddress> ();

			foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
			{
				// Interfaces that are not Up are skipped. The try blocks log and move on, so a
				// failing interface or address leaves the rest of the result intact.
				if (n.OperationalStatus == OperationalStatus.Up) {
					try {
						if (n == null) {
							Debug.LogError ("Network interface was null...");
							continue;
						}
						if (n.GetIPProperties () == null) {
							Debug.LogError ("Network interface ip properties was null...");
							continue;
						}
						if (n.GetIPProperties().UnicastAddresses == null) {
							Debug.LogError ("Network interface ip properties unicast addresses was null...");
							continue;
						}

						foreach (UnicastIPAddressInformation ip in n.GetIPProperties().UnicastAddresses) {
							try {
								// Only IPv4 (InterNetwork) addresses are kept; IPv6 entries are
								// dropped.
								if (ip.Address.AddressFamily == AddressFamily.InterNetwork) {
									if (ip == null) {
										Debug.LogError ("Got unicast address which was null...");
										continue;
									}
									addresses.Add (ip.Address);
								}
							} catch (System.Exception exce) {
								Debug.LogError ("Failed to get ip address\n" + exce.Message + "\n" + exce.StackTrace);
							}
						}
					} catch (System.Exception exce) {
						Debug.LogError ("Failed to get unicast addresses\n" + exce.Message + "\n" + exce.StackTrace);
					}
				}
			}
			return addresses.ToArray ();
		}

		internal static List<IPAddress> GetLocalIPAddress()
		{
			List<IPAddress> addresses = new List<IPAddress> ();

			// Resolves through DNS rather than the interface list, so the result can differ from
			// GetIPaddresses.
			IPAddress[] hostAddresses = Dns.GetHostAddresses(Dns.GetHostName());

			foreach (IPAddress ip in hostAddresses)
			{
				if (ip.AddressFamily == AddressFamily.InterNetwork)
					addresses.Add (IPAddress.Parse(ip.ToString()));
			}

			return addresses;
		}

		internal static IPAddress myIpInThisNetWork (IPAddress otherip) {

			IPAddress[] hostAddresses = GetIPaddresses();

			byte[] otherBytes = otherip.GetAddressBytes ();
			foreach (IPAddress ip in hostAddresses)
			{
				byte[] theBytes = ip.GetAddressBytes ();

				// Matches on the first three octets only: a.b.c.40 matches a local a.b.c.7 but not
				// a.b.d.7. The first match in interface order wins, and with no match the method
				// returns IPAddress.None.
				if (otherBytes [0] == theBytes [0] &&
					otherBytes [1] == theBytes [1] &&
					otherBytes [2] == theBytes [2]) {

					return ip;

				}
			}

			return IPAddress.None;
		}
	}
}

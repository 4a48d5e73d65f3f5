/*
 * Asks components on this GameObject and its children to command a suit by broadcasting
 * CommandSuitPrivate, either with the receiver and local IPs or with the receiver IP alone, and
 * logs the machine's IPv4 addresses.
 */
using UnityEngine;
using System.Net.Sockets;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking;
using System.Net.NetworkInformation;


public class SendCommandToSuit : MonoBehaviour
{
    public string receiverIP = ""; //adress of the suit
    public string MyIP = ""; // IP of the local machine
    public KeyCode SendToMeKey = KeyCode.O;

    /// <summary>
    /// ContextMenu entries run these from the component's menu in the Inspector.
    /// </summary>
    [ContextMenu("CommandSuitPrivateSpecific")]
    public void sendMsg() 
    {
        // Payload is a two-item array: suit address first, local address second.
        BroadcastMessage("CommandSuitPrivate", new string[] { receiverIP, MyIP });
    }
    [ContextMenu("CommandSuitPrivateAuto")]
    public void sendMsgauto()
    {
        BroadcastMessage("CommandSuitPrivate", receiverIP);
    }

    [ContextMenu("Show Network interfaces")]
    public static void showNIs()
    {
        foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (networkInterface.OperationalStatus == OperationalStatus.Up)
            {
                foreach (UnicastIPAddressInformation ip in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    // Only IPv4 addresses of interfaces that are up are listed; an address whose
                    // third byte is 137 is marked with a hotspot note.
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        byte[] ipba = ip.Address.GetAddressBytes();
                        string ipst = ip.Address.ToString();
                        if (ipba[2] == 137)
                        {
                            Debug.Log(networkInterface.Name + "==> " + ipst + " Is Hotspot.. call me maybe");
                        }
                        else {
                            Debug.Log(networkInterface.Name + "==> " + ipst);
                        }

                    }
                }
            }
        }
    }

    void Update()
    {
        // Fires once per key press, not while held.
        if (Input.GetKeyDown(SendToMeKey))
        {
            sendMsg();
        }
    }

}

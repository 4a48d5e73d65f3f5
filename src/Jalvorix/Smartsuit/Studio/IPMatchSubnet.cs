/*
 * Keeps a set of string variables on the same subnet as an IP typed into the input field. On every
 * edit that parses as an address, each slave whose first three bytes differ is rewritten to the
 * typed address's first three bytes plus its own last byte. Slaves, or typed text, that do not
 * parse are left alone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Net;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(InputField))]
    public class IPMatchSubnet : MonoBehaviour
    {
        public StringVariable[] slaves;

        private InputField field;

        

        void Start()
        {
            field = GetComponent<InputField>();
            field.onValueChanged.AddListener(UpdateSlaves);
            Debug.Log("<color=yellow>IPMatchSubnet</color>");
        }

        void UpdateSlaves(string ip)
        {
            Debug.Log("Updating slaves with ip...");
            IPAddress masterIPAddress;
            if (IPAddress.TryParse(ip, out masterIPAddress))
            {
                byte[] masterBytes = masterIPAddress.GetAddressBytes();
                foreach (var slave in slaves)
                {
                    IPAddress slaveIPAddress;
                    if (IPAddress.TryParse(slave.Value, out slaveIPAddress))
                    {
                        byte[] slaveBytes = slaveIPAddress.GetAddressBytes();

                        if (masterBytes[2] != slaveBytes[2] || masterBytes[1] != slaveBytes[1] || masterBytes[0] != slaveBytes[0])
                        {


                            slave.Value = masterBytes[0] + "." + masterBytes[1] + "." + masterBytes[2] + "." + slaveBytes[3];
                        }
                    }
                }
            }
        }
    }
}

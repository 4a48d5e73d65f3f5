/*
 * Lets the user pick one of this machine's IPv4 addresses in an on-screen panel and posts it, with
 * an OSC name, to a configuration URL. Start lists the addresses, Update toggles the panel with
 * config_key, and OnGUI draws it. A button press starts talktosalto, and a failure there reopens
 * the panel with the error shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SaltoConfigIP : MonoBehaviour
{
    public List<KeyValuePair<string, string>> networks;
    void Start()
    {
        networks = new List<KeyValuePair<string, string>>();
        // Traverse network interfaces, print one IPAddress per face.

        foreach (System.Net.NetworkInformation.NetworkInterface ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
        {
            // Only Ethernet and Wi-Fi interfaces are considered. Each IPv4 address becomes its own
            // (interface name, address) entry, so an interface with two addresses yields two
            // buttons and one with none is only logged.
            if (ni.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet || ni.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211)
            {
                string s = ni.Name + " :: ";

                foreach (System.Net.NetworkInformation.UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        s += ip.Address.ToString() + " , ";
                        KeyValuePair<string, string> item = new KeyValuePair<string, string>(ni.Name, ip.Address.ToString());
                        networks.Add(item);
                    }

                }
                Debug.Log(s);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // While KeyState.KeyEdit is set, the toggle key is ignored.
        if (!Jalvorix.KeyState.KeyEdit)
        {
            if (Input.GetKeyDown(config_key))
                gui = !gui;
        }
    }

    public IEnumerator talktosalto()
    {
        WWWForm form = new WWWForm();
        form.AddField("osc_name", osc_name);
        form.AddField("osc_recipient", osc_recipient);
        // Passing a form makes WWW send a POST carrying the osc_name and osc_recipient fields.
        WWW www = new WWW(config_url, form);
        yield return www;
        // On error the message is kept in err and the panel reopens; success clears err.
        if (www.error != null)
        {
            Debug.Log(www.error);
            err = ((www.error).ToString());
            gui = true;
        }
        else
        {
            err = string.Empty;
            Debug.Log(www.text);
        }
    }

    public string osc_name = "salto2";
    public string osc_recipient = "192.168.0.115";
    public string config_url = "http://salto.local/";
    public KeyCode config_key = KeyCode.I;
    public string err = string.Empty;
    public bool gui;

    void OnGUI()
    {
        if (!gui)
            return;

        // A 300×300 area centred on screen; on 1920×1080 its corner is at 810, 390.
        GUILayout.BeginArea(new Rect(Screen.width / 2 - 150, Screen.height / 2 - 150, 300, 300));
        GUILayout.BeginHorizontal();
        GUILayout.Label("URL:");
        config_url = GUILayout.TextField(config_url);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("name:");
        osc_name = GUILayout.TextField(osc_name);
        GUILayout.EndHorizontal();

        foreach (KeyValuePair<string, string> item in networks)
        {
            if (GUILayout.Button(item.Key + "> " + item.Value))
            {
                osc_recipient = item.Value;
                // The coroutine is started by name, so renaming talktosalto breaks this call.
                StartCoroutine("talktosalto");
                gui = false;
            }

        }
        GUI.color = Color.red;
        GUILayout.Label(err);
        GUILayout.EndArea();
    }
}

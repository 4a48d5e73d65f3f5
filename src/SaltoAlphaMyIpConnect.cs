/*
 * Sends one-word commands to a suit's HTTP endpoint and records the reply in status. Every entry
 * point starts the Call coroutine. Call builds the URL from suitURL and the command name, waits on
 * a WWW request, and stores either the reply text or an error message. A busy flag turns
 * overlapping calls into no-ops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SaltoAlphaMyIpConnect : MonoBehaviour
{
    public enum command
    {
        ping,
        set_ip,
        get_osc_ip,
        get_suitname,
        set_name,
        restart,
        start,
        stop,
        reboot,
        shutdown
    }
    public command sendcmd;
    public string inputvalue = string.Empty;

    public string myIp
    {
        get
        {
            // The machine name with .Local appended; SetSuit2Me sends this host-name form.
            return System.Environment.MachineName + ".Local";
        }
    }

    public string suitURL = "http://salto-suit-1.local:5000";
    public string lastReturn;
    public string status;

    IEnumerator Call(command cmd, string input, bool silent = false)
    {
        // A call started while another is in flight returns at once without sending anything.
        if (!outgoingcall)
        {
            outgoingcall = true;
            // The previous status is kept in lastReturn before this call overwrites it.
            lastReturn = status;

            string url = suitURL + "/" + cmd.ToString();
            // Only set_ip and set_name carry input, so set_name with input x requests
            // suitURL/set_name/x. Ping requests suitURL itself, and every other command requests
            // suitURL/commandname.
            if (cmd == command.set_ip || cmd == command.set_name)
            {
                url = url + "/" + input;
            }
            else if (cmd == command.ping)
            {
                url = suitURL;
            }
            status = "command: " + cmd.ToString();

            WWW www = new WWW(url);

            yield return www;
            // An empty reply is treated as a failure.
            if (www.text != string.Empty)
            {
                status = "Suit: " + www.text;
            }
            else
            {
                status = "Error: no return";
                if (!silent)
                    Debug.LogWarning("Suit: " + suitURL + " not reached.");
            }
            if (!silent)
                Debug.Log(status);
            // The flag is cleared on both outcomes, so the next call can go out.
            outgoingcall = false;
        }
    }

    private bool outgoingcall = false;
    [ContextMenu("TryCall")]
    public void tryCall()
    {
        StartCoroutine(Call(sendcmd, inputvalue));
    }
    public void tryCall(command Cmd,string Input)
    {
        StartCoroutine(Call(Cmd, Input));
    }
    public void tryCall(command Cmd)
    {
        StartCoroutine(Call(Cmd, string.Empty));
    }

    [ContextMenu("Suit2Me")]
    public void SetSuit2Me()
    {
        StartCoroutine(Call(command.set_ip, myIp));
    }

}

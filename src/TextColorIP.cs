/*
 * Each frame, parses the attached Text as an IP address and picks its colour and receiver icon by
 * comparing it with the addresses in availableNetworks. The first listed address that shares the
 * first three bytes decides the result. A last byte of 255 gives broadcast, a last byte equal to
 * the listed one gives ok, and any other last byte gives the same-subnet colour. Text that does
 * not parse gets the error colour and the error icon.
 */
using System.Net;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextColorIP : MonoBehaviour
{
    enum IpValidation
    {
        ThisDevice = 0,
        BroadcastSame = 1,
        SameNetwork = 2,
        Other = 3,
        BroadcastOther = 4,
        NotValid = 5,
    }


    IpValidation ipValidation;

    /* COLORS */
    public Color IpColorOk = Color.white;
    public Color IpColorSubmaskOk = Color.yellow;
    public Color IpColorBroadcast = Color.cyan;
    public Color IpColorError = Color.red;

    [Space(20)] public StudioStringData availableNetworks;

    [Space(20)] public Image targetGraphic;
    public Sprite RecieverTypeUnicast;
    public Sprite RecieverTypeBroadcast;
    public Sprite RecieverTypeError;

    private Text txt;

    // Start is called before the first frame update
    private void Start()
    {
        txt = GetComponent<Text>();
    }

    // Update is called once per frame
    private void Update()
    {
        UpdateColor();
    }

    void UpdateColor()
    {
        IPAddress ip;
        if (IPAddress.TryParse(txt.text, out ip))
        {
            var address = ip.GetAddressBytes();
            foreach (var ipString in availableNetworks.Data)
            {
                // Each listed entry must parse as well, because IPAddress.Parse throws otherwise.
                var theip = IPAddress.Parse(ipString.AsValue());
                var addy = theip.GetAddressBytes();
                if (addy[0] == address[0] && addy[1] == address[1] && addy[2] == address[2])
                {
                    if (address[3] == 255)
                    {
                        txt.color = IpColorBroadcast;
                        targetGraphic.sprite = RecieverTypeBroadcast;
                    }
                    else if (addy[3] == address[3])
                    {
                        txt.color = IpColorOk;
                        targetGraphic.sprite = RecieverTypeUnicast;
                    }
                    else
                    {
                        txt.color = IpColorSubmaskOk;
                        targetGraphic.sprite = RecieverTypeUnicast;
                    }

                    return;
                }

                // A non-matching entry sets the error look but the loop continues, so a later
                // match still overrides it; with an empty list, a valid address keeps its previous
                // colour and icon.
                if (address[3] == 255)
                {
                    txt.color = IpColorError;
                    targetGraphic.sprite = RecieverTypeBroadcast;
                }
                else
                {
                    txt.color = IpColorError;
                    targetGraphic.sprite = RecieverTypeUnicast;
                }
            }
        }
        else
        {
            // Fallback color
            txt.color = IpColorError;
            targetGraphic.sprite = RecieverTypeError;
        }
    }
}

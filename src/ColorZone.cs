using UnityEngine;

public partial class ColorZone : MonoBehaviour
{
    /// <summary>
    ///     if the player is within this distance, they'll picked up the color
    /// </summary>
    [Range(0, 5)] public float attachDistance;

    /// <summary>
    ///     Player's color will stpo being applied if they are further apart than this distance
    /// </summary>
    [Range(0, 5)] public float dettachDistance;

    private ColorHand[] pickers;

    private bool[] attachedHere;
    public Color zoneColor;

    // Use this for initialization
    private void Start()
    {
        // Zones run only on the server or standalone, so clients never set colors themselves.
        if (Network.isClient)
        {
            enabled = false;
            return;
        }

        // Hands are gathered once; hands spawned later are not tracked.
        pickers = FindObjectsOfType<ColorHand>();
        attachedHere = new bool[pickers.Length];
        // Zone color is forced opaque so setColor sees it as an attach request above 0.1 alpha.
        zoneColor.a = 1;
    }

    // Update is called once per frame
    private void Update()
    {
        for (var i = 0; i < pickers.Length; i++)
        {
            var handpos = pickers[i].Link.position;
            var zonepos = transform.position;
            var distance = Vector3.Distance(zonepos, handpos);

            if (pickers[i].attach)
            {
                // Using a larger detach than attach distance keeps a hand at the border from
                // flickering.
                if (attachedHere[i] && distance > dettachDistance)
                {
                    pickers[i].setColor(Color.white * 0);
                    attachedHere[i] = false;
                }
            }
            else
            {
                attachedHere[i] = distance < attachDistance;
                if (attachedHere[i])
                    pickers[i].setColor(zoneColor);
            }
        }
    }

    private void OnDrawGizmos()
    {
        var bpos = transform.position;
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(bpos, attachDistance);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(bpos, dettachDistance);
    }
}

/*
 * Provides editor context-menu commands that forward to a SmartsuitActor. They switch between
 * unicast and broadcast, send a configured command, request body dimensions with logged success or
 * failure, and center the suit on this object's position.
 */
using UnityEngine;
using Jalvorix.Smartsuit;
using Jalvorix;

public class SmartSuitShortcuts : MonoBehaviour
{
    public SmartsuitActor actor;
    public bool TposeDebug;
    public bool faceMainCamera;
    public Jalvorix.Smartsuit.Commands.SmartsuitCommandMSG sendMessage;

    public KeyCode TPoseKey = KeyCode.T;
    public KeyCode CenterKey = KeyCode.Z;
    public KeyCode FaceKey = KeyCode.F;
    public KeyCode GuiKey = KeyCode.G;
    public Quaternion resetRotation;
    // Use this for initialization
    void Start()
    {
        // Falls back to a SmartsuitActor on the same GameObject; every context-menu command
        // dereferences actor.
        if (actor == null) { actor = GetComponent<SmartsuitActor>(); }
    }

    // Update is called once per frame
    void Update()
    {
        if (!KeyState.KeyEdit)
        {
            if (Input.GetKeyDown(CenterKey))
            {
            }
        }

        if (!KeyState.KeyEdit && Input.GetKeyDown(FaceKey))
        {
        }
    }

    [ContextMenu("set to Unicast")]
    void cmdPrivate() { actor.Unicast(); }
    [ContextMenu("set to Broadcast")]
    void cmdBroadcast() { actor.Broadcast(); }
    [ContextMenu("sendMessage to Suit now")]
    void cmdSendCommand() { actor.SendSimpleCommand(sendMessage); }
    [ContextMenu("ask for body dim")]
    void cmdAskBody() {
        actor.GetBodyDimensions((Body body) =>
        {
            Debug.Log("Body setted successfully");
        }, () =>
        {
            Debug.Log("Something went wrong... try again...");
        });
    }

    [ContextMenu("Center suit")]
    void cmdCenterSuit()
    {
        if (!actor.SupportsWiFiAPI)
        {
            Debug.LogWarning("The command can't be sent to the suit, since its WiFi API version isn't supported.");
            return;
        }
        
        // A Lerp factor of 0 returns resetRotation itself, so the stored rotation is sent
        // unchanged along with this object's world position.
        resetRotation = Quaternion.Lerp(resetRotation, Quaternion.identity, 0f);
        Quaternion resetRotationInverse = resetRotation;
        Vector3 resetPosition = base.transform.position;
        actor.SetSmartsuitTransform(resetPosition, resetRotationInverse);
    }
}

/*
 * Lets the object's authority edit a synced Vector3 through three on-screen text fields, and draws
 * a yellow debug line from the object to that point every frame. An edited value goes to
 * CallCmdUpdateVector, which either runs the command directly on a host or writes it into a
 * message for the server. The server stores the value through Networkplainvector, which passes
 * dirty bit 1 to SetSyncVar. OnSerialize and OnDeserialize then carry the vector to clients, whole
 * on the initial state and otherwise behind a packed dirty mask.
 */
using UnityEngine;
using UnityEngine.Networking;

public class netlist : NetworkBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        Debug.DrawLine(transform.position, plainvector, Color.yellow);
    }

    /// <summary>
    /// Each component is shown as text and replaced only when its field parses as a float, so bad
    /// input keeps the old value: typing "abc" over 2 leaves 2.
    /// </summary>
    Vector3 vectorindput(Vector3 vec)
    {
        for (int i = 0; i < 3; i++)
        {
            float parsed;
            if (float.TryParse(GUILayout.TextField(vec[i].ToString()), out parsed))
                vec[i] = parsed;
        }
        return vec;
    }
    [Command]
    void CmdUpdateVector(Vector3 vec)
    {
        Networkplainvector = vec;
    }
    private void OnGUI()
    {
        if (hasAuthority)
        {
            GUILayout.BeginArea(new Rect(300, 0, 300, Screen.height));

            //VR input
            GUILayout.Label("plainvector:");
            Vector3 VRInput = vectorindput(plainvector);
            // A command is sent only when a field actually changed the vector, so an untouched GUI
            // sends nothing.
            if (VRInput != plainvector)
                CallCmdUpdateVector(VRInput);
            GUILayout.EndArea();
        }
    }
    [SyncVar]
    public Vector3 plainvector;
    public Vector3 Networkplainvector
    {
        get
        {
            return plainvector;
        }
        set
        {
            SetSyncVar(value, ref plainvector, 1U);
        }
    }
    private void UNetVersion()
    {
    }
    static private int kCmdCmdUpdateVector = 1923978503;
    protected static void InvokeCmdCmdUpdateVector(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdUpdateVector called on client.");
        }
        else
        {
            ((netlist)obj).CmdUpdateVector(reader.ReadVector3());
        }
    }
    public void CallCmdUpdateVector(Vector3 vec)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdUpdateVector called on server.");
        }
        else if (this.GetComponent<NetworkIdentity>().isServer)
        {
            this.CmdUpdateVector(vec);
        }
        else
        {
            // The message holds two shorts, the packed command hash, this object's netId and then
            // the vector, which InvokeCmdCmdUpdateVector reads on the server.
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)netlist.kCmdCmdUpdateVector);
            networkWriter.Write(this.GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(vec);
            this.SendCommandInternal(networkWriter, 0, "CmdUpdateVector");
        }
    }
    static netlist()
    {
        RegisterCommandDelegate(typeof(netlist), kCmdCmdUpdateVector, InvokeCmdCmdUpdateVector);
        NetworkCRC.RegisterBehaviour("netlist", 0);
    }
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.Write(this.plainvector);
            return true;
        }
        bool flag = false;
        // Bit 1 is plainvector's dirty bit. The mask is written once, before the first dirty
        // field. When nothing is dirty, the mask alone is written and false is returned.
        if ((this.syncVarDirtyBits & 1U) != 0U)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(this.syncVarDirtyBits);
                flag = true;
            }
            writer.Write(this.plainvector);
        }
        if (!flag)
        {
            writer.WritePackedUInt32(this.syncVarDirtyBits);
        }
        return flag;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            this.plainvector = reader.ReadVector3();
        }
        else
        {
            int num = (int)reader.ReadPackedUInt32();
            if ((num & 1) != 0)
            {
                this.plainvector = reader.ReadVector3();
            }
        }
    }
}

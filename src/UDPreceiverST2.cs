/*
 * Receives pose packets over UDP on a background thread and applies the latest pose to this
 * object's transform on the main thread. The thread decodes position and rotation into shared
 * fields and raises gotMessage. While enableUDP is set, Update copies them to the transform and
 * clears the flag. Packets starting with "f" or "l" also keep a copy of their bytes and set
 * fenceUpdate or LeapMotionUpdate. Update also shows once per second how many receive passes ran.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine.UI;

public partial class UDPreceiverST2 : MonoBehaviour
{
	Thread receiveThread;
	UdpClient client;
	public Text fpsTxt;
	public int port;

	public bool enableUDP = false;

    public byte[] dataReceivedFence ;
    public byte[] dataReceivedLeap;
    public bool gotMessage { get; set; }
    public bool fenceUpdate { get; set; }
    public bool LeapMotionUpdate { get; set; }

    int previousSecond = 0;
	int fps = 0;

	protected string lastReceivedUDPPacket = "";
	Vector3 position, rotation;

	public void Start ()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		init();
	}

	public void Update()
	{
		// When the whole-second value changes, the count gathered over the last second is shown
		// and reset.
		if ((int)Time.time != previousSecond)
		{
			previousSecond = (int)Time.time;
			fpsTxt.text = "fps: " + fps;
			fps = 0;
		}

		if (enableUDP && gotMessage)
		{
			transform.position = new Vector3(position.x, position.y, position.z);
			// Rotation holds Euler angles in degrees.
			transform.rotation = Quaternion.Euler(rotation);
			gotMessage = false;
		}
	}

	protected void init () {
														// Receiving Thread
		receiveThread = new Thread (new ThreadStart(ReceiveData));
		// A background thread does not keep the process alive on exit.
		receiveThread.IsBackground = true;
		receiveThread.Start();
	}
	private float  convert(uint data)
	{
		// Shifting left then arithmetically right copies bit 30 into bit 31, reading the low 31
		// bits as a signed value. Example: 0x7FFFFFFF becomes 0xFFFFFFFE, read as -2, then shifted
		// to -1; 5 stays 5.
		data <<= 1 ; //remove sign
		int signed = (int)data; 
		signed >>= 1;
		return signed;
	}
	// receive thread
	public void ReceiveData () {
		client = new UdpClient (port);
		// Receive blocks, so the loop only stops when the socket is closed.
		while (receiveThread != null) {
		// fps is counted before Receive, so it counts loop passes, including ones that end in an
		// exception.
		try {
				fps++;
				IPEndPoint anyIP = new IPEndPoint (IPAddress.Any, 0);
				byte[] data = client.Receive (ref anyIP);
                lastReceivedUDPPacket = Encoding.UTF8.GetString(data);
                // An accepted packet is a letter followed by six 4-byte values from offset 1; the
                // length test is on the decoded text, and "f" and "l" packets need 29 characters
                // rather than 25.
                if (lastReceivedUDPPacket.StartsWith("p") && lastReceivedUDPPacket.Length >= 25)
                {
                    gotMessage = true;
                    parsePose(data);
                }
                else if (lastReceivedUDPPacket.StartsWith("f") && lastReceivedUDPPacket.Length >= 29)
                {
                    dataReceivedFence = (byte[])data.Clone();
                    parsePose(data);
                    gotMessage = true;
                    fenceUpdate = true;
                }
                else if (lastReceivedUDPPacket.StartsWith("l") && lastReceivedUDPPacket.Length >= 29)
                {
                    dataReceivedLeap = (byte[])data.Clone();
                    parsePose(data);                
                    LeapMotionUpdate = true;
                    gotMessage = true;
                }
                else
                    gotMessage = false;

            }
            catch (System.Exception err) {
			// On any failure the text becomes "Error" and the loop goes on; it ends once
			// receiveThread is null.
			lastReceivedUDPPacket = "Error";
			print (err.ToString());
			}
		}
	}
    void parsePose(byte[] data)
    {
        
        // Position components are read in x, z, y order and scaled down by 100000: raw 150000
        // becomes 1.5.
        uint posX = System.BitConverter.ToUInt32(data, 1);
        position.x = convert(posX) / 100000;
        posX = System.BitConverter.ToUInt32(data, 5);
        position.z = convert(posX) / 100000;
        posX = System.BitConverter.ToUInt32(data, 9);
        position.y = convert(posX) / 100000;

        posX = System.BitConverter.ToUInt32(data, 13);
        // Angles divide by 2777.7778, so raw 250000 becomes 90 degrees; the x angle is negated.
        rotation.y = convert(posX) / 2777.7778f;
        posX = System.BitConverter.ToUInt32(data, 17);
        rotation.x = -convert(posX) / 2777.7778f;
        posX = System.BitConverter.ToUInt32(data, 21);
        rotation.z = convert(posX) / 2777.7778f;


    }
    void OnDisable()
	{
		// Stops the thread's loop and closes the socket, which ends its Receive (.NET has no
		// Thread.Abort); the application quit path does the same.
		receiveThread = null;

		if (client != null)
			client.Close();
	}
	
	void OnApplicationQuit()
	{
		// Same shutdown as OnDisable.
		receiveThread = null;
		if (client != null) client.Close();
	}

	public Vector3 getPosition()
	{
		return position;
	}
	public Vector3 getRotation()
	{
		return rotation;
	}
	
}

using System;
using UnityEngine;

public class JalvorixConverter : MonoBehaviour
{
    public uint value;
	
	// Update is called once per frame
	void Update ()
    {
        // Splits the value into its four bytes in machine byte order and prints them dotted.
        byte[] bytes = BitConverter.GetBytes(value);
        Debug.Log(bytes[0] + "." + bytes[1] + "." + bytes[2] + "." + bytes[3]);
        

	}


    


}

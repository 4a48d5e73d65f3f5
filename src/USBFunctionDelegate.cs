/*
 * Empty Unity component: its Start and Update do nothing.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Usb;

public class USBFunctionDelegate : MonoBehaviour
{
    void Start()
    {
        
    }
    void Update()
    {
        
    }
}

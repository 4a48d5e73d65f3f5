/*
 * Variable asset that holds a QueryWriteNetwork value, created from the Studio/Variables/Network
 * Config menu.
 */
using Jalvorix.Smartsuit.Usb;
using UnityEngine;

[CreateAssetMenu(fileName = "NetworkConfig.Asset", menuName = "Studio/Variables/Network Config", order = 0)]
public class NetworkConfigVariable : Variable<QueryWriteNetwork>{}

/*
 * Serializable VariableReference subclass that pairs QueryWriteNetwork values with
 * NetworkConfigVariable assets.
 */
using Jalvorix.Smartsuit.Usb;

[System.Serializable]
public class NetworkConfigReference : VariableReference<QueryWriteNetwork, NetworkConfigVariable>{}

/*
 * File extension constants, each with its leading dot, compared against FileInfo.Extension or used
 * in "*" + extension search patterns.
 */
using UnityEngine;
using UnityEngine.Networking;

public class StudioExtensions {
    public const string Recording = ".srec";
    public const string ProjectsContainer = ".ssproj";
    public const string Profile = ".ssprof";
    public const string ProjectFile = ".ss";
    public const string SmartsuitFirmwareHub = ".sfh";
    public const string SmartsuitFirmwareSensor = ".sfs";
    public const string WifiConfiguration = ".wifi";
}

/*
 * Component with one public field for each of six reference types, so all six appear together on a
 * GameObject.
 */
using UnityEngine;

public class TestReferences : MonoBehaviour
{
    public IntReference integer;
    public FloatReference floater;
    public BoolReference boolean;
    public UIntReference uinter;
    public NetworkConfigReference netConfig;
    public ProjectFileReference projectFile;
}

using UnityEngine;

//Wrapper class to display entries in the inspector
//Internal
[System.Serializable]
public class Entry<M>
{
    /// <summary>
    /// This is the label shown in the inspector for the value below.
    /// </summary>
    public string display;
    public M value;
}

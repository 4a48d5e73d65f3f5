/*
 * Editor-created asset holding a list of videos, each given by its bare video id plus an optional
 * title override and tooltip text.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Tube.Asset", menuName = "Studio/Other/Youtube List", order = 2)]
public class TubeAsset : ScriptableObject
{
    [System.Serializable]
    public struct YouTubeMovie
    {
        [Tooltip("Video Title override")]
        public string name;
        [Tooltip("Id only of video")]
        public string id;
        [Tooltip("Extra info for tool tip.")]
        public string info;
    }


    [Header("Youtube videos")]
    public YouTubeMovie[] list;
}

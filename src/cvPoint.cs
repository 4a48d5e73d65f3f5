// A point of OpenCV's face landmarks, as the face tracker sends it.
[System.Serializable]
public struct cvPoint
{
    public float x;
    public float y;
}

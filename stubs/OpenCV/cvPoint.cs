// Stands in for OpenCV's 2D integer point, as the face-tracking plugin hands face landmarks over.
[System.Serializable]
public struct cvPoint
{
    public int x, y;
}

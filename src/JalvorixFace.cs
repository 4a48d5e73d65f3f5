/*
 * Holds one face sample: a point array sized by the constructor, left and right eye points, a
 * count that starts at 0 and a time that starts at -1.
 */
using UnityEngine;


[System.Serializable]
//used to store facial information from OpenCV
public struct JalvorixFace
{
    public int count;
    public cvPoint[] points;
    public cvPoint leftEye;
    public cvPoint rightEye;
    public float time;
    public JalvorixFace(int n)
    {
        count = 0;
        points = new cvPoint[n];
        rightEye = new cvPoint();
        leftEye = new cvPoint();
        time = -1;
    }
}

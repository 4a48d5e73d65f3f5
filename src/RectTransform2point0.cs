/*
 * Holds a RectTransform in copyTrans; Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class RectTransform2point0 : MonoBehaviour
{
    public RectTransform copyTrans;
    void Start()
    {
        
    }

    void Update()
    {
           
    }
}

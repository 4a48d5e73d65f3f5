/*
 * F12 toggles every Canvas found in the scene off and back on. When hiding, it records each
 * canvas's enabled flag, so showing restores the earlier state instead of forcing all canvases on.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableAllCanvaces : MonoBehaviour
{
    private bool hideAll;
    private List<CanvasState> affected = new List<CanvasState>();

    void Start()
    {
        
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F12))
        {
            hideAll = !hideAll;
            if (hideAll)
            {
                affected.Clear();
                var canvaces = FindObjectsOfType<Canvas>();
                foreach (var canvas in canvaces)
                {
                    affected.Add(new CanvasState { canvas = canvas, wasEnabled = canvas.enabled});
                    canvas.enabled = false;
                }
            }
            else
            {
                foreach (var a in affected)
                {
                    // Restores the recorded flag, so a canvas that was already disabled before
                    // hiding stays disabled.
                    a.canvas.enabled = a.wasEnabled;
                }
                affected.Clear();
            }
        }
    }
}

struct CanvasState
{
    public Canvas canvas;
    public bool wasEnabled;
}

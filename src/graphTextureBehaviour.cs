/*
 * Passes three phase-shifted sine values to a graphTexture every frame, advances it every physics
 * step and draws it over the whole screen in OnGUI.
 */
using UnityEngine;

public class graphTextureBehaviour : MonoBehaviour
{

    graphTexture graph;

    void Start()
    {
        graph = new graphTexture();
        graph.Init();
    }

    void Update()
    {
        graph.plot(Mathf.Sin(Time.time), Color.red);
        graph.plot(Mathf.Sin(Time.time + 1), Color.green);
        graph.plot(Mathf.Sin(Time.time + 2), Color.blue);
    }

    void FixedUpdate()
    {
        graph.advance();
    }

    void OnGUI()
    {
        graph.drawGUI(new Rect(0, 0, Screen.width, Screen.height));
    }
}

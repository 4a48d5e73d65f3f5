/*
 * Appends one to three cycling dots to the Text's starting content while animateBool is true,
 * adding a dot every speed seconds; when false, the text keeps its last value.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class AnimateThreeDotsIfBool : MonoBehaviour {

    Text txt;
    string originalContent;
    public BoolReference animateBool;
    float currentTime;
    int currentDots;
    public float speed = 1f;

    void Start () {
        txt = GetComponent<Text>();
        originalContent = txt.text;
        currentTime = speed;
        currentDots = 1;
    }

    void Update () {
        if (animateBool.Value) {
            currentTime -= Time.deltaTime;
            if (currentTime <= 0) {
                // Carries the overshoot into the next interval, so with speed 1 and currentTime at
                // -0.1 the next dot comes after 0.9 seconds.
                currentTime = speed + currentTime;
                currentDots++;
                if (currentDots == 4) {
                    currentDots = 1;
                }
            }

            string content = string.Empty;
            for (int i = 0; i < currentDots; i++) {
                content = content + ".";
            }

            txt.text = originalContent + content;
        }
    }
}

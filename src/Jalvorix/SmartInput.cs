/*
 * On start, fills a table that maps joystick indices 0 to 7 to the KeyCode values for their
 * buttons 0 to 19. Each value is parsed from its name through the ToEnum string extension.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix
{
    public class SmartInput : MonoBehaviour
    {
        public KeyCode keycode;


        Dictionary<int, List<KeyCode>> joystickCodes = new Dictionary<int, List<KeyCode>>();

        void Start()
        {
            for (int j = 0; j < 8; j++)
            {
                joystickCodes.Add(j, new List<KeyCode>());
                for (int i = 0; i < 20; i++)
                {
                    // j counts from zero, while the KeyCode names count joysticks from 1.
                    joystickCodes[j].Add($"Joystick{j + 1}Button{i}".ToEnum<KeyCode>());
                }
            }
        }
        void Update()
        {

        }
    }
}

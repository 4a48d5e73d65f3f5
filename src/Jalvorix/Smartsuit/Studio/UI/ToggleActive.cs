/*
 * Shows or hides its own object on each Toggle call. When it becomes visible and a group is set,
 * every other ToggleActive found under that group is hidden.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.UI
{
    public class ToggleActive : MonoBehaviour
    {
        public GameObject onlyOneGroup;


        public ToggleActive()
        {

        }

        public void Toggle()
        {
            gameObject.SetActive(!gameObject.activeSelf);

            if (onlyOneGroup)
            {
                if (gameObject.activeSelf)
                {
                    // GetComponentsInChildren skips inactive objects by default, so only the
                    // controllers that are currently shown are found.
                    var controllers = onlyOneGroup.GetComponentsInChildren<ToggleActive>();
                    foreach (var controller in controllers)
                    {
                        if (controller != this)
                        {
                            controller.gameObject.SetActive(false);
                        }

                    }
                }
            }
        }


    }
}

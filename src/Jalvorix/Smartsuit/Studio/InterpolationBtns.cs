/*
 * Three buttons pick the export interpolation by writing a code into the shared static
 * CloneExportOptions.interpolationType: 1 for constant, 2 for cubic and 3 for linear. Each frame
 * the button whose code matches is tinted green and the others white. The highlight therefore
 * follows the value even when other code changes it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class InterpolationBtns : MonoBehaviour
    {

        public Image linearBtn;
        public Image cubicBtn;
        public Image constantBtn;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            constantBtn.color = CloneExportOptions.interpolationType == 1 ? Colors.Green : Color.white;
            cubicBtn.color = CloneExportOptions.interpolationType == 2 ? Colors.Green : Color.white;
            linearBtn.color = CloneExportOptions.interpolationType == 3 ? Colors.Green : Color.white;

        }

        public void SetLinearInterp()
        {
            CloneExportOptions.interpolationType = 3;
        }

        public void SetCubicInterp()
        {
            CloneExportOptions.interpolationType = 2;
        }

        public void SetConstantInterpo()
        {
            CloneExportOptions.interpolationType = 1;
        }

    }
}

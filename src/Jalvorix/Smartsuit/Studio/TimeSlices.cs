using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Empty component; it has no behavior of its own.
    /// </summary>
    public class TimeSlices : StudioBehavior
    {
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}

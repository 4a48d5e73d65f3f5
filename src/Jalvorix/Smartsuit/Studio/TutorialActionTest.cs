/*
 * Test component whose three StudioGenericMethod methods each only write a fixed message to the
 * Unity console.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [StudioGenericComponent]
    public class TutorialActionTest : MonoBehaviour
    {
        [StudioGenericMethod]
        public void TestTut()
        {
            Debug.Log("Hello from TestTut");
        }
        [StudioGenericMethod]
        public void TestTut2()
        {
            Debug.Log("Hello from TestTut2");
        }
        [StudioGenericMethod]
        public void TestTut3()
        {
            Debug.Log("Hello from TestTut3");
        }
    }
}

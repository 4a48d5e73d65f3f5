using NUnit.Framework;
using System.Collections;
using UnityEngine.TestTools;
using UnityEngine;

public class TestStudio1 : UITest
{   
    [SetUp]
    public void Init()
    {
    }

    [UnityTest]
    public IEnumerator StudioLoading()
    {
        yield return null;

        // Yields on the helper's load, then waits a fixed 60 seconds; the test fails only if an
        // error is raised during that time.
        yield return LoadScene("SmartSuit Studio SPLASH");

        // Wait for N seconds so that the scene has proper time to load...
        yield return new WaitForSeconds(60);
    }
}

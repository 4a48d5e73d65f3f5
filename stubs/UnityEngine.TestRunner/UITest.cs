// Stands in for the UITest base of Unity UI tests: there are no scene files here, so loading a scene waits one frame.
using System.Collections;

public class UITest
{
    protected IEnumerator LoadScene(string name)
    {
        yield return null;
    }
}

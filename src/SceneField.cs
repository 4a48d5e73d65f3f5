/// <summary>
/// A scene picked in the inspector, kept by name.
/// </summary>
[System.Serializable]
public class SceneField
{
    public string SceneName;
}

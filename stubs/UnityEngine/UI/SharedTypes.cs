// Stand-in for the Unity engine: types the UI needs from the rest of the engine.
// moved to Scene/ when merged: Camera, Texture, Texture2D, Material
namespace UnityEngine
{
    public class Camera : Behaviour { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Material : Object { }
}

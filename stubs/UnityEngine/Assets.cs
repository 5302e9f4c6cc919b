// Stand-in for the Unity engine (UnityEngine): asset types held by reference only (no pixels here).
namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }
}

// Stand-in for the Unity engine: KeyCode, the keys that the game asks Input about.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27
    }
}

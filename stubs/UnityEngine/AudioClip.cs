// Stand-in for the Unity engine: AudioClip, a blank sound asset.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}

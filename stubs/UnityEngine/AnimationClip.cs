// Stand-in for the Unity engine: AnimationClip, a blank animation asset.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }
}

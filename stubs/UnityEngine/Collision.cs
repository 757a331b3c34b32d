// Stand-in for the Unity engine: Collision, the argument of the collision messages.
namespace UnityEngine
{
    public class Collision
    {
    }
}

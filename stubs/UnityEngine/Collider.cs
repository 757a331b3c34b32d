// Stand-in for the Unity engine: Collider, a component that can be switched off; nothing
// collides here.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}

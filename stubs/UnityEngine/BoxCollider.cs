// Stand-in for the Unity engine: BoxCollider, a collider that keeps its size.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        // Half the size, as in the engine.
        public Vector3 extents
        {
            get { return size * 0.5f; }
            set { size = value * 2f; }
        }
    }
}

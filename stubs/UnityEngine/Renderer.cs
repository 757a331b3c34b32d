// Stand-in for the Unity engine: Renderer, a component that holds a material; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_material;

        // A blank material is made on first use, as the engine gives each renderer its own.
        public Material material
        {
            get { return m_material ?? (m_material = new Material()); }
            set { m_material = value; }
        }
    }
}

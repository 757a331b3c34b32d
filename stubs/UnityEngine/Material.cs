// Stand-in for the Unity engine: Material. Nothing is drawn here, so shader parameters are
// accepted and dropped.
namespace UnityEngine
{
    public class Material : Object
    {
        internal Material()
        {
        }

        public void SetVector(string propertyName, Vector4 vector)
        {
        }

        public void SetMatrix(string propertyName, Matrix4x4 matrix)
        {
        }
    }
}

// Stand-in for the Unity engine: Camera, a behaviour that keeps its settings. Screen and world
// points convert with an orthographic projection centred on the camera's position.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public float orthographicSize = 5f;

        // The enabled, active camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Object o in EngineLoop.AllActive(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
        }

        // World units to pixels.
        float PixelsPerUnit
        {
            get { return pixelRect.height / (2f * orthographicSize); }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            Vector3 d = position - transform.position;
            float k = PixelsPerUnit;
            return new Vector3(r.x + r.width * 0.5f + d.x * k, r.y + r.height * 0.5f + d.y * k, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            float k = PixelsPerUnit;
            Vector3 d = new Vector3((position.x - r.x - r.width * 0.5f) / k, (position.y - r.y - r.height * 0.5f) / k, position.z);
            return transform.position + d;
        }

        // World to camera space: the camera looks down its -z.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Vector3 p = transform.position;
                Matrix4x4 m = Matrix4x4.identity;
                m.m03 = -p.x;
                m.m13 = -p.y;
                m.m22 = -1f;
                m.m23 = p.z;
                return m;
            }
        }
    }
}

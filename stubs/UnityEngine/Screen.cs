// Stand-in for the Unity engine: Screen, the size of the display in pixels (960x640 unless set).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 960;
        public static int height = 640;
    }
}

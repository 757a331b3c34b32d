// Stand-in for the Unity engine: Input. There is no input device here: no keys, no touches,
// the mouse at the origin and no acceleration.
using System;

namespace UnityEngine
{
    public static class Input
    {
        public static bool multiTouchEnabled = true;

        public static int touchCount
        {
            get { return 0; }
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static Vector3 acceleration
        {
            get { return Vector3.zero; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "Index out of bounds.");
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; }
    }
}

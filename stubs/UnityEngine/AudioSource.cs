// Stand-in for the Unity engine: AudioSource, a behaviour that keeps its clip; nothing is heard.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
        }
    }
}

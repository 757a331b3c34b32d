// Stand-in for the Unity engine: ParticleSystem, a component that remembers whether it was
// played; nothing is emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }
}

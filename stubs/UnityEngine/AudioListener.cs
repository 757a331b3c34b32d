// Stand-in for the Unity engine: AudioListener, a behaviour that can be switched off; nothing is
// heard here.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}

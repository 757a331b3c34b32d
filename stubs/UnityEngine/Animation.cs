// Stand-in for the Unity engine: Animation, a behaviour that holds clips by name and plays them.
// Nothing is animated here and a clip takes no time: a clip that is played counts as playing
// until the end of the frame in which it was started.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> m_clips = new Dictionary<string, AnimationClip>();
        string m_playing;
        int m_frame = -1;

        public bool isPlaying
        {
            get { return m_playing != null && m_frame == Time.frameCount; }
        }

        public AnimationClip GetClip(string name)
        {
            return m_clips.TryGetValue(name, out AnimationClip clip) ? clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_clips[newName] = clip;
        }

        public bool IsPlaying(string name)
        {
            return isPlaying && m_playing == name;
        }

        public bool Play(string animation)
        {
            if (GetClip(animation) == null)
            {
                return false;
            }
            m_playing = animation;
            m_frame = Time.frameCount;
            return true;
        }

        // The other clips take no time, so the queued clip starts at once.
        public void PlayQueued(string animation)
        {
            Play(animation);
        }

        public void PlayQueued(string animation, QueueMode queue)
        {
            Play(animation);
        }

        public void Stop()
        {
            m_playing = null;
        }

        public void Stop(string name)
        {
            if (m_playing == name)
            {
                m_playing = null;
            }
        }
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 5
    }
}

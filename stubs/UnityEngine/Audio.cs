// Stand-in for Unity's audio: AudioSource (the mixer group it outputs to and whether it plays),
// AudioClip, and UnityEngine.Audio's AudioMixerGroup. Nothing is heard: a source keeps whether it
// plays, and a sound has no length, so a source plays until it is stopped.
using System.Runtime.CompilerServices;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Play() => StartPlaying();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlayOneShot(AudioClip clip) => StartPlaying();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlayOneShot(AudioClip clip, float volumeScale) => StartPlaying();

        public void Stop() => isPlaying = false;

        private void StartPlaying()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            isPlaying = true;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

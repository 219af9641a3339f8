// Stand-in for Unity's AudioSource: no sound; it keeps its state, plays for the clip's length, and records every play
// in StandIn.PlayedAudio.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public UnityEngine.Audio.AudioMixerGroup outputAudioMixerGroup;
        float endTime = -1f;
        bool paused;
        float pausedLeft;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool isPlaying => !paused && endTime >= 0f && (loop || Time.unscaledTime < endTime);
        /// <summary>
        /// A plain stored value here: it does not advance during play or move the end time, unlike
        /// Unity's playback position.
        /// </summary>
        public float time { get; set; }

        public void Play()
        {
            paused = false;
            endTime = m_Clip == null ? -1f : Time.unscaledTime + m_Clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
            if (m_Clip != null) StandIn.PlayedAudio.Add(m_Clip.name);
        }
        public void Stop() { endTime = -1f; paused = false; }
        public void Pause() { if (isPlaying) { paused = true; pausedLeft = endTime - Time.unscaledTime; } }
        public void UnPause() { if (paused) { paused = false; endTime = Time.unscaledTime + pausedLeft; } }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) StandIn.PlayedAudio.Add(clip.name); }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Stand-in for Unity's AudioMixer: keeps its exposed parameters' values.</summary>
    public class AudioMixer : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> parameters = new System.Collections.Generic.Dictionary<string, float>();
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}

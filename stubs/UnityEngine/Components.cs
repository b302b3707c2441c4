// A stand-in for the Unity engine: renderers, camera, canvas, audio, particles, the animator and the
// navigation agent. Nothing is drawn or heard; each keeps the state that the scripts read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class Canvas : Behaviour { }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays in real time, so it goes on while time is scaled to 0.</summary>
    public class AudioSource : Behaviour
    {
        double clipEnd, shotsEnd;

        public AudioClip clip;

        public bool isPlaying => Time.unscaledNow < Math.Max(clipEnd, shotsEnd);

        public void Play()
        {
            if (clip != null) clipEnd = Time.unscaledNow + clip.length;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) shotsEnd = Math.Max(shotsEnd, Time.unscaledNow + clip.length);
        }
    }

    /// <summary>Loops once played, as a new particle system does, while its object stays active.</summary>
    public class ParticleSystem : Component
    {
        bool played;

        public bool isPlaying => played && gameObject.activeInHierarchy;

        public void Play() => played = true;
    }

    /// <summary>
    /// Parameters, and clips that the host attaches to a parameter. A clip plays while its bool is
    /// true (once after a trigger), and each event it passes calls that function by name on this
    /// GameObject, as animation events do.
    /// </summary>
    public class Animator : Behaviour
    {
        sealed record Clip(float length, bool loop, (float time, string function)[] events)
        {
            public float t;
            public bool playing;
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        HashSet<string> triggers = new HashSet<string>();
        Dictionary<string, Clip> clips = new Dictionary<string, Clip>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is true;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => triggers.Add(name);

        public void AddClip(string parameter, float length, bool loop, params (float time, string function)[] events) =>
            clips[parameter] = new Clip(length, loop, events);

        internal override void Tick()
        {
            if (!enabled) return;
            foreach (KeyValuePair<string, Clip> pair in clips)
            {
                Clip clip = pair.Value;
                if (triggers.Remove(pair.Key))
                {
                    clip.t = 0f;
                    clip.playing = true;
                }
                else if (parameters.ContainsKey(pair.Key) && !GetBool(pair.Key))
                {
                    clip.t = 0f;
                    clip.playing = false;
                }
                else if (GetBool(pair.Key) && clip.t == 0f)
                {
                    clip.playing = true;
                }
                if (!clip.playing) continue;

                float start = clip.t, end = clip.t + Time.deltaTime;
                clip.t = clip.loop ? end % clip.length : Math.Min(end, clip.length);
                clip.playing = clip.loop || end < clip.length;
                foreach ((float time, string function) in clip.events)
                {
                    for (float at = time; at <= end; at += clip.loop ? clip.length : float.PositiveInfinity)
                    {
                        if (at > start) gameObject.SendMessage(function);
                    }
                }
            }
        }

        internal override void OnCopied()
        {
            parameters = new Dictionary<string, object>(parameters);
            triggers = new HashSet<string>(triggers);
            Dictionary<string, Clip> shared = clips;
            clips = new Dictionary<string, Clip>();
            foreach (KeyValuePair<string, Clip> pair in shared) clips[pair.Key] = pair.Value with { };
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks straight toward its destination on the ground plane at its speed and faces the way it walks.</summary>
    public class NavMeshAgent : Behaviour
    {
        Vector3? destination;

        public float speed = 3.5f;
        public bool isStopped;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        internal override void Tick()
        {
            if (!enabled || isStopped || destination is null) return;
            Vector3 way = destination.Value - transform.position;
            way.y = 0f;
            float step = Math.Min(speed * Time.deltaTime, way.magnitude);
            if (step <= 0f) return;
            transform.position += way.normalized * step;
            transform.rotation = Quaternion.LookRotation(way, Vector3.up);
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Unused: BonusesScript imports this namespace but calls nothing in it.</summary>
    public class AudioMixer : Object { }
}

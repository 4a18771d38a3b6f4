// Stand-in for UnityEngine's Animator, ParticleSystem, AudioSource and UnityEngine.Audio.AudioMixerGroup:
// plain state holders whose "playing" state follows Time (no drawing, no sound output).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{

    public struct AnimatorStateInfo
    {
        internal float _normalizedTime;

        internal string _name;
        public int fullPathHash => Animator.StringToHash(_name.Contains(".") ? _name : "Base Layer." + _name);
        public float normalizedTime => _normalizedTime;
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        readonly HashSet<int> _triggers = new HashSet<int>();
        readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();
        string _state = "Entry";
        float _stateStart;
        float _stateOffset;

        public static int StringToHash(string name)
        {
            // Stable across runs (string.GetHashCode is randomised per process).
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "")
                {
                    h = (h ^ c) * 16777619;
                }
                return h;
            }
        }

        public float speed { get; set; } = 1f;

        /// <summary>
        /// Parameters and triggers are only stored. Unlike Unity, nothing here reads them to change
        /// state.
        /// </summary>
        public void SetFloat(string name, float value) { _floats[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { _floats[id] = value; }
        public void SetInteger(string name, int value) { _ints[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { _ints[id] = value; }
        public void SetBool(string name, bool value) { _bools[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { _bools[id] = value; }
        public void SetTrigger(string name) { _triggers.Add(StringToHash(name)); }
        public void SetTrigger(int id) { _triggers.Add(id); }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            _state = stateName;
            _stateStart = Time.time;
            _stateOffset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The hash becomes its decimal text as the state name. So fullPathHash afterwards is
            // not the hash passed in, as it would be in Unity.
            Play(stateNameHash.ToString(), layer, normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // normalizedTime is the start offset plus seconds since Play times speed, with no clip
            // length. At speed 2, 1.5 s after Play it reads 3, while Unity divides by the state's
            // length.
            return new AnimatorStateInfo
            {
                _name = _state,
                _normalizedTime = _stateOffset + (Time.time - _stateStart) * speed
            };
        }

    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public sealed class ParticleSystem : Component
    {
        float _playStart = -1f;
        bool _paused;
        int _emitted;

        [Serializable]
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                constantMin = constantMax = constant;
                mode = ParticleSystemCurveMode.Constant;
            }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
                mode = ParticleSystemCurveMode.TwoConstants;
            }

            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        internal sealed class Settings
        {
            public float Duration = 5f;
            public bool Loop = true;
            public MinMaxCurve StartLifetime = 5f;
            public MinMaxCurve StartDelay = 0f;
            public float SimulationSpeed = 1f;
            public int MaxParticles = 1000;
            public bool EmissionEnabled = true;
            public MinMaxCurve RateOverTime = 10f;
        }

        internal readonly Settings _settings = new Settings();

        public struct MainModule
        {
            internal Settings s;
            public float duration { get { return s.Duration; } set { s.Duration = value; } }
            public bool loop { get { return s.Loop; } set { s.Loop = value; } }
        }

        public MainModule main => new MainModule { s = _settings };
        public float duration => _settings.Duration;
        [Obsolete] public float startLifetime { get { return _settings.StartLifetime.constantMax; } set { _settings.StartLifetime = value; } }
        [Obsolete] public float startDelay { get { return _settings.StartDelay.constantMax; } set { _settings.StartDelay = value; } }

        float Elapsed => _playStart < 0f ? 0f : (Time.time - _playStart) * _settings.SimulationSpeed;

        public bool isPlaying => _playStart >= 0f && !_paused && (_settings.Loop || Elapsed < _settings.Duration + _settings.StartLifetime.constantMax);
        public bool isEmitting => isPlaying && _settings.EmissionEnabled && (_settings.Loop || Elapsed < _settings.Duration);
        public bool isStopped => !isPlaying && !_paused;

        public int particleCount
        {
            get
            {
                // The count is estimated from time, not simulated. With rate 10, lifetime 5 and 2
                // s elapsed it gives 20, and it holds at 50 from 5 s on, capped by MaxParticles.
                int fromRate = isEmitting ? (int)Math.Min(_settings.MaxParticles, _settings.RateOverTime.constantMax * Math.Min(Elapsed, _settings.StartLifetime.constantMax)) : 0;
                return Math.Min(_settings.MaxParticles, fromRate + _emitted);
            }
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (p._paused)
                {
                    p._paused = false;
                }
                else if (!p.isPlaying)
                {
                    p._playStart = Time.time;
                }
            }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                // Either stop behavior ends play at once, so the count from rate drops to zero;
                // Unity's StopEmitting lets live particles finish.
                p._playStart = -1f;
                p._paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    p._emitted = 0;
                }
            }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p._emitted = 0;
            }
        }

        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p._playStart = Time.time - t;
                p._paused = true;
            }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        float _startTime = -1f;
        float _pausedAt = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        float Position => _startTime < 0f ? 0f : ((_pausedAt >= 0f ? _pausedAt : Time.unscaledTime) - _startTime) * Math.Abs(pitch);

        public bool isPlaying => _startTime >= 0f && _pausedAt < 0f && clip != null && (loop || Position < clip.length);

        public void Play()
        {
            _startTime = Time.unscaledTime;
            _pausedAt = -1f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // This only records the clip and ignores volumeScale, while Unity plays the clip over
            // the current one.
            LastOneShot = clip;
        }

        internal AudioClip LastOneShot { get; private set; }

        public void Stop()
        {
            _startTime = -1f;
            _pausedAt = -1f;
        }

    }

}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

// Stand-in for the Unity engine: ParticleSystem, its play state and module values (no particles are simulated).
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // The module structs are views that write through to these, as in the engine.
        MinMaxCurve startSpeed = 5f;
        MinMaxCurve startLifetime = 5f;
        MinMaxGradient startColor = Color.white;
        MinMaxCurve rateOverTime = 10f;
        List<Burst> bursts = new List<Burst>();
        List<Sprite> sheetSprites = new List<Sprite>();

        // A new system plays from the moment it exists, like one set to play on awake.
        bool playing = true;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(this);

        /// <summary>
        /// Changes only through Play, Stop and a copy's reset, since nothing is simulated; in Unity
        /// a system that does not loop stops playing by itself once its duration ends and its
        /// particles die.
        /// </summary>
        public bool isPlaying => playing;

        /// <summary>
        /// Sets only this system's flag; Unity's Play also plays child particle systems by default.
        /// </summary>
        public void Play()
        {
            playing = true;
        }

        /// <summary>
        /// Likewise leaves children alone, where Unity's Stop stops child systems by default.
        /// </summary>
        public void Stop()
        {
            playing = false;
        }

        // An instantiated copy starts playing afresh.
        internal override void ResetCopy()
        {
            playing = true;
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
            public MinMaxCurve startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }

            public void SetBurst(int index, Burst burst)
            {
                while (system.bursts.Count <= index)
                {
                    system.bursts.Add(new Burst());
                }
                system.bursts[index] = burst;
            }

            public Burst GetBurst(int index)
            {
                return system.bursts[index];
            }
        }

        public struct TextureSheetAnimationModule
        {
            readonly ParticleSystem system;

            internal TextureSheetAnimationModule(ParticleSystem system)
            {
                this.system = system;
            }

            public void SetSprite(int index, Sprite sprite)
            {
                while (system.sheetSprites.Count <= index)
                {
                    system.sheetSprites.Add(null);
                }
                system.sheetSprites[index] = sprite;
            }
        }

        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                constantMin = 0f;
                constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
            }

            public float constant => constantMax;

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct Burst
        {
            public float time;
            public MinMaxCurve count;
            public int cycleCount;
            public float repeatInterval;
            public float probability;

            public Burst(float time, MinMaxCurve count, int cycleCount, float repeatInterval)
            {
                this.time = time;
                this.count = count;
                this.cycleCount = cycleCount;
                this.repeatInterval = repeatInterval;
                probability = 1f;
            }
        }
    }
}

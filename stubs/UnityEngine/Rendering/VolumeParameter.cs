// Stand-in for the Unity engine: VolumeParameter and the float parameters of volume effects.
namespace UnityEngine.Rendering
{
    public class VolumeParameter<T>
    {
        protected T m_Value;

        /// <summary>
        /// Has no override flag; in Unity a volume applies the value only while overrideState is
        /// true, which constructors default to false.
        /// </summary>
        public VolumeParameter(T value)
        {
            m_Value = value;
        }

        public virtual T value
        {
            get => m_Value;
            set => m_Value = value;
        }
    }

    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value) : base(value)
        {
        }
    }

    public class ClampedFloatParameter : FloatParameter
    {
        public float min;
        public float max;

        public ClampedFloatParameter(float value, float min, float max) : base(value)
        {
            this.min = min;
            this.max = max;
        }

        public override float value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp(value, min, max);
        }
    }

    public class MinFloatParameter : FloatParameter
    {
        public float min;

        public MinFloatParameter(float value, float min) : base(value)
        {
            this.min = min;
        }

        public override float value
        {
            get => m_Value;
            set => m_Value = Mathf.Max(min, value);
        }
    }
}

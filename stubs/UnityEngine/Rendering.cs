// A stand-in for the Unity engine: the post-processing volume, its profile and the six effects the
// player's health drives. Nothing is rendered; parameters clamp their values as the real ones do.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        public VolumeProfile profile;
    }

    public class VolumeProfile : Object
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>
        /// The overrides argument is ignored, though Unity sets every parameter's override state
        /// from it. Unity also throws when the profile already holds that type, while this stub
        /// adds a duplicate.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent, new()
        {
            var component = new T();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = (T)components.Find(c => c is T);
            return component != null;
        }
    }

    public class VolumeComponent : Object { }

    public class ClampedFloatParameter
    {
        float current;
        public readonly float min, max;

        public ClampedFloatParameter(float value, float min, float max)
        {
            this.min = min;
            this.max = max;
            this.value = value;
        }

        public float value { get => current; set => current = Mathf.Clamp(value, min, max); }
    }

    public class MinFloatParameter
    {
        float current;
        public readonly float min;

        public MinFloatParameter(float value, float min)
        {
            this.min = min;
            this.value = value;
        }

        public float value { get => current; set => current = Mathf.Max(value, min); }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class FilmGrain : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }

    public class ChromaticAberration : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }

    public class Vignette : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }

    public class MotionBlur : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }

    public class ColorAdjustments : VolumeComponent
    {
        public ClampedFloatParameter saturation = new ClampedFloatParameter(0f, -100f, 100f);
    }

    public class DepthOfField : VolumeComponent
    {
        public MinFloatParameter gaussianEnd = new MinFloatParameter(30f, 0f);
    }
}

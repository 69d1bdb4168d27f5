// Stand-in for Unity's post-processing stack v2 (UnityEngine.Rendering.PostProcessing): profiles hold settings a host adds; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        readonly List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        /// <summary>Finds the first settings of type T that a host added.</summary>
        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings s in settings)
            {
                if (s is T found)
                {
                    outSetting = found;
                    return true;
                }
            }
            outSetting = null;
            return false;
        }

        /// <summary>Host-side: creates settings of type T, stores them in this profile and returns them.</summary>
        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            T created = Activator.CreateInstance<T>();
            settings.Add(created);
            return created;
        }
    }

    public class PostProcessEffectSettings : ScriptableObject
    {
    }

    public abstract class ParameterOverride
    {
    }

    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;
    }

    public sealed class FloatParameter : ParameterOverride<float>
    {
    }

    public sealed class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter focusDistance = new FloatParameter();
    }
}

// Stand-in for the Unity engine: VolumeProfile, the effect components of a volume.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent
        {
            if (TryGet(out T _))
            {
                throw new InvalidOperationException("Component already exists in the volume");
            }
            T component = ScriptableObject.CreateInstance<T>();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent item in components)
            {
                if (item.GetType() == typeof(T))
                {
                    component = (T)item;
                    return true;
                }
            }
            component = null;
            return false;
        }
    }
}

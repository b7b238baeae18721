// Stand-in for the Unity engine: Behaviour, a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                if (on != value)
                {
                    on = value;
                    if (this is MonoBehaviour m)
                    {
                        Engine.EnabledChanged(m);
                    }
                }
            }
        }
    }
}

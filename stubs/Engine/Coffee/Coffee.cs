// Stand-in for the Coffee UI packages (UISoftMask, UIParticle): keep the state that the code sets and render nothing.
using UnityEngine;

namespace Coffee.UISoftMaskInternal
{
    public struct MinMax01
    {
        public float min;
        public float max;

        public MinMax01(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}

namespace Coffee.UISoftMask
{
    public class SoftMask : Behaviour
    {
        public UISoftMaskInternal.MinMax01 softnessRange { get; set; }
    }
}

namespace Coffee.UIExtensions
{
    public class UIParticle : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }
}

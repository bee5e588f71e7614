// Stand-in for the Unity engine: a curve between two keys with flat tangents, clamped outside them.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        public float startTime;
        public float startValue;
        public float endTime;
        public float endValue;

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { startTime = timeStart, startValue = valueStart, endTime = timeEnd, endValue = valueEnd };

        /// <summary>
        /// Hermite interpolation with zero tangents at both keys.
        /// </summary>
        public float Evaluate(float time)
        {
            if (endTime == startTime)
            {
                return startValue;
            }
            float t = Mathf.Clamp01((time - startTime) / (endTime - startTime));
            return startValue + (endValue - startValue) * (3f * t * t - 2f * t * t * t);
        }
    }
}

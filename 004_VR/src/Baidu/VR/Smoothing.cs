namespace Baidu.VR
{
    public static class Smoothing
    {
        /// <summary>
        /// Moves current toward target like a critically damped spring that settles in about
        /// smoothTime seconds; velocity carries over between calls.
        /// </summary>
        public static float SpringSmooth(float current, float target, ref float velocity, float smoothTime, float deltaTime)
        {
            float omega = 2f / UnityEngine.Mathf.Max(0.0001f, smoothTime);
            float x = omega * deltaTime;
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target;
            float temp = (velocity + omega * change) * deltaTime;
            velocity = (velocity - omega * temp) * exp;
            return target + (change + temp) * exp;
        }
    }
}

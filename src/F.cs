/*
 * Extension methods that rescale values tuned for 60 fps to the current frame time.
 */
using UnityEngine;

public static class F
{
    /// <summary>
    /// For example, at 30 fps (deltaTime 1/30) M60 doubles t.
    /// </summary>
    public static float M60(this float t) { return (t * 60f) / (1 / Time.deltaTime); }
    public static float S60(this float t) { return (t / 60f) * (1 / Time.deltaTime); }
}

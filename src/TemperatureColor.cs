/*
 * Maps t, clamped to 0–1, from yellow at 0 to red at 1.
 */
using UnityEngine;

public static class TemperatureColor
{
    public static Color Evaluate(float t)
    {
        t = Mathf.Clamp01(t);
        return Color.Lerp(Color.yellow, Color.red, t);
    }
}

/*
 * Maps linear progress, meant to be 0–1, to eased progress; each style gives 0 at 0 and 1 at 1. At
 * 0.5, easeIn gives about 0.293, easeOut about 0.707, and both symmetric styles 0.5. The input is
 * not clamped.
 */
using UnityEngine;

public static class EaseUtility
{
    public enum EaseStyles { linear, easeIn, easeOut, easeBoth, easeBothSmooth};

    public static float CalculateEase(float currentPercent, EaseStyles easingStyle)
    {
        float lerpPercent;

        switch (easingStyle)
        {
            case EaseStyles.easeIn:
                lerpPercent = 1f - Mathf.Cos(currentPercent * Mathf.PI * 0.5f);
                break;
            case EaseStyles.easeOut:
                lerpPercent = Mathf.Sin(currentPercent * Mathf.PI * 0.5f);
                break;
            case EaseStyles.easeBoth:
                lerpPercent = currentPercent * currentPercent * (3f - 2f * currentPercent);
                break;
            case EaseStyles.easeBothSmooth:
                // 6t⁵ − 15t⁴ + 10t³, whose slope and curvature are both zero at 0 and 1.
                lerpPercent = currentPercent * currentPercent * currentPercent * (currentPercent * (6f * currentPercent - 15f) + 10f);
                break;
            default:
                lerpPercent = currentPercent;
                break;
        }
        return lerpPercent;
    }    
}

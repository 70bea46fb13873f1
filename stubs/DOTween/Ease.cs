// Stand-in for DOTween's Ease enum (plug-in not shipped here), with plain easing formulas of our own.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Has fewer members than DOTween's Ease, which also includes the Quart, Quint and Expo
    /// families, InOutBounce, InOutElastic and the Flash eases. Code naming those will not compile
    /// here, and overshoot, amplitude and period are fixed rather than settable.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InCirc, OutCirc, InOutCirc, InBack, OutBack, InOutBack, InBounce, OutBounce, InElastic, OutElastic
    }

    static class EaseCurves
    {
        const float S = 1.70158f;   // back overshoot

        // x in [0,1] -> eased fraction (0 at 0, 1 at 1; Back/Elastic overshoot in between).
        internal static float Evaluate(Ease e, float x)
        {
            if (x <= 0f) return 0f;
            if (x >= 1f) return 1f;
            double t = x;
            switch (e)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return (float)(1 - Math.Cos(t * Math.PI / 2));
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(0.5 - Math.Cos(t * Math.PI) / 2);
                case Ease.InQuad: return x * x;
                case Ease.InOutQuad: return x < 0.5f ? 2 * x * x : 1 - 2 * (1 - x) * (1 - x);
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: return 1 - (1 - x) * (1 - x) * (1 - x);
                case Ease.InOutCubic: return x < 0.5f ? 4 * x * x * x : 1 - 4 * (1 - x) * (1 - x) * (1 - x);
                case Ease.InCirc: return (float)(1 - Math.Sqrt(1 - t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (1 - t) * (1 - t));
                case Ease.InOutCirc: return x < 0.5f ? (float)(0.5 - Math.Sqrt(1 - 4 * t * t) / 2) : (float)(0.5 + Math.Sqrt(1 - 4 * (1 - t) * (1 - t)) / 2);
                case Ease.InBack: return x * x * ((S + 1) * x - S);
                case Ease.OutBack: return 1 - Evaluate(Ease.InBack, 1 - x);
                case Ease.InOutBack: return x < 0.5f ? Evaluate(Ease.InBack, 2 * x) / 2 : 0.5f + Evaluate(Ease.OutBack, 2 * x - 1) / 2;
                case Ease.OutBounce: return Bounce(x);
                case Ease.InBounce: return 1 - Bounce(1 - x);
                case Ease.OutElastic: return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3) + 1);
                case Ease.InElastic: return 1 - Evaluate(Ease.OutElastic, 1 - x);
                default: return 1 - (1 - x) * (1 - x);   // OutQuad, DOTween's default ease, also for unknown values
            }
        }

        // Four parabolic arcs of decreasing height ending at 1.
        static float Bounce(float x)
        {
            const float k = 7.5625f;
            if (x < 1 / 2.75f) return k * x * x;
            if (x < 2 / 2.75f) { x -= 1.5f / 2.75f; return k * x * x + 0.75f; }
            if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return k * x * x + 0.9375f; }
            x -= 2.625f / 2.75f; return k * x * x + 0.984375f;
        }
    }
}

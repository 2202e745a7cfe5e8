/*
 * Computes weighted scalar scores by combining small curve shapes: a two-peak bump times a
 * normalized sine ratio, a Gaussian fall-off, and weighted linear adjustments of clamped inputs.
 * EvaluateCurve chains BlendCurve, EasingMapper.Map and GaussianDecay, then scales their product
 * by weight. ProductCurve multiplies three weighted factors. The methods keep no state and read
 * their shape constants from ConstantSource.
 */
using System;
using BellaNex.Archive.v1._1._0.Utilities;

internal class CurveMath2
{
    internal CurveMath2()
    {
    }

    internal static double EvaluateCurve(double weight, int primaryIndex, int secondaryIndex, double distance, double input)
    {
        // primaryIndex becomes BlendCurve's position and secondaryIndex its sine step; the
        // resulting blend is then passed as an argument to the easing map.
        double blend = CurveMath2.BlendCurve(primaryIndex, secondaryIndex, ConstantSource.d(0), ConstantSource.d(27));
        double eased = EasingMapper.Map(input, ConstantSource.d(8), ConstantSource.d(0), ConstantSource.d(0), blend, EasingMapper.Linear);
        double decay = CurveMath2.GaussianDecay(distance, ConstantSource.d(28), ConstantSource.d(29));
        double combined = eased * decay;
        // weight is applied last, so a zero weight gives zero unless a factor is NaN or infinite.
        double result = weight * combined;
        return result;
    }

    internal static double Identity(double value) => value;

    internal static double BlendCurve(double position, int step, double bumpScale = 1, double waveAmplitude = 0.3)
    {
        double bump = CurveMath2.GaussianBump(position, bumpScale);
        double wave = CurveMath2.SineRatio(step, waveAmplitude);
        double result = bump * wave;
        return result;
    }

    internal static double ProductCurve(
      double first,
      double second,
      double third,
      double firstWeight = 0.5,
      double secondWeight = 0.4,
      double thirdWeight = 0.2)
    {
        double firstFactor = CurveMath2.ScaledDifference(first, firstWeight);
        double secondFactor = CurveMath2.ComplementCurve(second, secondWeight);
        double thirdFactor = CurveMath2.ShiftedCurve(third, thirdWeight);
        double result = firstFactor * secondFactor * thirdFactor;
        return result;
    }

    /// <summary>
    /// The defaults apply only when a caller omits center and width.
    /// </summary>
    public static double GaussianDecay(double value, double center = 50, double width = 35)
    {
        double exponent = -Math.Pow((value - center) / width, ConstantSource.d(19));
        double result = Math.Exp(exponent);
        return result;
    }

    internal static double GaussianBump(double value, double scale = 1)
    {
        double firstPeak = scale * Math.Exp(-Math.Pow((value - ConstantSource.d(30)) / ConstantSource.d(10), ConstantSource.d(19)));
        double secondPeak = scale * Math.Exp(-Math.Pow((value - ConstantSource.d(31)) / ConstantSource.d(10), ConstantSource.d(19)));
        double sum = firstPeak + secondPeak;
        // scale multiplies both peaks and the divisor, so it cancels for any nonzero value, while
        // zero gives 0/0, which is NaN.
        double divisor = ConstantSource.d(19) * scale;
        double result = sum / divisor;
        return result;
    }

    internal static double SineRatio(int step, double amplitude = 0.3)
    {
        double baseline = ConstantSource.d(0);
        double angle = (step - ConstantSource.a(1)) * ConstantSource.d(32);
        double wave = baseline + amplitude * Math.Sin(angle - ConstantSource.d(33));
        double lower = baseline - amplitude;
        double upper = baseline + amplitude;
        // This reduces to (sin + 1) / 2, which lies in [0, 1] whatever the baseline or amplitude;
        // for example, sin = 0 gives 0.5. A zero amplitude makes the denominator zero.
        double result = (wave - lower) / (upper - lower);
        return result;
    }

    internal static double ScaledDifference(double value, double weight = 0.5)
    {
        double normalized = CurveOperations.NormalizeClamped(value, ConstantSource.d(34), ConstantSource.d(35));
        double result = ConstantSource.d(0) - weight * normalized;
        return result;
    }

    internal static double ComplementCurve(double value, double weight = 0.4)
    {
        double normalized = CurveOperations.NormalizeClamped(value, ConstantSource.d(36), ConstantSource.d(37));
        double result = ConstantSource.d(0) - weight * normalized;
        return result;
    }

    internal static double ShiftedCurve(double value, double weight = 0.2)
    {
        double normalized = CurveOperations.NormalizeClamped(value, ConstantSource.d(38), ConstantSource.d(39));
        // Unlike the two factors above, this one grows with its input.
        double result = ConstantSource.d(9) + weight * normalized;
        return result;
    }
}

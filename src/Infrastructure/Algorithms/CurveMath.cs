/*
 * Builds weighted scores from bell curves and a sine wave. ComputeEased passes step and period to
 * CombineCurves, hands that product to EasingMapper.Map along with value, then multiplies the
 * mapped result by a Gaussian falloff on distance and by weight. CombineTriple separately
 * multiplies three clamped, rescaled terms. The easing delegate is kept in a private static field
 * that is filled on first use.
 */
using System;
using BellaNex.Infrastructure.Algorithms;

internal class CurveMath
{
    internal CurveMath()
    {
    }

    internal static double ComputeEased(double weight, int step, int period, double distance, double value)
    {
        // step goes in as CombineCurves' x and period as its step argument.
        double combined = CombineCurves(step, period, ConstantSource.d(0), ConstantSource.d(27));

        Func<double, double> easing = EasingCache.LinearMapping;
        // On the first call the field is null, so it is set to EasingMapper.Linear; later calls
        // reuse the stored delegate.
        if (easing == null)
        {
            easing = EasingMapper.Linear;
            EasingCache.LinearMapping = easing;
        }

        double mapped = EasingMapper.Map(value, ConstantSource.d(8), ConstantSource.d(0), ConstantSource.d(0), combined, easing);
        double decay = GaussianDecay(distance, ConstantSource.d(28), ConstantSource.d(29));
        double scaled = mapped * decay;
        // weight scales the final result linearly, so a weight of 0 gives 0.
        return weight * scaled;
    }

    internal static double Identity(double value)
    {
        return value;
    }

    internal static double CombineCurves(double x, int step, double scale = 1d, double amplitude = 0.3)
    {
        double gaussian = ScaledGaussian(x, scale);
        double sine = SineModulate(step, amplitude);
        // Multiplying the terms means a zero in either one makes the result zero.
        return gaussian * sine;
    }

    internal static double CombineTriple(double first, double second, double third, double firstFactor = 0.5, double secondFactor = 0.4, double thirdFactor = 0.2)
    {
        double firstValue = ComplementScale(first, firstFactor);
        double secondValue = CodeLookup(second, secondFactor);
        double thirdValue = OffsetScale(third, thirdFactor);
        return firstValue * secondValue * thirdValue;
    }

    public static double GaussianDecay(double x, double center = 50d, double width = 35d)
    {
        double exponent = -Math.Pow((x - center) / width, ConstantSource.d(19));
        // When x equals center, the exponent is 0 and the result is exactly 1.
        return Math.Exp(exponent);
    }

    internal static double ScaledGaussian(double x, double scale = 1d)
    {
        double left = scale * Math.Exp(-Math.Pow((x - ConstantSource.d(30)) / ConstantSource.d(10), ConstantSource.d(19)));
        double right = scale * Math.Exp(-Math.Pow((x - ConstantSource.d(31)) / ConstantSource.d(10), ConstantSource.d(19)));
        double sum = left + right;
        double divisor = ConstantSource.d(19) * scale;
        // scale multiplies both the sum and the divisor, so it cancels out. The exception is a
        // scale of 0, which gives 0/0 = NaN.
        return sum / divisor;
    }

    internal static double SineModulate(int step, double amplitude = 0.3)
    {
        double baseline = ConstantSource.d(0);
        double phase = (step - ConstantSource.a(1)) * ConstantSource.d(32);
        double wave = baseline + amplitude * Math.Sin(phase - ConstantSource.d(33));
        double low = baseline - amplitude;
        double high = baseline + amplitude;
        // This rescales the wave into the range 0 to 1. A sine of 1 gives 1 and a sine of -1 gives
        // 0, even when amplitude is negative. An amplitude of 0 makes the divisor 0, so the result
        // is NaN.
        return (wave - low) / (high - low);
    }

    internal static double ComplementScale(double x, double factor = 0.5)
    {
        double normalized = GeometryHelpers.NormalizeClamped(x, ConstantSource.d(34), ConstantSource.d(35));
        return ConstantSource.d(0) - factor * normalized;
    }

    internal static double CodeLookup(double x, double factor = 0.4)
    {
        double normalized = GeometryHelpers.NormalizeClamped(x, ConstantSource.d(36), ConstantSource.d(37));
        return ConstantSource.d(0) - factor * normalized;
    }

    internal static double OffsetScale(double x, double factor = 0.2)
    {
        double normalized = GeometryHelpers.NormalizeClamped(x, ConstantSource.d(38), ConstantSource.d(39));
        // Unlike the two methods above, this one adds factor times the normalized value instead of
        // subtracting it.
        return ConstantSource.d(9) + factor * normalized;
    }

    private static class EasingCache
    {
        public static Func<double, double> LinearMapping;
    }
}

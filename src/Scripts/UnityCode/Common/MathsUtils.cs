/*
 * Double and float helpers: division that returns a fallback when the divisor is zero, tolerance
 * equality, clamping, decimal truncation and linear interpolation.
 */
using System;

public static class MathsUtils
{
    /// <summary>
    /// Absolute tolerance, so 1.00005 and 1.0 count as equal regardless of magnitude.
    /// </summary>
    private const double DOUBLE_APPROX_THRESHOLD = 0.0001;

    public static float SafeDivideOrX(float a, float b, float x)
    {
        // Only an exact zero divisor picks the fallback; a tiny non-zero divisor still gives a
        // huge quotient.
        float result = (b != 0) ? (a / b) : x;
        return result;
    }
    public static float SafeDivideOr1(float a, float b)
    {
        float result = (b != 0) ? (a / b) : 1;
        return result;
    }
    public static float SafeDivideOr0(float a, float b)
    {
        float result = (b != 0) ? (a / b) : 0;
        return result;
    }

    public static double SafeDivideOrX(double a, double b, double x)
    {
        var result = (b != 0) ? (a / b) : x;
        return result;
    }
    public static double SafeDivideOr1(double a, double b)
    {
        var result = (b != 0) ? (a / b) : 1;
        return result;
    }
    public static double SafeDivideOr0(double a, double b)
    {
        var result = (b != 0) ? (a / b) : 0;
        return result;
    }

    public static bool Approximately(double a, double b)
    {
        var defference = Math.Abs(a - b);
        var equal = defference < DOUBLE_APPROX_THRESHOLD;
        return equal;
    }

    public static double Clamp01(double value)
    {
        return Clamp(value, 0, 1);
    }

    /// <summary>
    /// Double.CompareTo orders NaN below every number, so a NaN value returns min.
    /// </summary>
    public static double Clamp(double value, double min, double max)
    {
        if (value.CompareTo(min) < 0)
        {
            return min;
        }
        else if (value.CompareTo(max) > 0)
        {
            return max;
        }

        return value;
    }

    /// <summary>
    /// Truncates toward zero: Truncate(3.789, 2) scales to 378.9, truncates to 378 and divides back
    /// to 3.78; -3.789 gives -3.78.
    /// </summary>
    public static double Truncate(double value, int precision)
    {
        var multiplier = Math.Pow(10, precision);

        return Math.Truncate(multiplier * value) / multiplier;
    }

    /// <summary>
    /// t is not clamped, so values outside 0..1 extrapolate past start or end.
    /// </summary>
    public static double Lerp(double start, double end, double t)
    {
        return start + (end - start) * t;
    }
}

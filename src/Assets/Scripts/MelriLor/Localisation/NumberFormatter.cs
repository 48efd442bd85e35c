using System;
using System.Text;
using MelriLor.Localisation;

/// <summary>
/// Big numbers as the game shows them: "12,345.67", "1.23 Million"; short form "1.23K"; decimals cut, not rounded.
/// </summary>
public static class NumberFormatter
{
    private const double LONG_SUFFIX_START = 1000000d;
    private const double SHORT_SUFFIX_START = 1000d;

    private static readonly string[] s_shortSuffixes = new string[]
    {
        "", "K", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc",
        "UDc", "DDc", "TDc", "QaDc", "QiDc", "SxDc", "SpDc", "OcDc", "NoDc", "Vg",
    };

    private static readonly string[] s_longSuffixes = new string[]
    {
        "", "Thousand", "Million", "Billion", "Trillion", "Quadrillion", "Quintillion", "Sextillion", "Septillion",
        "Octillion", "Nonillion", "Decillion", "Undecillion", "Duodecillion", "Tredecillion", "Quattuordecillion",
        "Quindecillion", "Sexdecillion", "Septendecillion", "Octodecillion", "Novemdecillion", "Vigintillion",
    };

    public static readonly StringBuilder s_stringBuilder = new StringBuilder();

    public static string NumberToString(double value, int precision = 0, bool shortSuffix = false, bool removeTrailingZeroes = false)
    {
        string number;
        string suffix;
        Split(value, precision, shortSuffix, removeTrailingZeroes, out number, out suffix);

        if (string.IsNullOrEmpty(suffix))
        {
            return number;
        }
        return shortSuffix ? number + suffix : number + " " + suffix;
    }

    public static NumberComponents GetNumberComponents(double value, int precision = 2, bool shortSuffix = false, bool removeTrailingZeroes = false)
    {
        string number;
        string suffix;
        Split(value, precision, shortSuffix, removeTrailingZeroes, out number, out suffix);
        return new NumberComponents(number, suffix);
    }

    private static void Split(double value, int precision, bool shortSuffix, bool removeTrailingZeroes, out string number, out string suffix)
    {
        suffix = string.Empty;
        if (double.IsNaN(value) || double.IsInfinity(value))
        {
            number = value.ToString(LocalisationCultureInfo.EnglishCultureInfo);
            return;
        }

        precision = Math.Max(0, Math.Min(precision, 10));
        bool negative = value < 0d;
        double magnitude = Math.Abs(value);

        string[] suffixes = shortSuffix ? s_shortSuffixes : s_longSuffixes;
        double suffixStart = shortSuffix ? SHORT_SUFFIX_START : LONG_SUFFIX_START;

        string digits;
        if (magnitude < suffixStart)
        {
            digits = Truncate(magnitude, precision).ToString("N" + precision, LocalisationCultureInfo.EnglishCultureInfo);
        }
        else
        {
            int group = (int)Math.Floor(Math.Log10(magnitude) / 3d);
            double scaled = magnitude / Math.Pow(1000d, group);
            if (scaled >= 1000d)
            {
                group++;
                scaled /= 1000d;
            }
            else if (scaled < 1d)
            {
                group--;
                scaled *= 1000d;
            }

            if (group < suffixes.Length)
            {
                digits = Truncate(scaled, precision).ToString("F" + precision, LocalisationCultureInfo.EnglishCultureInfo);
                suffix = suffixes[group];
            }
            else
            {
                // beyond the named suffixes: scientific notation
                int exponent = (int)Math.Floor(Math.Log10(magnitude));
                double mantissa = magnitude / Math.Pow(10d, exponent);
                digits = Truncate(mantissa, precision).ToString("F" + precision, LocalisationCultureInfo.EnglishCultureInfo) + "e" + exponent;
            }
        }

        if (removeTrailingZeroes)
        {
            digits = RemoveTrailingZeroes(digits);
        }

        number = (negative ? "-" : string.Empty) + digits.LocaliseNumberMarkings();
    }

    private static double Truncate(double value, int precision)
    {
        double factor = Math.Pow(10d, precision);
        return Math.Floor(value * factor + 1e-6) / factor;
    }

    private static string RemoveTrailingZeroes(string digits)
    {
        int exponent = digits.IndexOf('e');
        string tail = exponent >= 0 ? digits.Substring(exponent) : string.Empty;
        string mantissa = exponent >= 0 ? digits.Substring(0, exponent) : digits;

        if (mantissa.IndexOf('.') >= 0)
        {
            mantissa = mantissa.TrimEnd('0').TrimEnd('.');
        }
        return mantissa + tail;
    }
}

/*
 * Formats numbers with the English culture, then rewrites separators for the active localisation
 * culture, so one format string gives localised output. The currency and component helpers
 * delegate to NumberFormatter.
 */
using MelriLor.Localisation;
using System.Globalization;

public static class NumberFormatterExtensions
{
    public static string ToStringStandard(this long value)
    {
        // "N0" groups thousands with no decimals, e.g. 1234567 becomes "1,234,567" before
        // localisation. For float and double, N0 rounds away the fraction.
        string result = value.ToString("N0", LocalisationCultureInfo.EnglishCultureInfo);
        return result.LocaliseNumberMarkings();
    }

    public static string ToStringStandard(this int value)
    {
        string result = value.ToString("N0", LocalisationCultureInfo.EnglishCultureInfo);
        return result.LocaliseNumberMarkings();
    }

    public static string ToStringStandard(this int value, string format)
    {
        string result = value.ToString(format, LocalisationCultureInfo.EnglishCultureInfo);
        return result.LocaliseNumberMarkings();
    }

    public static string ToStringStandard(this float value)
    {
        string result = value.ToString("N0", LocalisationCultureInfo.EnglishCultureInfo);
        return result.LocaliseNumberMarkings();
    }

    public static string ToStringStandard(this float value, string format)
    {
        string result = value.ToString(format, LocalisationCultureInfo.EnglishCultureInfo);
        return result.LocaliseNumberMarkings();
    }

    public static string ToStringStandard(this double value)
    {
        string result = value.ToString("N0", LocalisationCultureInfo.EnglishCultureInfo);
        return result.LocaliseNumberMarkings();
    }

    public static string ToStringStandard(this double value, string format)
    {
        string result = value.ToString(format, LocalisationCultureInfo.EnglishCultureInfo);
        return result.LocaliseNumberMarkings();
    }

    /// <summary>
    /// The int overload defaults to 0 decimals, while the double overload defaults to 2.
    /// </summary>
    public static string CurrencyToString(this int currency, int precision = 0, bool shortSuffix = false, bool removeTrailingZeroes = false)
    {
        return NumberFormatter.NumberToString(currency, precision, shortSuffix, removeTrailingZeroes);
    }

    public static string CurrencyToString(this double currency, int precision = 2, bool shortSuffix = false, bool removeTrailingZeroes = false)
    {
        return NumberFormatter.NumberToString(currency, precision, shortSuffix, removeTrailingZeroes);
    }

    /// <summary>
    /// The last argument to NumberFormatter is fixed at false here, unlike CurrencyToString, where
    /// the caller chooses it.
    /// </summary>
    public static NumberComponents GetNumberComponents(this double currency, int precision = 2, bool shortSuffix = false)
    {
        return NumberFormatter.GetNumberComponents(currency, precision, shortSuffix, false);
    }

    public static NumberComponents GetNumberComponents(this int currency, int precision = 2, bool shortSuffix = false)
    {
        return NumberFormatter.GetNumberComponents(currency, precision, shortSuffix, false);
    }

    /// <summary>
    /// Assumes the input uses English markings: comma for grouping and period for decimals. Every
    /// comma and period is rewritten, including any in non-numeric text.
    /// </summary>
    public static string LocaliseNumberMarkings(this string value)
    {
        System.Globalization.CultureInfo englishCulture = LocalisationCultureInfo.EnglishCultureInfo;
        System.Globalization.CultureInfo currentCulture = LocalisationCultureInfo.CultureInfo;

        // if we are the same, don't do anything
        if (englishCulture.LCID == currentCulture.LCID)
        {
            return value;
        }

        var numberFormatInfo = currentCulture.NumberFormat;
        bool useSpaceGrouping, swapCommaPeriod;

        if (currentCulture.Name == "nb-NO")
        {
            // Norwegian is handled on its own: it only swaps commas and periods
            useSpaceGrouping = false;
            swapCommaPeriod = true;
        }
        else
        {
            // languages that group with non-breaking spaces and use a comma as radix
            useSpaceGrouping = numberFormatInfo.CurrencyGroupSeparator == "\u00A0" && currentCulture.NumberFormat.CurrencyDecimalSeparator == ",";
            // otherwise we just need to swap commas and periods
            swapCommaPeriod = currentCulture.NumberFormat.CurrencyGroupSeparator == "." && currentCulture.NumberFormat.CurrencyDecimalSeparator == ",";
        }

        if (useSpaceGrouping)
        {
            char[] chars = value.ToCharArray();
            for (int i = 0; i < chars.Length; ++i)
            {
                if (chars[i] == ',')
                {
                    chars[i] = '\u00A0';
                }
                else if (chars[i] == '.')
                {
                    chars[i] = ',';
                }
            }
            value = new string(chars);
        }
        else if (swapCommaPeriod)
        {
            char[] chars = value.ToCharArray();
            for (int i = 0; i < chars.Length; ++i)
            {
                if (chars[i] == ',')
                {
                    chars[i] = '.';
                }
                else if (chars[i] == '.')
                {
                    chars[i] = ',';
                }
            }
            value = new string(chars);
        }

        return value;
    }
}

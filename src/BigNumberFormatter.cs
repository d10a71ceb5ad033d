using System;
using System.Globalization;

/// <summary>
/// Short number labels: below 1000 at most two decimals, from 1000 three significant digits and a
/// suffix per thousand (K, M, B, T, then aa, ab … az, ba …). For example, 1234 gives "1.23K".
/// </summary>
public static class BigNumberFormatter
{
    private static readonly string[] namedSuffixes = { "", "K", "M", "B", "T" };

    public static string shortNotation(double value)
    {
        int tier = 0;
        while (value >= 1000)
        {
            value /= 1000;
            tier++;
        }

        // Two decimals below 1000, else three significant digits; reaching 1000 carries into the
        // next suffix (999.96K gives 1M).
        int decimals = tier == 0 ? 2 : (value >= 100 ? 0 : (value >= 10 ? 1 : 2));
        value = Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        if (value >= 1000)
        {
            value /= 1000;
            tier++;
        }

        return value.ToString("0.##", CultureInfo.InvariantCulture) + getSuffix(tier);
    }

    public static double getNumberFromString(string numberString)
    {
        if (string.IsNullOrEmpty(numberString))
        {
            return 0;
        }

        int suffixStart = numberString.Length;
        while (suffixStart > 0 && char.IsLetter(numberString[suffixStart - 1]))
        {
            suffixStart--;
        }

        double value = double.Parse(numberString.Substring(0, suffixStart), CultureInfo.InvariantCulture);
        return value * Math.Pow(1000, getTier(numberString.Substring(suffixStart)));
    }

    public static string getTimeStringFromSeconds(double seconds)
    {
        return Floor.getTimeStringFromSeconds(seconds);
    }

    private static string getSuffix(int tier)
    {
        if (tier < namedSuffixes.Length)
        {
            return namedSuffixes[tier];
        }
        int index = tier - namedSuffixes.Length;
        return new string(new char[] { (char)('a' + index / 26), (char)('a' + index % 26) });
    }

    private static int getTier(string suffix)
    {
        int named = Array.IndexOf(namedSuffixes, suffix);
        if (named >= 0)
        {
            return named;
        }
        return namedSuffixes.Length + (suffix[0] - 'a') * 26 + (suffix[1] - 'a');
    }
}

using System;
using System.Globalization;

/// <summary>
/// Short text for amounts: under 1000 the number with at most two decimals, from 1000 on two
/// decimals and a suffix per power of a thousand (K, M, B, T, then aa, ab, ... az, ba, ...).
/// </summary>
public static class MoneyFormat
{
    private static readonly string[] Suffixes = { "K", "M", "B", "T" };

    public static string Default(double amount)
    {
        return Format(amount, " ");
    }

    public static string NoSpaceATAll(double amount)
    {
        return Format(amount, "");
    }

    private static string Format(double amount, string space)
    {
        if (Math.Abs(amount) < 0.005)
        {
            return "0";
        }
        if (double.IsNaN(amount) || double.IsInfinity(amount) || Math.Round(Math.Abs(amount), 2) < 1000)
        {
            return amount.ToString("0.##", CultureInfo.InvariantCulture);
        }

        int group = (int)Math.Floor(Math.Log10(Math.Abs(amount)) / 3);
        double number = amount / Math.Pow(1000, group);
        // Rounding can carry 999.999 up to 1000.00; that belongs to the next suffix.
        if (Math.Round(Math.Abs(number), 2) >= 1000)
        {
            group++;
            number /= 1000;
        }
        return number.ToString("0.00", CultureInfo.InvariantCulture) + space + Suffix(group);
    }

    private static string Suffix(int group)
    {
        if (group <= Suffixes.Length)
        {
            return Suffixes[group - 1];
        }
        int i = group - Suffixes.Length - 1;
        return ((char)('a' + i / 26)).ToString() + (char)('a' + i % 26);
    }
}

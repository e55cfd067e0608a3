/*
 * Formatting helpers for UI text: localized strings looked up in StrConfig, short big numbers with
 * unit suffixes, clock-style durations and comma-separated number lists. Only BigFormat uses the
 * units table.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;

public static class StrUtils
{
    /// <summary>
    /// The index is the count of three-digit groups; past the last entry BigFormat builds
    /// two-letter units.
    /// </summary>
    private static readonly string[] units = { "", "K", "M", "B", "T" };

    /// <summary>
    /// 多语言文字，取自 StrConfig；表未加载或没有该 id 时为空串。
    /// </summary>
    public static string GetStr(int id)
    {
        if (StrConfig.config == null)
        {
            return "";
        }
        StrConfig cfg = StrConfig.Get(id);
        return cfg == null ? "" : cfg.zh;
    }

    /// <summary>
    /// 大数显示：1000 以下原样；以上每三位一个单位（K M B T，之后 aa ab ...），截取两位小数。
    /// 999 → "999", 12345 → "12.34K", 1000000 → "1.00M".
    /// </summary>
    public static string BigFormat(BigInteger value)
    {
        if (BigInteger.Abs(value) < 1000)
        {
            return value.ToString();
        }
        // exp counts whole three-digit groups from the digit count: 12345 has 5 digits, so exp = 4
        // / 3 = 1.
        int exp = (BigInteger.Abs(value).ToString().Length - 1) / 3;
        // Integer division truncates, so 12345 * 100 / 1000 = 1234 hundredths, shown as 12.34 and
        // not rounded up.
        BigInteger hundredths = value * 100 / BigInteger.Pow(1000, exp);
        // Past the table, exp 5 gives "aa", exp 6 gives "ab" and exp 31 gives "ba".
        string unit = exp < units.Length ? units[exp] : "" + (char)('a' + (exp - units.Length) / 26) + (char)('a' + (exp - units.Length) % 26);
        // The sign is written once and both parts are taken as absolute values, so -12345 gives
        // "-12.34K" and not a minus on each part.
        return (value < 0 ? "-" : "") + BigInteger.Abs(hundredths / 100) + "." + BigInteger.Abs(hundredths % 100).ToString("00") + unit;
    }

    /// <summary>
    /// 秒 → "时:分:秒"，3725 → "01:02:05"
    /// </summary>
    public static string formatDuring(int seconds)
    {
        // Hours do not wrap at 24: 90000 seconds gives "25:00:00".
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    /// <summary>
    /// 秒 → "分:秒"，200 → "03:20"
    /// </summary>
    public static string formatDuringHS(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
    }

    /// <summary>
    /// "0,1,1" → {0,1,1}; an empty string gives an empty array.
    /// </summary>
    public static int[] GetIntArr(string s)
    {
        // Empty entries are skipped, so "1,,2" gives {1,2}; an entry such as "1.5" makes int.Parse
        // throw.
        return s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
    }

    public static float[] GetFloatArr(string s)
    {
        // The invariant culture keeps "." as the decimal mark whatever the device locale, so
        // "0.5,1.5" parses the same everywhere.
        return s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
    }
}

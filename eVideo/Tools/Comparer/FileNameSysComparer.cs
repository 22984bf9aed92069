/*
 * Natural file-name order: both names are split into alternating runs of ASCII digits and other
 * characters and compared run by run. Digit runs compare by numeric value, text runs by current
 * culture ignoring case, and a digit run sorts before a text run. If every paired run ties, the
 * name with runs left over is larger.
 */
using System;
using System.Collections.Generic;

namespace eVideo.Tools.Comparer;

/// <summary>
/// 文件名自然排序（同系统资源管理器：数字按数值比较，字母不区分大小写），如 第2集 排在 第10集 之前
/// </summary>
public class FileNameSysComparer : IComparer<string>
{
    public int Compare(string? x, string? y)
    {
        // Null sorts before any string. Two nulls, or the same reference, are equal.
        if (ReferenceEquals(x, y)) return 0;
        if (x is null) return -1;
        if (y is null) return 1;

        int i = 0, j = 0;
        while (i < x.Length && j < y.Length)
        {
            bool digitX = char.IsAsciiDigit(x[i]), digitY = char.IsAsciiDigit(y[j]);
            // i and j each advance to the end of the current run, which is either all digits or
            // all non-digits.
            int startX = i, startY = j;
            while (i < x.Length && char.IsAsciiDigit(x[i]) == digitX) i++;
            while (j < y.Length && char.IsAsciiDigit(y[j]) == digitY) j++;
            if (digitX != digitY)
            {
                //数字排在文字之前
                return digitX ? -1 : 1;
            }

            int result;
            if (digitX)
            {
                // Trimming leading zeros makes a longer run a larger number: "007" vs "10" becomes
                // "7" vs "10", lengths 1 and 2, so 007 comes first. Equal lengths compare digit by
                // digit, so long runs never overflow.
                var numberX = x.AsSpan(startX, i - startX).TrimStart('0');
                var numberY = y.AsSpan(startY, j - startY).TrimStart('0');
                result = numberX.Length != numberY.Length
                    ? numberX.Length.CompareTo(numberY.Length)
                    : numberX.SequenceCompareTo(numberY);
            }
            else
            {
                result = string.Compare(x.Substring(startX, i - startX), y.Substring(startY, j - startY), StringComparison.CurrentCultureIgnoreCase);
            }
            if (result != 0) return result;
        }

        if (i < x.Length) return 1;
        if (j < y.Length) return -1;
        // Names equal run by run, such as "a01" and "a1", still get a fixed order from the ordinal
        // comparison.
        return string.CompareOrdinal(x, y);
    }
}

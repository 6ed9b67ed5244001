using System.Globalization;
using System.Text;

namespace VelmeRix.Maui;

/// <summary>
/// Chinese upper-case (capital) amount of a number, rounded to the fen: 1234 gives "壹仟贰佰叁拾肆元整",
/// 1004.05 gives "壹仟零肆元零伍分", 0.05 gives "伍分".
/// </summary>
public class MoneyConverter
{
    private const string Digits = "零壹贰叁肆伍陆柒捌玖";
    private static readonly string[] Places = { "", "拾", "佰", "仟" };

    private double _money;

    public MoneyConverter(double money)
    {
        _money = money;
    }

    public string Convert()
    {
        var text = _money.ToString("F2", CultureInfo.InvariantCulture);
        var integer = text.Substring(0, text.Length - 3).TrimStart('0');
        var jiao = text[^2] - '0';
        var fen = text[^1] - '0';
        var result = new StringBuilder();
        if (integer.Length > 0)
        {
            // Groups of four digits, group g counted from the right: an odd group that is not all
            // zeros ends in 万; an even group ends its eight-digit section, which when not all zeros
            // takes one 亿 per section below it (亿, 亿亿, …). A run of zeros inside the number, also
            // across groups, is written as one 零 before the next non-zero digit.
            var pendingZero = false;
            for (var i = 0; i < integer.Length; i++)
            {
                var position = integer.Length - 1 - i;
                var digit = integer[i] - '0';
                if (digit == 0)
                {
                    pendingZero = true;
                }
                else
                {
                    if (pendingZero)
                    {
                        result.Append('零');
                    }
                    pendingZero = false;
                    result.Append(Digits[digit]).Append(Places[position % 4]);
                }
                if (position % 4 == 0 && position > 0)
                {
                    var group = position / 4;
                    var width = group % 2 == 1 ? 4 : 8;
                    var first = Math.Max(0, i - width + 1);
                    if (integer.Substring(first, i - first + 1).Any(c => c != '0'))
                    {
                        result.Append(group % 2 == 1 ? "万" : string.Concat(Enumerable.Repeat("亿", group / 2)));
                    }
                }
            }
            result.Append('元');
        }
        else if (jiao == 0 && fen == 0)
        {
            return "零元整";
        }
        if (jiao > 0)
        {
            result.Append(Digits[jiao]).Append('角');
        }
        else if (fen > 0 && integer.Length > 0)
        {
            result.Append('零');
        }
        if (fen > 0)
        {
            result.Append(Digits[fen]).Append('分');
        }
        else
        {
            result.Append('整');
        }
        return result.ToString();
    }
}
